/*
 * One row of the debug panel that shows a tracked value's title and its current text. Start builds
 * the row at runtime: it adds a horizontal layout to this object, then a bold title Text and a
 * value Text as children. Update then refreshes the value every frame from
 * DebugPanel.main.parameters, using this GameObject's name as the key. The row removes itself
 * through DebugPanelViewport when its parameter is gone, is hidden by the default-log filter, or
 * belongs to a disabled category.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Debug panel field -- an entry visible in the panel.
/// </summary>

public class DebugPanelField : MonoBehaviour
{
	Text valueT;
	Text titleT;
	/// <summary>
	/// Holds the colour even before Start creates the Text children, so a colour set early is
	/// applied when they are built.
	/// </summary>
	Color mColor = Color.white;

    public  Color                   color
    {
        get
        {
            return
                mColor;
        }
        // Stores the colour and pushes it to whichever Text objects exist. Before Start, both are
        // null and only mColor changes.
        set
        {
            this.mColor =
                value;

            if (this.valueT != null)
            {
                this.valueT.color   =
                    this.mColor;
            }

            if (this.titleT != null)
            {
                this.titleT.color   =
                    this.mColor;
            }
        }
    }


    void    Start()
	{
        // Padding of 5 on the left and right only. Children keep their own size instead of being
        // stretched to fill the row.
        HorizontalLayoutGroup   _group  = gameObject.AddComponent< HorizontalLayoutGroup >();
        _group.padding                  = new RectOffset ( 5, 5, 0, 0 );
        _group.childForceExpandHeight   = false;
        _group.childForceExpandWidth    = false;
        _group.transform.localScale     = new Vector3 ( 1, 1, 1 );

        titleT					                =
            new UnityEngine.GameObject().AddComponent< UnityEngine.UI.Text>();
        titleT.transform.SetParent (gameObject.transform);

        this.titleT.name			            = "Title";
        this.titleT.color			            = this.color;
        this.titleT.font			            = DebugPanelViewport.arial;
        // The title shows the GameObject's name, which is also the key used to look up the
        // parameter in Update.
        this.titleT.text			            = this.name;
        this.titleT.fontStyle                   = FontStyle.Bold;
        this.titleT.fontSize		            = 14;
        this.titleT.transform.localScale        = new Vector3 ( 1, 1, 1 );

        LayoutElement _titleLE                  = this.titleT.gameObject.AddComponent< LayoutElement >();
        // A minimum width of 100 lines up values across rows when titles are short.
        _titleLE.minWidth                       = 100f;

        valueT					                =
            new UnityEngine.GameObject().AddComponent< UnityEngine.UI.Text>();
        valueT.transform.SetParent (gameObject.transform);

        this.valueT.name			            = "Value";
        this.valueT.color			            = this.color;
        this.valueT.fontSize		            = 14;
        this.valueT.font			            = DebugPanelViewport.arial;
        this.valueT.transform.localScale        = new Vector3 ( 1, 1, 1 );
	}

    /// <summary>
    /// 毎フレーム実行
    /// </summary>
	void Update()
	{
		// Unity's null check. It skips frames before Start has created the value Text, or after
		// that Text has been destroyed.
		if (!valueT)
		{
            return;
        }

		// Shown only when the parameter exists, it passes the default-log filter, and its category
		// is switched on. Every other path reaches the removal below.
		if (DebugPanel.main.parameters.ContainsKey(name))
        {
            //ログ切り替えが有効&&dlogなら非表示、無効もしくはdlog以外は表示
            if ( !DebugPanel.main.ignoreDefLog
                || !DebugPanel.IsDeflog ( DebugPanel.main.parameters[name].category ) )
            {
                if ( DebugPanel.main.categories[DebugPanel.main.parameters[name].category] )
                {
                    valueT.text = DebugPanel.main.parameters[name].value;
                    return;
                }
            }
        }

        // Removal is keyed by the same name. Once that happens, this row stops updating the panel.
        DebugPanelViewport.RemoveField(name);
	}
}
