/*
 * Implements an inert placeholder chip that cannot be swapped, destroyed, matched, moved by
 * gravity or replaced, and stays in the field's item cache while it exists.
 */
using UnityEngine;

namespace Match3Engine
{
  public class Empty : ChipBehaviour
  {
    private Chip chip;

    void Awake()
    {
      chip = GetComponent<Chip>();
      chip.chipType = "Empty";
      chip.lockSwap = true;
      chip.lockDestroy = true;
      chip.lockMatch = true;
      chip.lockGravity = true;
      chip.lockReplace = true;
      FieldAssistant.main.CacheItem(this);
    }

    void OnDestroy()
    {
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override Chip GetChip()
    {
      return chip;
    }
  }
}
