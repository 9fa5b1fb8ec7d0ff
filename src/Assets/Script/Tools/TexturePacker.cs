/*
 * Builds a table of normalized UV rectangles for a packed texture from a CSV sheet whose rows hold
 * name, x, y, width and height in pixels. Awake fills both the name lookup and the ordered Rects
 * array. If NativeId is set, Awake then hands the rectangles to Dll.Instance.AddAtlas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class TexturePacker : MonoBehaviour
{
    public Texture2D PackedTexture;
    public TextAsset Config;
    public Rect[] Rects;

    public int OffsetPixel;
    private Dictionary<string, Rect> rects = new Dictionary<string, Rect>();

    public int NativeId = -1;

    public Rect this[string n]
    {
        // An unknown name throws KeyNotFoundException.
        get { return rects[n]; }
    }

    public void Awake()
    {
        List<Rect> rectList = new List<Rect>();
        ReadCsv(Config, (strings) =>
        {
            var name = strings[0].Replace("\"", string.Empty);
            float x;
            // A value that fails to parse is left at 0.
            float.TryParse(strings[1].Replace("\"", string.Empty), out x);
            float y;
            float.TryParse(strings[2].Replace("\"", string.Empty), out y);
            float w;
            float.TryParse(strings[3].Replace("\"", string.Empty), out w);
            float h;
            float.TryParse(strings[4].Replace("\"", string.Empty), out h);
            // Each edge is inset by OffsetPixel. The extra half pixel moves the origin to the
            // texel centre.
            x += OffsetPixel + 0.5f;
            y += OffsetPixel + 0.5f;
            w -= OffsetPixel * 2;
            h -= OffsetPixel * 2;

            x /= PackedTexture.width;
            y /= PackedTexture.height;
            w /= PackedTexture.width;
            h /= PackedTexture.height;
            // The CSV measures y from the top, while Unity UVs measure it from the bottom, hence
            // the flip. With a 256×256 texture, OffsetPixel 1 and a row 0,0,32,32, this gives x =
            // y ≈ 0.00586, w = h ≈ 0.117, and a rect y of about 0.877.
            var rect = new Rect(x, 1 - y - h, w, h);
            rects[name] = rect;
            rectList.Add(rect);
        });
        Rects = rectList.ToArray();
        PassToNative();
    }

    public void PassToNative()
    {
        // A negative NativeId means no native atlas, so the method does nothing.
        if (NativeId < 0)
        {
            return;
        }
        List<Vector2> position = new List<Vector2>();
        List<Vector2> size = new List<Vector2>();
        foreach (Rect r in Rects)
        {
            position.Add(new Vector2(r.x, r.y));
            size.Add(new Vector2(r.width, r.height));
        }
        Dll.Instance.AddAtlas(NativeId, Rects.Length, position.ToArray(), size.ToArray());
    }

    private static void ReadCsv(TextAsset asset, Action<string[]> action)
    {
        using (var sr = new StringReader(asset.text))
        {
            string line;
            // The first line is a header and is discarded.
            var headline = sr.ReadLine();
            while ((line = sr.ReadLine()) != null)
            {
                // The regex splits only on commas followed by an even number of quotes, so a comma
                // inside a quoted field does not split it.
                var reg = new Regex(@",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))");
                string[] strs = reg.Split(line);
                action(strs);
            }
        }
    }
}
