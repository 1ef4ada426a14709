// Stand-in for Unity's UnityEngine.PlayerPrefs, kept in a file in the data folder (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each line: type ('i', 'f' or 's'), tab, escaped key, tab, escaped value.
        static Dictionary<string, (char type, string value)> data;
        static string loadedFrom;

        /// <summary>
        /// Unity keeps prefs in platform storage such as the Windows registry, not in a text file
        /// under persistentDataPath.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, (char type, string value)> Data
        {
            get
            {
                string file = FilePath;
                if (data != null && loadedFrom == file) return data;
                data = new Dictionary<string, (char, string)>();
                loadedFrom = file;
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3 && p[0].Length == 1) data[Uri.UnescapeDataString(p[1])] = (p[0][0], Uri.UnescapeDataString(p[2]));
                    }
                return data;
            }
        }

        /// <summary>
        /// Each set rewrites the file at once, while Unity holds changes in memory until Save or
        /// application quit.
        /// </summary>
        static void Set(string key, char type, string value) { Data[key] = (type, value); Save(); }
        static string Get(string key, char type) => Data.TryGetValue(key, out var v) && v.type == type ? v.value : null;

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }

        public static void Save()
        {
            var d = Data;
            File.WriteAllLines(FilePath, d.Select(kv => kv.Value.type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value.value)));
        }
    }
}
