using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A behaviour held once in the scene and reached through Instance. Instance is looked up
    /// lazily, so it is found also while its object is inactive and before its own Awake ran.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so it is looked up again.
                if (instance == null)
                {
                    instance = Object.FindObjectOfType(typeof(T), true) as T;
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs for subclasses that declare no Awake of their own; only the instance that
        /// Instance resolves to gets AwakeValidly, so a second copy in the scene stays idle.
        /// </summary>
        protected void Awake()
        {
            if (Instance == this)
            {
                AwakeValidly();
            }
        }

        protected virtual void AwakeValidly()
        {
        }
    }
}
