/// <summary>
/// Two named integer constants: ZeroInt is 0 and OneInt is 1.
/// </summary>
public static class Labels
{
    public const int ZeroInt = 0;
    public const int OneInt = 1;
}
