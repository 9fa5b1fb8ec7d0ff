// Stand-in for the Unity engine (UnityEngine): SystemInfo, this machine's figures (processors from the runtime,
// memory and processor name from /proc, else the architecture); there is no graphics device, reported as Unity does without one.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int processorCount { get { return Environment.ProcessorCount; } }

        // Megabytes of RAM (MemTotal), 0 when the machine does not say.
        public static int systemMemorySize
        {
            get
            {
                string kb = ProcField("/proc/meminfo", "MemTotal");
                long value;
                return long.TryParse(kb.Split(' ')[0], out value) ? (int)(value / 1024) : 0;
            }
        }

        public static string processorType
        {
            get
            {
                string name = ProcField("/proc/cpuinfo", "model name");
                return name.Length > 0 ? name : System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
            }
        }

        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsPixelFillrate { get { return -1; } }

        private static string ProcField(string path, string key)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            string line = File.ReadAllLines(path).FirstOrDefault(l => l.StartsWith(key));
            return line == null ? string.Empty : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
