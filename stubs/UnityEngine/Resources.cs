// Stand-in for Unity's Resources: loads assets by path (without extension) from the Resources
// folder beside the game (Player.ResourcesPath): TextAssets from text files, ScriptableObjects
// from .asset files, prefabs from .prefab files; art and sound load as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // Keyed by file (or, for placeholders, by type and path): a path loads the same object each time.
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string basePath = Path.Combine(Player.ResourcesPath, path);
            foreach (string extension in AssetReader.Extensions)
            {
                string file = basePath + extension;
                Object asset;
                if (!_cache.TryGetValue(file, out asset) || !asset)
                {
                    if (!File.Exists(file))
                    {
                        continue;
                    }
                    asset = AssetReader.Read(Path.GetFileName(path), extension, File.ReadAllBytes(file), type, Load, a => _cache[file] = a);
                    if (asset == null)
                    {
                        continue;
                    }
                }
                Object hit = AssetReader.Cast(asset, type);
                if (hit != null)
                {
                    return hit;
                }
            }
            if (!AssetReader.IsPlaceholderType(type))
            {
                return null;
            }
            string key = type.FullName + ":" + path;
            Object placeholder;
            if (!_cache.TryGetValue(key, out placeholder))
            {
                placeholder = AssetReader.Placeholder(type, path);
                _cache[key] = placeholder;
            }
            return placeholder;
        }

        /// <summary>Nothing here holds memory worth freeing; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
