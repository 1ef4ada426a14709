// Stand-in for the remote config server behind HyperCasual.RemoteConfig (not rebuilt): key → value from remote-config.json in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace RemoteConfigService
{
    /// <summary>
    /// Values come from the last fetch, else from the defaults. No file means the fetch succeeds
    /// with no values; a file that is not a JSON object fails the fetch and brings no values.
    /// </summary>
    public static class ConfigService
    {
        public const string FileName = "remote-config.json";

        static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        static Dictionary<string, object> fetched = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults.Clear();
            foreach (var pair in values)
            {
                defaults[pair.Key] = pair.Value;
            }
        }

        public static void Fetch(Action<bool> completed)
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            var values = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                try
                {
                    using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (JsonProperty property in document.RootElement.EnumerateObject())
                        {
                            values[property.Name] = ToValue(property.Value);
                        }
                    }
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException)
                {
                    Debug.LogWarning("RemoteConfig: " + path + " could not be read: " + e.Message);
                    fetched = values;
                    completed(false);
                    return;
                }
            }
            fetched = values;
            completed(true);
        }

        public static ConfigValue GetValue(string key)
        {
            object value;
            if (fetched.TryGetValue(key, out value) || defaults.TryGetValue(key, out value))
            {
                return new ConfigValue(value);
            }
            return new ConfigValue(null);
        }

        static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? (object)l : element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                default:
                    return element.GetRawText();
            }
        }
    }

    /// <summary>
    /// One value read as the type the caller asks for; a missing value reads as false, 0 or "".
    /// </summary>
    public struct ConfigValue
    {
        readonly object value;

        public ConfigValue(object value)
        {
            this.value = value;
        }

        public bool BooleanValue
        {
            get { return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
        }

        public long LongValue
        {
            get { return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture); }
        }

        public double DoubleValue
        {
            get { return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        public string StringValue
        {
            get { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }
    }
}
