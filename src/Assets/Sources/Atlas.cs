/*
 * Parses the whole description once, in the constructor, into Images in line order; names are not
 * looked up here, so duplicates are all kept.
 */
using System.Collections.Generic;

namespace Assets.Sources
{
    /// <summary>A sprite atlas description: a header line, then one line per sprite: name,x,y,width,height (pixels, from the top left).</summary>
    public class Atlas
    {
        public readonly List<Image> Images = new List<Image>();

        public Atlas(string text)
        {
            var lines = text.Split('\n');
            for (var i = 1; i < lines.Length; i++)
            {
                var fields = lines[i].Split(',');
                // Blank lines, such as the empty one after a final newline, have too few fields
                // and are skipped.
                if (fields.Length < 5)
                {
                    continue;
                }
                // int.Parse throws on a non-numeric field; fields past the fifth are ignored.
                Images.Add(new Image { Name = fields[0].Trim(), X = int.Parse(fields[1]), Y = int.Parse(fields[2]), SizeX = int.Parse(fields[3]), SizeY = int.Parse(fields[4]) });
            }
        }

        public class Image
        {
            public string Name;
            public int X;
            public int Y;
            public int SizeX;
            public int SizeY;
        }
    }
}
