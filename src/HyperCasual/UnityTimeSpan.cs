using System;
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A time span that Unity can serialize, kept as a number of seconds.
    /// </summary>
    [Serializable]
    public class UnityTimeSpan
    {
        [SerializeField]
        private float totalSeconds;

        public static UnityTimeSpan CreateFromTotalSeconds(float seconds)
        {
            return new UnityTimeSpan { totalSeconds = seconds };
        }

        public TimeSpan ToTimeSpan()
        {
            return TimeSpan.FromSeconds(totalSeconds);
        }

        public float ToTotalSeconds()
        {
            return totalSeconds;
        }

        public override string ToString()
        {
            return ToTimeSpan().ToString();
        }
    }
}
