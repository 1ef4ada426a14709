using System;
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A settings asset reached through Instance: the asset the game ships for T (registered under
    /// the type's name), or else a fresh instance. Init runs once, on the first access.
    /// </summary>
    public class SettingsObject<T> : ScriptableObject where T : SettingsObject<T>
    {
        private static T instance;

        [NonSerialized]
        private bool initCalled;

        public bool IsInitialized { get; set; }

        public static T Instance
        {
            get
            {
                T asset = Resources.Load<T>(typeof(T).Name);
                if (asset != null)
                {
                    instance = asset;
                }
                else if (instance == null)
                {
                    instance = CreateInstance<T>();
                }

                // The flag is set before Init, so an access to Instance from inside Init does not
                // start it again.
                if (!instance.initCalled)
                {
                    instance.initCalled = true;
                    (instance as IInitializable)?.Init();
                }
                return instance;
            }
        }
    }
}
