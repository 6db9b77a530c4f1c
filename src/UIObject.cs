/*
 * Base of the interface elements that show one data object: setting Origin stores the object and
 * calls OnOriginSet, where the element fills its texts and images.
 */
using UnityEngine;

public abstract class UIObject<T> : MonoBehaviour
{
    private T _origin;

    public T Origin
    {
        get { return _origin; }
        set
        {
            _origin = value;
            OnOriginSet();
        }
    }

    protected virtual void OnOriginSet()
    {
    }
}
