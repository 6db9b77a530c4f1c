// Stand-in for Unity's asset loading and serialized-data reading (not a Unity API): turns the
// files of the Resources folder or of an asset bundle into assets (TextAsset, ScriptableObject,
// prefab GameObject) and converts JSON to and from serialized fields, for Resources,
// AssetBundle and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetReader
    {
        /// <summary>The files that hold assets, in the order a load tries them.</summary>
        internal static readonly string[] Extensions = { ".prefab", ".asset", ".txt", ".xml", ".json", ".bytes", ".csv" };

        private static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>What a reference field may point at: objects in the same prefab, and other assets.</summary>
        internal sealed class Refs
        {
            public GameObject root;
            public Func<string, Type, Object> load;
        }

        /// <summary>
        /// Reads one file as the asset it holds, or null if it cannot give the requested type. The
        /// asset is handed to register before its fields are read, so that assets may refer to each other.
        /// </summary>
        internal static Object Read(string name, string extension, byte[] data, Type type, Func<string, Type, Object> load, Action<Object> register)
        {
            if (extension == ".prefab")
            {
                if (!type.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(type))
                {
                    return null;
                }
                using (JsonDocument doc = JsonDocument.Parse(data, _options))
                {
                    return ReadPrefab(doc.RootElement, name, load, register);
                }
            }
            if (extension == ".asset")
            {
                if (!type.IsAssignableFrom(typeof(ScriptableObject)) && !typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    return null;
                }
                using (JsonDocument doc = JsonDocument.Parse(data, _options))
                {
                    return ReadScriptableObject(doc.RootElement, name, type, load, register);
                }
            }
            if (!type.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            var text = new TextAsset(data, name);
            register(text);
            return text;
        }

        /// <summary>
        /// Loads for Resources and AssetBundle: the asset of the requested type in the first of the files
        /// that gives one (a file is read once, then kept in cache under its name: the same object each
        /// time), else for art and sound a blank placeholder, kept under the type and placeholderKey.
        /// bytes gives a file's contents, or null where there is no such file.
        /// </summary>
        internal static Object Load(IEnumerable<string> files, Func<string, byte[]> bytes, Type type, Func<string, Type, Object> load,
            Dictionary<string, Object> cache, string placeholderKey, string placeholderPath)
        {
            foreach (string file in files)
            {
                Object asset;
                if (!cache.TryGetValue(file, out asset) || !asset)
                {
                    string extension = Path.GetExtension(file).ToLowerInvariant();
                    byte[] data = Extensions.Contains(extension) ? bytes(file) : null;
                    if (data == null)
                    {
                        continue;
                    }
                    asset = Read(Path.GetFileNameWithoutExtension(file), extension, data, type, load, a => cache[file] = a);
                    if (asset == null)
                    {
                        continue;
                    }
                }
                Object hit = Cast(asset, type);
                if (hit != null)
                {
                    return hit;
                }
            }
            // When no file gives the requested type, art and sound come back as a blank
            // placeholder, cached under the type and name so repeated loads share one object.
            // Unity's Resources.Load and AssetBundle.LoadAsset give null instead.
            if (!IsPlaceholderType(type))
            {
                return null;
            }
            string key = type.FullName + ":" + placeholderKey;
            Object placeholder;
            if (!cache.TryGetValue(key, out placeholder))
            {
                placeholder = Placeholder(type, placeholderPath);
                cache[key] = placeholder;
            }
            return placeholder;
        }

        /// <summary>The asset itself, or for a prefab the component of the requested type, or null.</summary>
        private static Object Cast(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            var go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        /// <summary>Art and sound: types that load as blank placeholders without a file.</summary>
        private static bool IsPlaceholderType(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && !type.IsAbstract
                && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && type != typeof(AssetBundle)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        private static Object Placeholder(Type type, string path)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return asset;
        }

        private static Object ReadScriptableObject(JsonElement json, string name, Type type, Func<string, Type, Object> load, Action<Object> register)
        {
            Type t = type;
            JsonElement typeName;
            if (json.TryGetProperty("$type", out typeName))
            {
                Type named = FindType(typeName.GetString(), typeof(ScriptableObject));
                if (named != null && type.IsAssignableFrom(named))
                {
                    t = named;
                }
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(t) || t == typeof(ScriptableObject) || t.IsAbstract)
            {
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateInstance(t);
            so.name = name;
            register(so);
            ApplyFields(so, json, new Refs { load = load });
            return so;
        }

        private static GameObject ReadPrefab(JsonElement json, string name, Func<string, Type, Object> load, Action<Object> register)
        {
            using (Player.AssetScope())
            {
                var pending = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = BuildObject(json, null, name, pending);
                register(root);
                var refs = new Refs { root = root, load = load };
                foreach (KeyValuePair<Component, JsonElement> p in pending)
                {
                    ApplyFields(p.Key, p.Value, refs);
                }
                Serialization.FillPlaceholders(root.GetComponentsInChildren<Component>(true).ToList());
                return root;
            }
        }

        private static GameObject BuildObject(JsonElement json, Transform parent, string defaultName, List<KeyValuePair<Component, JsonElement>> pending)
        {
            JsonElement e;
            var go = new GameObject(json.TryGetProperty("name", out e) ? e.GetString() : defaultName);
            if (json.TryGetProperty("rect", out e) && e.GetBoolean())
            {
                go.AddComponent<RectTransform>();
            }
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (json.TryGetProperty("position", out e))
            {
                go.transform.localPosition = ReadVector(e, Vector3.zero);
            }
            if (json.TryGetProperty("scale", out e))
            {
                go.transform.localScale = ReadVector(e, Vector3.one);
            }
            if (json.TryGetProperty("components", out e))
            {
                foreach (JsonElement cj in e.EnumerateArray())
                {
                    string typeName = cj.GetProperty("type").GetString();
                    Type type = FindType(typeName, typeof(Component));
                    if (type == null)
                    {
                        Debug.LogWarning("The referenced script (" + typeName + ") on this Behaviour is missing!");
                        continue;
                    }
                    Component c = go.AddComponent(type);
                    JsonElement v;
                    if (cj.TryGetProperty("enabled", out v) && c is Behaviour)
                    {
                        ((Behaviour)c).enabled = v.GetBoolean();
                    }
                    if (cj.TryGetProperty("fields", out v))
                    {
                        pending.Add(new KeyValuePair<Component, JsonElement>(c, v));
                    }
                }
            }
            if (json.TryGetProperty("children", out e))
            {
                foreach (JsonElement child in e.EnumerateArray())
                {
                    BuildObject(child, go.transform, "GameObject", pending);
                }
            }
            if (json.TryGetProperty("active", out e))
            {
                go.SetActive(e.GetBoolean());
            }
            return go;
        }

        private static Vector3 ReadVector(JsonElement json, Vector3 v)
        {
            for (int i = 0; i < json.GetArrayLength() && i < 3; i++)
            {
                v[i] = json[i].GetSingle();
            }
            return v;
        }

        /// <summary>A type by simple or full name among the loaded assemblies of the game and the engine.</summary>
        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.FullName + ":" + name;
            Type found;
            if (_types.TryGetValue(key, out found))
            {
                return found;
            }
            var candidates = new List<Type>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm != typeof(Object).Assembly && !asm.GetReferencedAssemblies().Any(a => a.Name == "UnityEngine"))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                candidates.AddRange(types.Where(t => (t.FullName == name || t.Name == name) && baseType.IsAssignableFrom(t) && !t.IsAbstract));
            }
            found = candidates.OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
            if (found != null)
            {
                _types[key] = found;
            }
            return found;
        }

        /// <summary>Sets the serialized fields (or, on components and assets, settable public properties) named in a JSON object.</summary>
        internal static void ApplyFields(object target, JsonElement json, Refs refs)
        {
            FieldInfo[] fields = Serialization.SerializedFields(target.GetType());
            foreach (JsonProperty p in json.EnumerateObject())
            {
                FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f != null)
                {
                    f.SetValue(target, FromJson(p.Value, f.FieldType, refs));
                    if (p.Value.ValueKind == JsonValueKind.Null && target is Component)
                    {
                        // A reference the prefab leaves empty on purpose stays null.
                        Serialization.KeepNull((Component)target, f.Name);
                    }
                    continue;
                }
                // Unity's serializer fills fields only. Here a writable public property named in
                // the JSON is also set, on engine objects only, so its setter runs during loading.
                PropertyInfo prop = target is Object ? target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) : null;
                if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                {
                    prop.SetValue(target, FromJson(p.Value, prop.PropertyType, refs));
                }
            }
        }

        internal static object Parse(string json, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, _options))
            {
                return FromJson(doc.RootElement, type, null);
            }
        }

        /// <summary>Converts a JSON value to a field's type.</summary>
        internal static object FromJson(JsonElement json, Type t, Refs refs)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            string text = json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (t == typeof(string))
            {
                return text;
            }
            if (t.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(t, text, true) : Enum.ToObject(t, json.GetInt64());
            }
            if (t == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.Number ? json.GetDouble() != 0 : bool.Parse(text);
            }
            if (t == typeof(float) || t == typeof(double))
            {
                return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            Type element = ElementType(t);
            if (element != null)
            {
                object[] items = json.ValueKind == JsonValueKind.Array ? json.EnumerateArray().Select(j => FromJson(j, element, refs)).ToArray() : new object[0];
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Length);
                    Array.Copy(items, array, items.Length);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return ReadReference(json, t, refs);
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            object value = Activator.CreateInstance(t, true);
            if (!t.IsValueType)
            {
                Serialization.InitDefaults(value);
            }
            ApplyFields(value, json, refs);
            return value;
        }

        private static Object ReadReference(JsonElement json, Type t, Refs refs)
        {
            JsonElement path;
            if (refs == null || json.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            if (refs.root != null && json.TryGetProperty("ref", out path))
            {
                string p = path.GetString();
                Transform target = p == "" ? refs.root.transform : refs.root.transform.Find(p);
                if (target == null)
                {
                    return null;
                }
                if (t.IsInstanceOfType(target.gameObject))
                {
                    return target.gameObject;
                }
                return typeof(Component).IsAssignableFrom(t) ? target.gameObject.GetComponent(t) : null;
            }
            if (refs.load != null && json.TryGetProperty("asset", out path))
            {
                return refs.load(path.GetString(), t);
            }
            return null;
        }

        /// <summary>The element type of an array or List&lt;T&gt;, else null.</summary>
        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>Writes an object's serialized fields (an engine object's own fields are left out, as Unity does).</summary>
        internal static void WriteObject(Utf8JsonWriter w, object value, Type t)
        {
            w.WriteStartObject();
            if (value != null)
            {
                foreach (FieldInfo f in Serialization.SerializedFields(t))
                {
                    if (value is Object && Serialization.IsStubType(f.DeclaringType))
                    {
                        continue;
                    }
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(value), f.FieldType);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type t)
        {
            Type element = ElementType(t);
            if (t == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (t == typeof(float))
            {
                w.WriteNumberValue((float)value);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)value);
            }
            else if (t.IsPrimitive || t == typeof(decimal))
            {
                w.WriteNumberValue(Convert.ToDecimal(value));
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object ? ((Object)value).GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (element != null)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? new object[0])
                {
                    WriteValue(w, item, element);
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, value, t);
            }
        }
    }
}
