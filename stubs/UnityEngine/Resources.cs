// Stand-in for Unity's Resources: loads assets by path (without extension) from the Resources
// folder beside the game (Player.ResourcesPath): TextAssets from text files, ScriptableObjects
// from .asset files, prefabs from .prefab files; art and sound load as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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
            string basePath = Path.Combine(Player.ResourcesPath, path);
            return AssetReader.Load(AssetReader.Extensions.Select(e => basePath + e), f => File.Exists(f) ? File.ReadAllBytes(f) : null,
                systemTypeInstance, Load, _cache, path, path);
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
