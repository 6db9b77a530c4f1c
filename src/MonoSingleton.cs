/*
 * Base of the scene singletons. Instance is null while none exists. CreateInstance returns the
 * existing instance or makes one on a new object, the flag keeping that object across scenes.
 * Init runs once when the instance wakes; a second copy (a scene loaded again) destroys itself.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get { return _instance; }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }
    }

    public static T CreateInstance(bool dontDestroyOnLoad)
    {
        if (_instance == null)
        {
            GameObject go = new GameObject(typeof(T).Name);
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(go);
            }
            go.AddComponent<T>();
        }
        return _instance;
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = (T)this;
        Init();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
