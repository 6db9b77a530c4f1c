/*
 * A window with child windows: the windows placed under it. SwitchChildWindow opens the named
 * child and closes the others; an empty name closes them all. Closing the window closes its
 * children too.
 */
using System.Collections.Generic;

public class UISimpleWindow : UIBaseWindow
{
    private readonly List<UIBaseWindow> _childWindows = new List<UIBaseWindow>();

    protected override void CreateWindow()
    {
        base.CreateWindow();
        foreach (UIBaseWindow child in GetComponentsInChildren<UIBaseWindow>(true))
        {
            if (child != this && !_childWindows.Contains(child))
            {
                _childWindows.Add(child);
            }
        }
    }

    public override void CloseWindow()
    {
        SwitchChildWindow(string.Empty);
        base.CloseWindow();
    }

    protected void SwitchChildWindow(string windowName)
    {
        EnsureCreated();
        UIBaseWindow target = null;
        foreach (UIBaseWindow child in _childWindows)
        {
            if (child == null)
            {
                continue;
            }
            if (child.nameId == windowName)
            {
                target = child;
            }
            else if (child.IsWindowOpen())
            {
                child.CloseWindow();
            }
        }
        if (target != null)
        {
            target.OpenWindow();
        }
    }
}
