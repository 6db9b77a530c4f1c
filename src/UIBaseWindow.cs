/*
 * Base of every window. A window is an object under the UI root that UIMainController finds by
 * its name (nameId). CreateWindow runs once, before the window is first used; OpenWindow shows the
 * object and puts the window on top of UIMainController's open windows, CloseWindow takes it off
 * and hides the object, after the window animation (if one is set) has played. The back key goes
 * to the top open window's TryCloseWindowByEscapeButton unless that window prevents it.
 */
using UnityEngine;

public class UIBaseWindow : MonoBehaviour
{
    [SerializeField]
    private string _nameId;

    /// <summary>Optional show and hide animation of the whole window.</summary>
    protected UIElementBaseAnimation windowAnimation;

    private bool _created;
    private bool _isOpen;
    private bool _preventEscape;

    /// <summary>The registry name: the serialized name, or the object's name when none is set.</summary>
    public string nameId
    {
        get { return string.IsNullOrEmpty(_nameId) ? gameObject.name : _nameId; }
        set { _nameId = value; }
    }

    /// <summary>Where child popups added with AddChildPopup are placed.</summary>
    public Transform ContainerForPopups
    {
        get { return transform; }
    }

    public bool IsEscapePrevented
    {
        get { return _preventEscape; }
    }

    /// <summary>Called by UIMainController when it registers the window (the open state is the object's).</summary>
    public void Register()
    {
        _isOpen = gameObject.activeSelf;
    }

    /// <summary>Runs CreateWindow the first time only.</summary>
    public void EnsureCreated()
    {
        if (_created)
        {
            return;
        }
        _created = true;
        CreateWindow();
    }

    protected virtual void CreateWindow()
    {
    }

    public virtual void OpenWindow()
    {
        EnsureCreated();
        _isOpen = true;
        gameObject.SetActive(true);
        if (UIMainController.HasInstance)
        {
            UIMainController.Instance.OnWindowOpened(this);
        }
        if (windowAnimation != null)
        {
            windowAnimation.ShowElement();
        }
    }

    public virtual void CloseWindow()
    {
        if (!_isOpen && !gameObject.activeSelf)
        {
            return;
        }
        _isOpen = false;
        if (UIMainController.HasInstance)
        {
            UIMainController.Instance.OnWindowClosed(this);
        }
        if (windowAnimation != null && windowAnimation.gameObject.activeInHierarchy && UIMainController.HasInstance)
        {
            windowAnimation.HideElement();
            UIMainController.Instance.DeactivateAfterAnimation(this, windowAnimation);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>Hides the object once a close animation has ended, unless the window opened again.</summary>
    public void FinishClosing()
    {
        if (!_isOpen)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>The back key: closes the window; windows override it.</summary>
    public virtual void TryCloseWindowByEscapeButton()
    {
        CloseWindow();
    }

    /// <summary>Interface events sent to the open windows (UIMainController.NotifyActiveWindows).</summary>
    public virtual void ReceiveUIEvents(UIEventsArgs args)
    {
    }

    public void PreventWindowEscape(bool prevent)
    {
        _preventEscape = prevent;
    }

    public bool IsWindowOpen()
    {
        return _isOpen;
    }

    /// <summary>Open, or still playing its close animation.</summary>
    public bool IsWindowVisible()
    {
        return this != null && gameObject.activeInHierarchy;
    }

    public bool IsWindowCompletelyOpen()
    {
        return _isOpen && gameObject.activeInHierarchy && (windowAnimation == null || !windowAnimation.IsAnimationPlaying());
    }

    public bool IsWindowCompletelyClosed()
    {
        return !_isOpen && !gameObject.activeSelf;
    }

    /// <summary>Closes this window (unless it is the one named) and opens the named one.</summary>
    protected void SwitchWindow(string windowName)
    {
        UIBaseWindow target = UIMainController.Instance.GetWindow(windowName);
        if (target != this)
        {
            CloseWindow();
        }
        if (target != null)
        {
            target.OpenWindow();
        }
    }

    /// <summary>Puts a copy of a window prefab under this window and registers it, closed.</summary>
    public UIBaseWindow AddChildPopup(UIBaseWindow prefab)
    {
        UIBaseWindow popup = Instantiate(prefab, ContainerForPopups, false);
        popup.name = prefab.nameId;
        popup.nameId = prefab.nameId;
        popup.gameObject.SetActive(false);
        UIMainController.Instance.RegisterWindow(popup);
        return popup;
    }
}
