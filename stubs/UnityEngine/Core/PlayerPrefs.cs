// Stand-in for Unity's PlayerPrefs (UnityEngine): string/int/float values kept in memory and written by Save to PlayerPrefs.json under Application.persistentDataPath, read lazily.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private sealed class Store
        {
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        }

        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        private static readonly object s_Lock = new object();
        private static Store s_Store;
        private static string s_LoadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        // Loads the file on first use, and again when persistentDataPath points somewhere else.
        private static Store Data
        {
            get
            {
                string path = FilePath;
                if (s_Store == null || s_LoadedFrom != path)
                {
                    s_Store = null;
                    if (File.Exists(path))
                    {
                        try
                        {
                            s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Options);
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs: unreadable " + path + ": " + e.Message);
                        }
                    }
                    s_Store = s_Store ?? new Store();
                    s_Store.Strings = s_Store.Strings ?? new Dictionary<string, string>();
                    s_Store.Ints = s_Store.Ints ?? new Dictionary<string, int>();
                    s_Store.Floats = s_Store.Floats ?? new Dictionary<string, float>();
                    s_LoadedFrom = path;
                }
                return s_Store;
            }
        }

        private static void Remove(Store data, string key)
        {
            data.Strings.Remove(key);
            data.Ints.Remove(key);
            data.Floats.Remove(key);
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Store data = Data;
                Remove(data, key);
                data.Strings[key] = value ?? string.Empty;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock)
            {
                string value;
                return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Store data = Data;
                Remove(data, key);
                data.Ints[key] = value;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                int value;
                return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock)
            {
                Store data = Data;
                Remove(data, key);
                data.Floats[key] = value;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock)
            {
                float value;
                return Data.Floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store data = Data;
                return data.Strings.ContainsKey(key) || data.Ints.ContainsKey(key) || data.Floats.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Remove(Data, key);
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Store data = Data;
                data.Strings.Clear();
                data.Ints.Clear();
                data.Floats.Clear();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                string path = FilePath;
                string temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(Data, s_Options));
                File.Move(temp, path, true);
            }
        }
    }
}
