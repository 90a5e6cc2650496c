// Stand-in for Unity's PlayerPrefs (UnityEngine): kept in a text file (PLAYERPREFS, else PlayerPrefs.txt) so a later start sees what an earlier one saved.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(Path))
                    foreach (var parts in File.ReadAllLines(Path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        values[parts[0]] = parts[1] == "i" ? int.Parse(parts[2]) : Uri.UnescapeDataString(parts[2]);
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Each Set rewrites the whole file at once; Unity keeps changes in memory until Save
            // or quit.
            File.WriteAllLines(Path, values.Select(p => p.Value is int i ? $"{p.Key}\ti\t{i}" : $"{p.Key}\ts\t{Uri.EscapeDataString((string)p.Value)}"));
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>Host call: forgets every key, in memory and in the file.</summary>
        public static void DeleteAll()
        {
            values = new Dictionary<string, object>();
            if (File.Exists(Path)) File.Delete(Path);
        }
    }
}
