// Stand-in for Unity's PlayerPrefs: keys and values kept in a file, so saves survive a restart.
// The file is named by the environment variable PLAYERPREFS_FILE, else playerprefs.txt in the
// working directory. As in Unity, changes reach the file on Save() and when the application quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string path && path.Length > 0 ? path : "playerprefs.txt";

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        /// <summary>
        /// Unity keeps these values in a platform store, such as the registry on Windows, while
        /// this stub reads a tab-separated text file, skips lines that do not have exactly three
        /// fields, and throws from int.Parse or float.Parse if a number in the file cannot be read.
        /// </summary>
        static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]);
                string text = Uri.UnescapeDataString(parts[2]);
                switch (parts[0])
                {
                    case "int": values[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case "float": values[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
                    default: values[key] = text; break;
                }
            }
        }

        /// <summary>Forgets the values in memory, so the next access reads the file again.</summary>
        internal static void Unload() => values = null;

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text));
            }
            try { File.WriteAllLines(FilePath, lines); }
            catch (IOException e) { throw new PlayerPrefsException("Could not write " + FilePath + ": " + e.Message); }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }
}
