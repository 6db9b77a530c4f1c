/*
 * Base of the lists that show one element per data object. Init makes the pool of the element
 * template (the template itself stays hidden); Add takes an element from the pool under
 * elementsRoot and sets its Origin; elements are found again by the key GetKey gives an object.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIContainerWithPool<TElement, TOrigin> : MonoBehaviour where TElement : UIObject<TOrigin>
{
    public TElement elementTemplate;
    public Transform elementsRoot;

    private UIPool<TElement> _pool;
    private readonly Dictionary<string, TElement> _elements = new Dictionary<string, TElement>();

    protected abstract string GetKey(TOrigin origin);

    public void Init()
    {
        if (_pool != null)
        {
            return;
        }
        elementTemplate.gameObject.SetActive(false);
        _pool = new UIPool<TElement>(elementTemplate, elementsRoot != null ? elementsRoot : transform, 0, null);
    }

    public bool Contains(TOrigin origin)
    {
        TElement element;
        return _elements.TryGetValue(GetKey(origin), out element) && element != null;
    }

    public TElement Add(TOrigin origin)
    {
        Init();
        TElement element = _pool.Get();
        _elements[GetKey(origin)] = element;
        element.name = GetKey(origin);
        element.Origin = origin;
        return element;
    }

    public TElement GetByOrigin(TOrigin origin)
    {
        TElement element;
        return _elements.TryGetValue(GetKey(origin), out element) ? element : null;
    }
}
