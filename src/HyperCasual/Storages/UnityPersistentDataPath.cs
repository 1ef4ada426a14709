/*
 * Single DataPath whose Path reads Application.persistentDataPath on first access and afterwards
 * returns the value cached in a static field.
 */
using UnityEngine;

namespace HyperCasual.Storages
{
    public class UnityPersistentDataPath : DataPath
    {
        private static string path = null;

        public string Path
        {
            get
            {
                if(path == null)
                {
                    path = Application.persistentDataPath;
                }
                return path;
            }
        }

        private UnityPersistentDataPath() { }
        public static readonly UnityPersistentDataPath Instance = new UnityPersistentDataPath();
    }
}
