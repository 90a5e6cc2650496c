/*
 * Declares three impact feedback strengths, Light to Heavy, inside Haptic.
 */
namespace JalroTra
{
    public static class Haptic
    {
        public enum ImpactFeedback
        {
            Light,
            Medium,
            Heavy
        }
    }
}
