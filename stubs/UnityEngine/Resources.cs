// Stand-in for Unity's UnityEngine.Resources: returns the assets the host registered under a path (engine not rebuilt; see README "Stand-ins").
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host: makes an asset loadable under a path.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out var a) && a != null ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
