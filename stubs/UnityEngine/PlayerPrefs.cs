// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in memory and in a file under Application.persistentDataPath (reloaded when that folder changes).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Values live in one dictionary tied to the current Application.persistentDataPath and are
    /// written to a binary file there, unlike Unity, which uses a platform store such as the
    /// registry or a plist; when that folder changes, the next access saves pending values, then
    /// loads the new folder's file.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.bin";
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string folder;
        static bool dirty;

        static Dictionary<string, object> Values
        {
            get
            {
                var dir = Application.persistentDataPath;
                if (dir == folder) return values;
                Save();
                folder = dir;
                values.Clear();
                var file = Path.Combine(dir, FileName);
                if (!File.Exists(file)) return values;
                using (var r = new BinaryReader(File.OpenRead(file)))
                {
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        var key = r.ReadString();
                        var kind = r.ReadByte();
                        values[key] = kind == 0 ? r.ReadInt32() : kind == 1 ? (object)r.ReadSingle() : r.ReadString();
                    }
                }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            dirty = true;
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

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        // Writes the file (also done by the host at the end of every frame and on quit).
        public static void Save()
        {
            if (!dirty || folder == null || !Directory.Exists(folder)) return;
            dirty = false;
            using (var w = new BinaryWriter(File.Create(Path.Combine(folder, FileName))))
            {
                w.Write(values.Count);
                foreach (var pair in values)
                {
                    w.Write(pair.Key);
                    w.Write((byte)(pair.Value is int ? 0 : pair.Value is float ? 1 : 2));
                    if (pair.Value is int) w.Write((int)pair.Value);
                    else if (pair.Value is float) w.Write((float)pair.Value);
                    else w.Write((string)pair.Value);
                }
            }
        }
    }
}
