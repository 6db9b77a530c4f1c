/*
 * A pool of reusable scene objects of one kind. The factory makes a new object when the pool is
 * empty; Cache makes some ahead of play. A free object waits under the pool's parent (inactive,
 * unless the pool keeps its objects active); GetObject activates it and calls OnPoolExit, and
 * giving it back (UnityPool.Release, as ChipBehaviour.Despawn and EffectBase.Despawn do) calls
 * OnPoolEnter and puts it under the parent again. The factory may take no argument, or the pool's
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UnityPool<T> where T : Object, IUnityPoolable
{
    private readonly Func<T> _factory;
    private readonly Transform _parent;
    private readonly string _name;
    private readonly bool _activePool;
    private readonly Stack<T> _free = new Stack<T>();
    private int _created;

    public UnityPool(Func<T> factory, Transform parent, string name = null)
    {
        _factory = factory;
        _parent = parent;
        _name = name;
    }

    /// <summary>The factory is given the pool's name, which is the parent's name.</summary>
    public UnityPool(Func<string, T> factory, Transform parent, bool activePool)
    {
        _name = parent != null ? parent.name : typeof(T).Name;
        _factory = () => factory(_name);
        _parent = parent;
        _activePool = activePool;
    }

    public T GetObject()
    {
        T obj = null;
        while (_free.Count > 0 && obj == null)
        {
            obj = _free.Pop();
        }
        if (obj == null)
        {
            obj = Create();
            if (obj == null)
            {
                return null;
            }
        }
        GameObject go = GameObjectOf(obj);
        if (go != null)
        {
            go.SetActive(true);
        }
        obj.OnPoolExit();
        return obj;
    }

    /// <summary>Makes objects ahead of play until the pool holds count free ones.</summary>
    public void Cache(int count)
    {
        while (_free.Count < count)
        {
            T obj = Create();
            if (obj == null)
            {
                return;
            }
            Store(obj);
        }
    }

    private T Create()
    {
        T obj = _factory();
        if (obj == null)
        {
            Debug.LogError("[UnityPool] the factory of pool " + (_name ?? typeof(T).Name) + " made no " + typeof(T).Name);
            return null;
        }
        _created++;
        GameObject go = GameObjectOf(obj);
        if (go != null && !string.IsNullOrEmpty(_name))
        {
            go.name = _name + "_" + _created;
        }
        UnityPool.Register(obj, o => Return((T)o));
        return obj;
    }

    private void Return(T obj)
    {
        obj.OnPoolEnter();
        Store(obj);
    }

    private void Store(T obj)
    {
        GameObject go = GameObjectOf(obj);
        if (go != null)
        {
            go.transform.SetParent(_parent, false);
            if (!_activePool)
            {
                go.SetActive(false);
            }
        }
        if (!_free.Contains(obj))
        {
            _free.Push(obj);
        }
    }

    private static GameObject GameObjectOf(T obj)
    {
        var component = obj as Component;
        return component != null ? component.gameObject : obj as GameObject;
    }
}

/// <summary>Finds the pool an object came from, so the object can give itself back.</summary>
public static class UnityPool
{
    private static readonly Dictionary<object, Action<object>> owners = new Dictionary<object, Action<object>>();

    /// <summary>Records the pool of a new object; objects destroyed since (with their scene) are forgotten.</summary>
    internal static void Register(Object obj, Action<object> back)
    {
        if (owners.Count > 0 && owners.Count % 256 == 0)
        {
            var dead = new List<object>();
            foreach (object key in owners.Keys)
            {
                if (!(Object)key)
                {
                    dead.Add(key);
                }
            }
            foreach (object key in dead)
            {
                owners.Remove(key);
            }
        }
        owners[obj] = back;
    }

    /// <summary>Gives a pooled object back to its pool; false if no pool made it.</summary>
    public static bool Release(IUnityPoolable obj)
    {
        Action<object> back;
        var unityObject = obj as Object;
        if (obj == null || unityObject == null || !owners.TryGetValue(obj, out back))
        {
            return false;
        }
        back(obj);
        return true;
    }
}
