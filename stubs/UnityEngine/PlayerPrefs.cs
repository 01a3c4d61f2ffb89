// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written by Save to one file under
// persistentDataPath, which is read back at first use.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        /// <summary>
        /// The values of the file under the current persistentDataPath, read when that path is first used.
        /// </summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
                        foreach (var pair in saved)
                        {
                            values[pair.Key] = pair.Value[0] switch
                            {
                                "Int32" => int.Parse(pair.Value[1], CultureInfo.InvariantCulture),
                                "Single" => float.Parse(pair.Value[1], CultureInfo.InvariantCulture),
                                _ => pair.Value[1]
                            };
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        /// <summary>
        /// Only this call writes the file in this stub; Unity also writes the values when the
        /// application quits, while here anything not saved is lost at exit.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var saved = Values.ToDictionary(p => p.Key, p => new[] { p.Value.GetType().Name, System.Convert.ToString(p.Value, CultureInfo.InvariantCulture) });
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
        }
    }
}
