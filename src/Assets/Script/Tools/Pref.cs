/*
 * Reads and writes PlayerPrefs, but while DontSave is on every write goes to an in-memory
 * dictionary instead, and reads check that dictionary first, so those writes shadow the stored
 * values until DontSave is cleared and the dictionary emptied. Objects pass through the string
 * calls as XML text.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

// PlayerPrefs with defaults, and objects stored as XML through UnityUtils.Save/Load.
public static class Pref
{
    // Writes made while DontSave is set (the tutorial) stay in memory and are dropped when it is cleared.
    static readonly Dictionary<string, object> Memory = new Dictionary<string, object>();
    static bool _dontSave;

    public static bool DontSave
    {
        get { return _dontSave; }
        set
        {
            _dontSave = value;
            if (!value)
            {
                Memory.Clear();
            }
        }
    }

    /// <summary>
    /// A key present in memory wins even when its value has another type: after SetInt("k", 5)
    /// under DontSave, GetString("k") returns its default and never reads PlayerPrefs.
    /// </summary>
    static bool FromMemory<T>(string key, ref T value)
    {
        object v;
        if (!Memory.TryGetValue(key, out v))
        {
            return false;
        }
        if (v is T)
        {
            value = (T)v;
        }
        return true;
    }

    public static bool HasKey(string key)
    {
        return Memory.ContainsKey(key) || PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key, int def = 0)
    {
        return FromMemory(key, ref def) ? def : PlayerPrefs.GetInt(key, def);
    }

    public static void SetInt(string key, int value)
    {
        if (DontSave) Memory[key] = value;
        else PlayerPrefs.SetInt(key, value);
    }

    public static float GetFloat(string key, float def = 0)
    {
        return FromMemory(key, ref def) ? def : PlayerPrefs.GetFloat(key, def);
    }

    public static void SetFloat(string key, float value)
    {
        if (DontSave) Memory[key] = value;
        else PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key, string def = "")
    {
        return FromMemory(key, ref def) ? def : PlayerPrefs.GetString(key, def);
    }

    public static void SetString(string key, string value)
    {
        if (DontSave) Memory[key] = value;
        else PlayerPrefs.SetString(key, value);
    }

    public static T GetObj<T>(string key)
    {
        var text = GetString(key);
        // A missing key reads back as the GetString default, so it yields default(T) without
        // calling Load.
        if (text == "")
        {
            return default(T);
        }
        T value;
        UnityUtils.Load(out value, new MemoryStream(Encoding.UTF8.GetBytes(text)));
        return value;
    }

    public static void SetObj<T>(string key, T value)
    {
        var stream = new MemoryStream();
        UnityUtils.Save(value, stream);
        // Rewinding is needed, or the reader would start at the end of what Save wrote and return
        // nothing.
        stream.Position = 0;
        SetString(key, new StreamReader(stream).ReadToEnd());
    }

    public static void Save()
    {
        // Under DontSave nothing is flushed, and the memory writes never reach PlayerPrefs.
        if (!DontSave) PlayerPrefs.Save();
    }
}
