// Stand-in for Unity's serialization as the loader leaves objects: serialized fields get their
// defaults (strings "", arrays and lists empty, [Serializable] classes and UnityEvents created),
// references that a scene or prefab would wire get blank placeholders, and Instantiate copies a
// tree with the references inside it pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        private const int MaxPlaceholderDepth = 4;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsStubType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            Type t = f.FieldType;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
            {
                return false;
            }
            return !t.IsGenericType || t.GetGenericTypeDefinition() == typeof(List<>) || typeof(UnityEventBase).IsAssignableFrom(t);
        }

        /// <summary>The serialized fields of a type and its bases, down to the engine's base classes.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (_fields.TryGetValue(type, out result))
            {
                return result;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
            }
            result = list.ToArray();
            _fields[type] = result;
            return result;
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static void InitDefaults(object target)
        {
            InitDefaults(target, 0);
        }

        private static void InitDefaults(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(target, Activator.CreateInstance(t));
                }
                else if (IsSerializableClass(t) && depth < 6)
                {
                    object value = Activator.CreateInstance(t);
                    InitDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Component, HashSet<string>> _keptNulls = new System.Runtime.CompilerServices.ConditionalWeakTable<Component, HashSet<string>>();

        /// <summary>Marks a reference field that a prefab sets to null: it gets no placeholder.</summary>
        internal static void KeepNull(Component owner, string field)
        {
            _keptNulls.GetOrCreateValue(owner).Add(field);
        }

        /// <summary>Gives each reference field that nothing wired a blank placeholder.</summary>
        internal static void FillPlaceholders(List<Component> components)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed)
                {
                    Fill(c, 0, new HashSet<Type> { c.GetType() });
                }
            }
        }

        /// <summary>
        /// Unity leaves a serialized reference field null when nothing assigns it, but this stub
        /// fills it. A GameObject field gets a new child named after the field. A component field
        /// gets a child that carries that component (or its Transform), and that component is
        /// filled in turn. Any other non-abstract Object type with a parameterless constructor gets
        /// a new instance named after the field. Fields marked with KeepNull stay null, and so do
        /// abstract component types, component types already on the chain and component fields
        /// MaxPlaceholderDepth levels down.
        /// </summary>
        private static void Fill(Component owner, int depth, HashSet<Type> chain)
        {
            foreach (FieldInfo f in SerializedFields(owner.GetType()))
            {
                Type t = f.FieldType;
                HashSet<string> kept;
                if (!typeof(Object).IsAssignableFrom(t) || (Object)f.GetValue(owner) != null || (_keptNulls.TryGetValue(owner, out kept) && kept.Contains(f.Name)))
                {
                    continue;
                }
                if (t == typeof(GameObject))
                {
                    f.SetValue(owner, NewChild(owner, f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(t))
                {
                    if (t.IsAbstract || depth >= MaxPlaceholderDepth || chain.Contains(t))
                    {
                        continue;
                    }
                    GameObject child = NewChild(owner, f.Name);
                    Component c = t == typeof(Transform) ? child.transform : child.AddComponent(t);
                    f.SetValue(owner, c);
                    Fill(c, depth + 1, new HashSet<Type>(chain) { t });
                }
                else if (!t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    Object asset = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
                    asset.name = f.Name;
                    f.SetValue(owner, asset);
                }
            }
        }

        private static GameObject NewChild(Component owner, string name)
        {
            var child = new GameObject(name);
            if (owner.transform is RectTransform)
            {
                child.AddComponent<RectTransform>();
            }
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        /// <summary>Copies a whole object tree; the map leads from each original to its copy.</summary>
        internal static Dictionary<Object, Object> CopyTree(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            CopyObject(source, null, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            return map;
        }

        private static void CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name);
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source.transform is RectTransform)
            {
                copy.AddComponent<RectTransform>();
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, copy.transform));
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyObject(child.gameObject, copy.transform, map, pairs);
            }
            foreach (KeyValuePair<Component, Component> pair in pairs.Where(p => p.Value.gameObject == copy && !(p.Value is Transform)))
            {
                Player.ComponentAdded(pair.Value);
            }
        }

        private static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (IsSerialized(f) || (IsStubType(t) && !f.IsStatic && !f.IsLiteral))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void CopyFields(object source, object copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(source.GetType()))
            {
                // The copy's parent was set while the tree was copied (none for its root).
                if (f.IsInitOnly || (f.DeclaringType == typeof(Transform) && f.Name == "_parent"))
                {
                    continue;
                }
                f.SetValue(copy, MapValue(f.GetValue(source), map));
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string)
            {
                return value;
            }
            Type vt = value.GetType();
            if (vt.IsValueType && !vt.IsPrimitive && !vt.IsEnum && !IsStubType(vt) && vt.IsDefined(typeof(SerializableAttribute), false))
            {
                // A serializable struct of the game's (a list entry, say) may hold references into the tree.
                object copy = Activator.CreateInstance(vt);
                foreach (FieldInfo f in SerializedFields(vt))
                {
                    f.SetValue(copy, MapValue(f.GetValue(value), map));
                }
                return copy;
            }
            if (vt.IsValueType)
            {
                return value;
            }
            var o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            // Unity's Instantiate copies a UnityEvent's persistent listeners and points their
            // targets at the copies, but here the copy gets a new, empty event of the same type,
            // so the original's listeners are not carried over.
            if (value is UnityEventBase)
            {
                return Activator.CreateInstance(value.GetType());
            }
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(MapValue(item, map));
                }
                return list;
            }
            if (IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t);
                foreach (FieldInfo f in SerializedFields(t))
                {
                    f.SetValue(copy, MapValue(f.GetValue(value), map));
                }
                return copy;
            }
            return value;
        }

        /// <summary>Instantiate of an asset that is not a GameObject (a ScriptableObject, a sprite...).</summary>
        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo f in CopiedFields(original.GetType()).Where(f => !f.IsInitOnly))
            {
                f.SetValue(copy, MapValue(f.GetValue(original), new Dictionary<Object, Object>()));
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
