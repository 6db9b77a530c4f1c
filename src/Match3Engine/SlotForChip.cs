/*
 * The chip holder of a slot, on the slot's own object: it keeps the chip that sits in the slot.
 * SetChip moves a chip in: the chip leaves its old holder, a chip already here is pushed off the
 * board holder (it keeps existing), and the chip is placed under the slot.
 */
using UnityEngine;

namespace Match3Engine
{
    public class SlotForChip : MonoBehaviour
    {
        [System.NonSerialized]
        public Chip chip;

        public Slot slot
        {
            get { return GetComponent<Slot>(); }
        }

        public Chip GetChip()
        {
            return chip;
        }

        public void SetChip(Chip c)
        {
            if (chip != null && chip != c && chip.parentSlot == this)
            {
                chip.parentSlot = null;
            }
            if (c != null)
            {
                if (c.parentSlot != null && c.parentSlot != this)
                {
                    c.ParentRemove();
                }
                c.parentSlot = this;
                c.transform.SetParent(transform, false);
                c.transform.localPosition = Vector3.zero;
            }
            chip = c;
        }
    }
}
