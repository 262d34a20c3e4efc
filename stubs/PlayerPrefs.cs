/*
 * Stand-in for PreviewLabs.PlayerPrefs (a saved-settings library): a working key-value store, read
 * from a file in Application.persistentDataPath on first use and written back by Flush.
 * GetString gives null for a missing key, GetInt 0 and GetBool false unless a default is given.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;

        static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return s_values;
            }
        }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void Flush()
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetBool(string key, bool value) { Set(key, value); }
        public static string GetString(string key) { return HasKey(key) ? Values[key].ToString() : null; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return HasKey(key) ? Values[key].GetInt32() : defaultValue; }
        public static bool GetBool(string key) { return GetBool(key, false); }
        public static bool GetBool(string key, bool defaultValue) { return HasKey(key) ? Values[key].GetBoolean() : defaultValue; }
    }
}
