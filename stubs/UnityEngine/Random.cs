// Stand-in for Unity's UnityEngine.Random (engine not rebuilt; see README "Stand-ins").
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// Unity's value can return 1.0, but NextDouble here never does.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        // float: both bounds inclusive; int: max exclusive (Unity's rules).
        public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector2 insideUnitCircle
        {
            get { double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); }
        }
        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float satMin, float satMax) => ColorHSV(hueMin, hueMax, satMin, satMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float satMin, float satMax, float valMin, float valMax) => ColorHSV(hueMin, hueMax, satMin, satMax, valMin, valMax, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float satMin, float satMax, float valMin, float valMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(satMin, satMax, value), Mathf.Lerp(valMin, valMax, value), true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
