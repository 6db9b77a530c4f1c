// Stand-in for Unity UI's GraphicRaycaster: finds the graphics under a screen point from the
// rectangles and positions the scripts set (an overlay canvas works in screen pixels).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>Adds each active raycast target under this canvas that holds the point, topmost first.</summary>
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (g.enabled && g.raycastTarget && !RaycastsBlocked(g.transform) && Holds(g.rectTransform, eventData.position))
                {
                    resultAppendList.Add(new RaycastResult());
                }
            }
        }

        private static bool Holds(RectTransform rt, Vector2 screenPoint)
        {
            Vector3 local = rt.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rt.position.z));
            return rt.rect.Contains(new Vector2(local.x, local.y));
        }

        private static bool RaycastsBlocked(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.blocksRaycasts)
                    {
                        return true;
                    }
                    if (g.ignoreParentGroups)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
    }
}
