// Stand-in for the Unity engine (UnityEngine): TextAsset, a data file's bytes and text (the host builds them from files).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }
    }
}
