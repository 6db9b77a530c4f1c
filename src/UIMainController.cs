/*
 * The window registry of a UI root. It finds every window (UIBaseWindow) placed under the root or
 * under windowsRoot, active or not, and keys it by its name; GetWindow and HasWindow look windows
 * up by that name. It keeps the open windows in the order they opened: the back key (Escape) goes
 * to the top one, NotifyActiveWindows sends an interface event to each open one, and
 * ShowQuitGameWindow opens the quit popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMainController : MonoSingleton<UIMainController>
{
    /// <summary>The screen-space root that windows and free-floating popups live under.</summary>
    public Transform windowsRoot;

    private readonly Dictionary<string, UIBaseWindow> _windows = new Dictionary<string, UIBaseWindow>();
    private readonly List<UIBaseWindow> _openWindows = new List<UIBaseWindow>();

    protected override void Init()
    {
        base.Init();
        FindWindows();
    }

    private void Start()
    {
        foreach (UIBaseWindow window in new List<UIBaseWindow>(_windows.Values))
        {
            if (window != null)
            {
                window.EnsureCreated();
            }
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIBaseWindow top = GetTopWindow();
            if (top != null && !top.IsEscapePrevented)
            {
                top.TryCloseWindowByEscapeButton();
            }
        }
    }

    /// <summary>Registers every window under the root and under windowsRoot that is not known yet.</summary>
    private void FindWindows()
    {
        foreach (UIBaseWindow window in GetComponentsInChildren<UIBaseWindow>(true))
        {
            RegisterWindow(window);
        }
        if (windowsRoot != null && !windowsRoot.IsChildOf(transform))
        {
            foreach (UIBaseWindow window in windowsRoot.GetComponentsInChildren<UIBaseWindow>(true))
            {
                RegisterWindow(window);
            }
        }
    }

    public void RegisterWindow(UIBaseWindow window)
    {
        UIBaseWindow known;
        if (_windows.TryGetValue(window.nameId, out known) && known == window)
        {
            return;
        }
        _windows[window.nameId] = window;
        window.Register();
        if (window.IsWindowOpen() && window.gameObject.activeInHierarchy && !_openWindows.Contains(window))
        {
            // Windows shown with the scene lie under those opened since, the first found on top,
            // so the scene's main window (GameUI, Match3UI) gets the back key, not a popup layer.
            _openWindows.Insert(0, window);
        }
    }

    public UIBaseWindow GetWindow(string name)
    {
        UIBaseWindow window;
        if (!_windows.TryGetValue(name, out window) || window == null)
        {
            // Windows placed under the root after it woke are found on the first look-up.
            FindWindows();
            if (!_windows.TryGetValue(name, out window) || window == null)
            {
                return null;
            }
        }
        window.EnsureCreated();
        return window;
    }

    public T GetWindow<T>(string name) where T : UIBaseWindow
    {
        return GetWindow(name) as T;
    }

    public bool HasWindow(string name)
    {
        return GetWindow(name) != null;
    }

    public void ShowQuitGameWindow()
    {
        UIQuitGamePopup popup = null;
        foreach (UIBaseWindow window in _windows.Values)
        {
            if (window is UIQuitGamePopup && window != null)
            {
                popup = (UIQuitGamePopup)window;
                break;
            }
        }
        if (popup == null)
        {
            Debug.LogWarning("UIMainController: no quit popup under the UI root");
            return;
        }
        popup.OpenPopup(null);
    }

    /// <summary>Sends the event to every open window, the oldest first.</summary>
    public void NotifyActiveWindows(UIEventsArgs args)
    {
        foreach (UIBaseWindow window in _openWindows.ToArray())
        {
            if (window != null && window.IsWindowOpen())
            {
                window.ReceiveUIEvents(args);
            }
        }
    }

    /// <summary>The most recently opened window that is still open.</summary>
    public UIBaseWindow GetTopWindow()
    {
        for (int i = _openWindows.Count - 1; i >= 0; i--)
        {
            UIBaseWindow window = _openWindows[i];
            if (window == null || !window.IsWindowOpen())
            {
                _openWindows.RemoveAt(i);
                continue;
            }
            if (window.gameObject.activeInHierarchy)
            {
                return window;
            }
        }
        return null;
    }

    public void OnWindowOpened(UIBaseWindow window)
    {
        _openWindows.Remove(window);
        _openWindows.Add(window);
    }

    public void OnWindowClosed(UIBaseWindow window)
    {
        _openWindows.Remove(window);
    }

    public void DeactivateAfterAnimation(UIBaseWindow window, UIElementBaseAnimation animation)
    {
        StartCoroutine(WaitForCloseAnimation(window, animation));
    }

    private IEnumerator WaitForCloseAnimation(UIBaseWindow window, UIElementBaseAnimation animation)
    {
        yield return null;
        while (animation != null && animation.IsAnimationPlaying())
        {
            yield return null;
        }
        if (window != null)
        {
            window.FinishClosing();
        }
    }
}
