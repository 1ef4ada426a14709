using UnityEngine;

namespace HyperCasual.Vibration
{
    /// <summary>
    /// Vibrates the device for game events, only while vibration is enabled in the settings.
    /// </summary>
    public class VibrationManager
    {
        public enum VibrationType
        {
            ImpactHeavy,
            ImpactMedium,
            ImpactLight,
            NotificationFailure,
            UnityVibrate,
        }

        private static VibrationManager instance;

        public static VibrationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VibrationManager();
                }
                return instance;
            }
        }

        private bool isEnabled = true;

        public void SetEnable(bool enable)
        {
            isEnabled = enable;
        }

        /// <summary>
        /// Every type uses the engine's one vibration call, which has no strengths.
        /// </summary>
        public void Vibrate(VibrationType type)
        {
            if (!isEnabled)
            {
                return;
            }
            Handheld.Vibrate();
        }
    }
}
