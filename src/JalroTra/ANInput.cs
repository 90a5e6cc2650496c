/*
 * Static accessors that read only the first touch.
 */
using UnityEngine;

namespace JalroTra
{
    public static class ANInput
    {
        public static bool GetPointer => Input.touchCount > 0;

        /// <summary>
        /// Dividing by the shorter screen side maps it to 0..1; for example, x 540 on a 1080-wide
        /// portrait screen gives 0.5.
        /// </summary>
        public static Vector2 NormalizedPointerPos => Input.GetTouch(0).position / Mathf.Min(Screen.width, Screen.height);

        public static Vector2 PointerPos => Input.GetTouch(0).position;

        /// <summary>
        /// Reports Canceled when there is no touch.
        /// </summary>
        public static TouchPhase PointerPhase => Input.touchCount > 0 ? Input.GetTouch(0).phase : TouchPhase.Canceled;
    }
}
