/*
 * Static helpers for Unity code. They cover editor-only assertions and box drawing, CSV reading
 * with a header row, and reflection-based filling of members marked MonoBean from the scene under
 * YcBehaviour.Root. They also include a progress-reporting level-loading coroutine and XML save
 * and load. The two Inject methods share one lookup order: a named lookup finds a Transform, a
 * Script subtype takes a registered script target, and a UnityEngine.Object subtype takes the
 * first matching component.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using System.Xml.Serialization;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

public static class UnityUtils
{
    /// <summary>
    /// Conditional drops the whole call, including evaluation of its arguments, whenever
    /// UNITY_EDITOR is not defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            throw new UnityException(message);
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void DrawBox(Bounds bounds, Color color, float time = 0)
    {
        // The eight corners come from the center plus or minus the extents on each axis. The 12
        // lines draw the near face, then the far face, then the four edges joining them.
        Vector3 center = bounds.center;
        Vector3 extents = bounds.extents;
        Vector3 lt = new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z);
        Vector3 rt = new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z);
        Vector3 lb = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);
        Vector3 rb = new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z);
        Vector3 lt2 = new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z);
        Vector3 rt2 = new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z);
        Vector3 lb2 = new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z);
        Vector3 rb2 = new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z);
        Debug.DrawLine(lt, rt, color, time);
        Debug.DrawLine(rt, rb, color, time);
        Debug.DrawLine(rb, lb, color, time);
        Debug.DrawLine(lb, lt, color, time);
        Debug.DrawLine(lt2, rt2, color, time);
        Debug.DrawLine(rt2, rb2, color, time);
        Debug.DrawLine(rb2, lb2, color, time);
        Debug.DrawLine(lb2, lt2, color, time);
        Debug.DrawLine(lt, lt2, color, time);
        Debug.DrawLine(rt, rt2, color, time);
        Debug.DrawLine(rb, rb2, color, time);
        Debug.DrawLine(lb, lb2, color, time);
    }

    /// <summary>
    /// The true flag turns any call to this overload into a compile error.
    /// </summary>
    [Obsolete("Use TextAsset", true)]
    public static void ReadCsv(string fileName, Action<string[]> action)
    {
        MemoryStream ms;
        if (Application.platform == RuntimePlatform.Android)
        {
            string path = Path.Combine(Application.streamingAssetsPath + "/Config", fileName + ".txt");
            WWW www = new WWW(path);
            while (!www.isDone) { }
            ms = new MemoryStream(www.bytes);
            www.Dispose();
        }
        else
        {
            string path = Path.Combine(Application.streamingAssetsPath + "/Config", fileName + ".txt");
            ms = new MemoryStream(File.ReadAllBytes(path));
        }

        using (var sr = new StreamReader(ms))
        {
            string line;
            var headline = sr.ReadLine();
            while ((line = sr.ReadLine()) != null)
            {
                var reg = new Regex(@",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))");
                string[] strs = reg.Split(line);
                action(strs);
            }
        }
    }

    /// <summary>
    /// Unlike the other overload, this one splits the header too and passes the column names
    /// alongside every row.
    /// </summary>
    public static void ReadCsv(TextAsset text, Action<string[], string[]> action)
    {
        using (var ms = new MemoryStream(text.bytes))
        {
            using (var sr = new StreamReader(ms))
            {
                string line;
                var headline = sr.ReadLine();
                var reg = new Regex(@",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))");
                string[] propertyNames = reg.Split(headline);
                while ((line = sr.ReadLine()) != null)
                {
                    string[] strs = reg.Split(line);
                    action(propertyNames, strs);
                }
            }
        }
    }

    public static void InjectProperties(object target)
    {
        var type = target.GetType();
        var members = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetProperty);
        foreach (var m in members)
        {
            var attrs = m.GetCustomAttributes(typeof(MonoBeanAttribute), true);
            foreach (var attr in attrs)
            {
                MonoBeanAttribute bean = attr as MonoBeanAttribute;
                if (bean.Name == null)
                {
                    // Component, when given, overrides the declared property type as the lookup
                    // type.
                    var t = bean.Component ?? m.PropertyType;
                    // A property that already holds a value is left alone. InjectFields has no
                    // such check and always overwrites.
                    if (m.GetValue(target, null) != null)
                    {
                        continue;
                    }
                    if (t.IsArray)
                    {
                        throw new NotImplementedException();
                    }
                    // IsSubclassOf excludes the type itself, so a member typed exactly Script or
                    // UnityEngine.Object matches neither branch and stays unset.
                    if (t.IsSubclassOf(typeof(Script)))
                    {
                        // Uses the Target of the first entry registered in Script.ScriptList for
                        // that type.
                        object script = Script.ScriptList[t][0].Target;
                        m.SetValue(target, script, null);
                    }
                    else if (t.IsSubclassOf(typeof(Object)))
                    {
                        // Passing true includes inactive objects. The first match wins, and if
                        // nothing matches the member is left as is.
                        var comps = YcBehaviour.Root.GetComponentsInChildren(t, true);
                        if (comps.Length > 0)
                            m.SetValue(target, comps[0], null);
                    }
                }
                else
                {
                    // Here the name is resolved with Root.FindChild, whereas InjectFields searches
                    // every descendant Transform.
                    var tf = YcBehaviour.Root.FindChild(bean.Name);
                    m.SetValue(target, tf, null);
                }
            }
        }
    }

    public static void InjectFields(object target)
    {
        var type = target.GetType();
        var members = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetField);
        foreach (var m in members)
        {
            var attrs = m.GetCustomAttributes(typeof(MonoBeanAttribute), true);
            foreach (var attr in attrs)
            {
                MonoBeanAttribute bean = attr as MonoBeanAttribute;
                if(bean.Name == null)
                {
                    var t = bean.Component ?? m.FieldType;
                    if (t.IsArray)
                    {
                        throw new NotImplementedException();
                    }
                    if (t.IsSubclassOf(typeof(Script)))
                    {
                        object script = Script.ScriptList[t][0].Target;
                        m.SetValue(target, script);
                    }
                    else if (t.IsSubclassOf(typeof(Object)))
                    {
                        var comps = YcBehaviour.Root.GetComponentsInChildren(t, true);
                        if (comps.Length > 0)
                        {
                            m.SetValue(target, comps[0]);
                        }
                    }
                }
                else
                {
                    var tfs = YcBehaviour.Root.GetComponentsInChildren<Transform>(true);
                    // Array.Find returns the first Transform with that name, or null, which is
                    // then assigned.
                    var tf = Array.Find(tfs, tf2 => tf2.name == bean.Name);
                    m.SetValue(target, tf);
                }
            }
        }
    }


    /// <summary>
    /// Meant to run as a coroutine. It reports progress once per frame while loading, and the loop
    /// ends without a further callback after isDone becomes true.
    /// </summary>
    public static IEnumerator LoadLevel(string levelName, Action<float> callback)
    {
        var ao = Application.LoadLevelAsync(levelName);
        while (!ao.isDone)
        {
            callback(ao.progress);
            yield return null;
        }
    }

    public static void Save<T>(T target, Stream stream)
    {
        XmlSerializer xs = new XmlSerializer(typeof(T));
        xs.Serialize(stream, target);
    }

    public static void Load<T>(out T target, Stream stream)
    {
        XmlSerializer xs = new XmlSerializer(typeof(T));
        // Reads through an XmlReader created over the stream and casts the result to T.
        target = (T)xs.Deserialize(XmlReader.Create(stream));
    }
}
