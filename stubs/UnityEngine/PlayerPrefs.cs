// Stand-in for Unity's PlayerPrefs: values kept in a file beside the program, so that they survive
// a restart. Written for this project; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string _path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> _values;

        /// <summary>
        /// The file; a test points it at one of its own. Setting it reads the values again.
        /// </summary>
        public static string path
        {
            get { return _path; }
            set { _path = value; _values = null; }
        }

        static Dictionary<string, string> values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(_path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        static void Save()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(_values));
        }
    }
}
