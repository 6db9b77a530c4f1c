/*
 * Feeds a spotlight mask's settings into shader properties on an Image's material and forwards
 * pointer clicks on it to an event. ExecuteInEditMode lets ApplyOnAwake preview the mask in the
 * editor as well.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class UIImageMaskController : MonoBehaviour, IPointerClickHandler
{
	public Image mask;

	[Space(5)]
	public Texture2D texture;
	public Vector2 position;
	public Vector2 size;

	public Vector2 pivot;
	public Vector2 scale;

	public float opacity;
	public float additive;

	public bool flipXY;

	public bool mirrorX;
	public bool mirrorY;

	[Space(5)]
	public bool ApplyOnAwake;
	
	public event UnityAction OnPointerClickEvent;

	private void Awake()
	{
		// Only when ApplyOnAwake is set do the fields reach the material at startup; otherwise
		// callers must call ApplyParams.
		if (ApplyOnAwake)
			ApplyParams();
	}

	public void ApplyParams()
	{
		mask.material.SetTexture("_MaskTex", texture);
		mask.material.SetFloat("_MaskCenterX", position.x);
		mask.material.SetFloat("_MaskCenterY", position.y);
		mask.material.SetFloat("_MaskSizeX", size.x);
		mask.material.SetFloat("_MaskSizeY", size.y);
		mask.material.SetFloat("_MaskPivotX", pivot.x);
		mask.material.SetFloat("_MaskPivotY", pivot.y);
		// Mirroring negates the scale, for example 1.5 becomes -1.5.
		mask.material.SetFloat("_MaskScaleX", mirrorX ? -scale.x : scale.x);
		mask.material.SetFloat("_MaskScaleY", mirrorY ? -scale.y : scale.y);
		mask.material.SetFloat("_MaskOpacity", opacity);
		mask.material.SetFloat("_MaskAdditive", additive);
		// The shader takes a float, so true is sent as 1 and false as 0.
		mask.material.SetFloat("_FlipXY", flipXY ? 1 : 0);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// With no subscribers the click is ignored.
		if (OnPointerClickEvent != null)
			OnPointerClickEvent();
	}
}
