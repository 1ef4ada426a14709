using UnityEngine;

namespace HyperCasual
{
    public static class ScreenUtility
    {
        public enum ScreenFormat
        {
            Portrait,
            Square,
            Landscape,
        }

        /// <summary>
        /// Screens between 4:5 and 5:4 count as square; taller ones are portrait, wider ones
        /// landscape.
        /// </summary>
        public static ScreenFormat GetScreenFormat()
        {
            float aspect = (float)Screen.width / Screen.height;
            if (aspect < 0.8f)
            {
                return ScreenFormat.Portrait;
            }
            if (aspect > 1.25f)
            {
                return ScreenFormat.Landscape;
            }
            return ScreenFormat.Square;
        }
    }
}
