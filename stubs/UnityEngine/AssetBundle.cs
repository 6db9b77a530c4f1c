// Stand-in for Unity's AssetBundle: a zip laid out like the Resources folder, whose entries are
// read with the same readers as Resources.Load. An asset is named by its entry path or file name,
// with or without extension (a longer path such as "Assets/Resources/X.asset" also finds "X.asset").
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name != ""))
                    {
                        using (Stream s = entry.Open())
                        using (var data = new MemoryStream())
                        {
                            s.CopyTo(data);
                            bundle._entries[entry.FullName.Replace('\\', '/')] = data.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            return bundle;
        }

        private static string WithoutExtension(string path)
        {
            int dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }

        private static bool Matches(string entry, string name)
        {
            string e = entry.ToLowerInvariant();
            string n = name.Replace('\\', '/').ToLowerInvariant();
            string file = e.Substring(e.LastIndexOf('/') + 1);
            return n == e || n == WithoutExtension(e) || n == file || n == WithoutExtension(file)
                || n.EndsWith("/" + e) || n.EndsWith("/" + WithoutExtension(e));
        }

        public bool Contains(string name)
        {
            return _entries.Keys.Any(e => Matches(e, name));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            // Missing art is a blank placeholder, as in Resources.
            return AssetReader.Load(_entries.Keys.Where(e => Matches(e, name)).ToList(), e => _entries[e], type, LoadReferenced,
                _loaded, name.ToLowerInvariant(), WithoutExtension(name.Replace('\\', '/')));
        }

        // An {"asset": path} inside a bundle's file looks in the bundle first, then in Resources.
        private Object LoadReferenced(string path, Type type)
        {
            return LoadAsset(path, type) ?? Resources.Load(path, type);
        }

        /// <summary>Drops the bundle; with true, the assets loaded from it are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in _loaded.Values)
                {
                    DestroyImmediate(asset);
                }
            }
            _loaded.Clear();
            _entries.Clear();
            DestroyImmediate(this);
        }
    }
}
