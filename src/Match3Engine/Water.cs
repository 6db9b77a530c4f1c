/*
 * Water on a slot (cell attribute isWater): scenery over the board that the HUD darkens with the
 * board while the hammer is selected. It stays in the field's item cache while it exists.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Water : MonoBehaviour
    {
        public Slot slot { get; set; }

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
    }
}
