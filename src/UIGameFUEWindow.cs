/*
 * The "GameFUE" window that holds the garden tutorial overlays. LoadFUE puts a copy of the
 * overlay prefab named like the tutorial (Resources "UI/FUE/<name>") into the window and opens
 * it; UnloadFUE removes that overlay (an empty name removes none) and closes the window when no
 * overlay is left. Closing the window removes every overlay. The back key does not close it, so a
 * tutorial is not left half done.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGameFUEWindow : UIBaseWindow
{
    public const string PREFABS_PATH = "UI/FUE";

    private readonly Dictionary<string, GameObject> _overlays = new Dictionary<string, GameObject>();

    protected override void CreateWindow()
    {
        base.CreateWindow();
        PreventWindowEscape(true);
    }

    public void LoadFUE(string fueName)
    {
        if (string.IsNullOrEmpty(fueName))
        {
            return;
        }
        RemoveOverlay(fueName);

        GameObject prefab = ResourceManager.GetResource<GameObject>(PREFABS_PATH, fueName);
        if (prefab == null)
        {
            Debug.LogErrorFormat("No tutorial overlay {0}", fueName);
            return;
        }
        if (!IsWindowOpen())
        {
            OpenWindow();
        }
        GameObject overlay = Instantiate(prefab, transform, false);
        overlay.name = fueName;
        _overlays[fueName] = overlay;

        UIFUEObject fueObject = overlay.GetComponent<UIFUEObject>();
        if (fueObject != null)
        {
            fueObject.OnOpen(this);
        }
    }

    public void UnloadFUE(string fueName)
    {
        if (string.IsNullOrEmpty(fueName))
        {
            return;
        }
        RemoveOverlay(fueName);
        if (_overlays.Count == 0 && IsWindowOpen())
        {
            CloseWindow();
        }
    }

    public override void CloseWindow()
    {
        foreach (string fueName in _overlays.Keys.ToList())
        {
            RemoveOverlay(fueName);
        }
        base.CloseWindow();
    }

    private void RemoveOverlay(string fueName)
    {
        GameObject overlay;
        if (_overlays.TryGetValue(fueName, out overlay))
        {
            _overlays.Remove(fueName);
            if (overlay != null)
            {
                Destroy(overlay);
            }
        }
    }
}
