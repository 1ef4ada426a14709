using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// Named key-value data kept in a file of the data folder. The same name always reaches the
    /// same store; each value keeps its runtime type and is stored as a copy, so later changes to
    /// the object passed to Set are not saved until it is set again.
    /// </summary>
    public class KeyValueStore
    {
        private const string FolderName = "KeyValueStore";

        private static readonly Dictionary<string, KeyValueStore> stores = new Dictionary<string, KeyValueStore>();

        public static IKeyValueStoreRepository Repo { get; } = new Repository();

        private readonly string filePath;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private int multiKeysDepth;
        private bool hasUnwrittenSet;

        /// <summary>
        /// On: each change is written at once. Off: changes are written by Save.
        /// </summary>
        public bool AutoSave { get; set; } = true;

        private KeyValueStore(string filePath)
        {
            this.filePath = filePath;
            Load();
        }

        /// <summary>
        /// The same name always reaches the same store, kept in a file of the persistent data folder.
        /// </summary>
        public static KeyValueStore Get(string name)
        {
            string filePath = Path.Combine(UnityPersistentDataPath.Instance.Path, FolderName, name + ".json");
            lock (stores)
            {
                if (!stores.TryGetValue(filePath, out var store))
                {
                    store = new KeyValueStore(filePath);
                    stores[filePath] = store;
                }
                return store;
            }
        }

        public bool HasKey(string key)
        {
            return entries.ContainsKey(key);
        }

        /// <summary>
        /// Returns default(T) when the key is absent or its value cannot be read as T.
        /// </summary>
        public T Get<T>(string key)
        {
            if (!entries.TryGetValue(key, out var entry))
            {
                return default;
            }
            Type type = UnityJson.FindType(entry.Type) ?? typeof(T);
            object value = UnityJson.FromJson(entry.Json, type);
            if (value is T result)
            {
                return result;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try
                {
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }
            return default;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return HasKey(key) ? Get<int>(key) : defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            return HasKey(key) ? Get<float>(key) : defaultValue;
        }

        public bool GetBool(string key)
        {
            return Get<bool>(key);
        }

        /// <summary>
        /// The value is stored with its runtime type, so a subclass passed as its base (or as
        /// object) loads as that subclass.
        /// </summary>
        public void Set<T>(string key, T value)
        {
            Type type = value != null ? value.GetType() : typeof(T);
            entries[key] = new Entry(UnityJson.TypeName(type), UnityJson.ToJson(value, type));
            Changed();
        }

        public void Remove(string key)
        {
            if (entries.Remove(key))
            {
                Changed();
            }
        }

        public void RemoveAll()
        {
            entries.Clear();
            Changed();
        }

        public void Save()
        {
            Write();
        }

        /// <summary>
        /// The sets made inside the action are written once, after it.
        /// </summary>
        public void SetMultiKeysScope(Action action)
        {
            multiKeysDepth++;
            try
            {
                action();
            }
            finally
            {
                multiKeysDepth--;
                if (multiKeysDepth == 0 && hasUnwrittenSet)
                {
                    hasUnwrittenSet = false;
                    if (AutoSave)
                    {
                        Write();
                    }
                }
            }
        }

        private void Changed()
        {
            if (multiKeysDepth > 0)
            {
                hasUnwrittenSet = true;
            }
            else if (AutoSave)
            {
                Write();
            }
        }

        private void Load()
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            using (var document = JsonDocument.Parse(File.ReadAllText(filePath)))
            {
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    string type = property.Value.GetProperty("type").GetString();
                    string json = property.Value.GetProperty("value").GetRawText();
                    entries[property.Name] = new Entry(type, json);
                }
            }
        }

        private void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var pair in entries)
                    {
                        writer.WriteStartObject(pair.Key);
                        writer.WriteString("type", pair.Value.Type);
                        writer.WritePropertyName("value");
                        writer.WriteRawValue(pair.Value.Json);
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                // Written beside the file first and moved over it, so a break never leaves half
                // a file.
                string temporary = filePath + ".tmp";
                File.WriteAllBytes(temporary, stream.ToArray());
                File.Move(temporary, filePath, true);
            }
        }

        private class Entry
        {
            public readonly string Type;
            public readonly string Json;

            public Entry(string type, string json)
            {
                Type = type;
                Json = json;
            }
        }

        private class Repository : IKeyValueStoreRepository
        {
            public KeyValueStore Get(string name)
            {
                return KeyValueStore.Get(name);
            }
        }
    }
}
