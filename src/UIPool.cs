/*
 * A pool of interface elements copied from a template. The constructor makes preloadCount
 * inactive copies in the pool container; Get hands out a free copy (or a new one) under the root,
 * active; DestroyAll destroys every copy handed out, so none keeps the listeners it was given.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPool<T> where T : Component
{
    private readonly T _template;
    private readonly Transform _root;
    private readonly Transform _container;
    private readonly List<T> _free = new List<T>();
    private readonly List<T> _used = new List<T>();

    public UIPool(T template, Transform root, int preloadCount, GameObject poolContainer)
    {
        _template = template;
        _root = root;
        _container = poolContainer != null ? poolContainer.transform : root;
        for (int i = 0; i < preloadCount; i++)
        {
            T element = Object.Instantiate(_template, _container, false);
            element.gameObject.SetActive(false);
            _free.Add(element);
        }
    }

    public T Get()
    {
        T element;
        if (_free.Count > 0)
        {
            element = _free[_free.Count - 1];
            _free.RemoveAt(_free.Count - 1);
            element.transform.SetParent(_root, false);
        }
        else
        {
            element = Object.Instantiate(_template, _root, false);
        }
        element.gameObject.SetActive(true);
        _used.Add(element);
        return element;
    }

    public void DestroyAll()
    {
        foreach (T element in _used)
        {
            if (element != null)
            {
                Object.Destroy(element.gameObject);
            }
        }
        _used.Clear();
    }
}
