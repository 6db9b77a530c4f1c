// Stand-in for Unity's SystemInfo: this machine stands for the device. Its unique identifier is
// made once and kept in a file under Application.persistentDataPath, so it stays the same.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }

        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }
    }
}
