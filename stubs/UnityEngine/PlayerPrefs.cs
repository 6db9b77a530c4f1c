// Stand-in for Unity's PlayerPrefs: ints and strings by key, kept in a JSON file under
// Application.persistentDataPath and written on each change. A new persistent folder (a new
// test) starts from that folder's file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";
        private static Dictionary<string, int> _ints = new Dictionary<string, int>();
        private static Dictionary<string, string> _strings = new Dictionary<string, string>();
        private static string _folder;

        private sealed class Stored
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        private static void Open()
        {
            if (_folder == Player.PersistentDataPath)
            {
                return;
            }
            _folder = Player.PersistentDataPath;
            string file = Path.Combine(_folder, FileName);
            Stored stored = File.Exists(file) ? JsonSerializer.Deserialize<Stored>(File.ReadAllText(file)) : null;
            _ints = stored?.ints ?? new Dictionary<string, int>();
            _strings = stored?.strings ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Unity keeps changes in memory and writes them to disk only on PlayerPrefs.Save or when
        /// the application quits, whereas this stub rewrites the whole file on every SetInt and
        /// SetString, and on each DeleteKey that removes something.
        /// </summary>
        private static void Write()
        {
            string file = Path.Combine(Application.persistentDataPath, FileName);
            File.WriteAllText(file, JsonSerializer.Serialize(new Stored { ints = _ints, strings = _strings }));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            Open();
            int value;
            return _ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Open();
            _strings.Remove(key);
            _ints[key] = value;
            Write();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            Open();
            string value;
            return _strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Open();
            _ints.Remove(key);
            _strings[key] = value;
            Write();
        }

        public static bool HasKey(string key)
        {
            Open();
            return _ints.ContainsKey(key) || _strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Open();
            if (_ints.Remove(key) | _strings.Remove(key))
            {
                Write();
            }
        }
    }
}
