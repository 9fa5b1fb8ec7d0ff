// Stand-in for the Unity engine (UnityEngine): WWW, reading a local file path or file:// URL at once, so it is done as soon as it is made (no bytes when it cannot be read).
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (IOException)
            {
                bytes = new byte[0];
            }
        }

        public byte[] bytes { get; private set; }

        public bool isDone
        {
            get { return true; }
        }

        public void Dispose()
        {
        }
    }
}
