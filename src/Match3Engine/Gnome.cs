/*
 * A gnome (a level treasure) hidden under the jelly of a rectangle of slots, from (startX, startY)
 * to (endX, endY). Once no jelly is left there it is freed: it reports the gnome goal to the level
 * logic and leaves. It stays in the field's item cache until then.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Gnome : MonoBehaviour
    {
        public int startX;
        public int endX;
        public int startY;
        public int endY;

        void Awake()
        {
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.CacheItem(this);
            }
        }

        void OnDestroy()
        {
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.RemoveCachedItem(this);
            }
        }

        public bool IsFree()
        {
            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    Slot s = FieldAssistant.main.GetSlot(x, y);
                    if (s != null && s.GetJelly() != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Frees the gnome if its jelly is gone; true if it was freed.</summary>
        public bool TryFree()
        {
            if (!IsFree())
            {
                return false;
            }
            FieldAssistant.main.RemoveCachedItem(this);
            if (SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData { id = Constants.COLLECT_GNOME_ID, item = transform, bornPos = transform.position });
            }
            Destroy(gameObject);
            return true;
        }
    }
}
