/*
 * One cell of the board, at (x, y) with y growing upwards. It holds a chip through its SlotForChip,
 * may carry a block on top (box, lock, stone...) and a jelly under the chip, knows its straight
 * neighbours, and makes new chips when it is a generator. It reacts to explosions, matches and
 * boosters, passing the hit to its block, chip and jelly. A tap on the slot (OnMouseDown, as Unity
 * sends it to an object with an enabled collider) goes to ControlAssistant.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Slot : MonoBehaviour
    {
        public int x;
        public int y;
        /// <summary>New chips appear here when it is empty.</summary>
        public bool generator;
        /// <summary>Carried pieces (jam) leave the board here.</summary>
        public bool exit;

        [System.NonSerialized]
        public bool waitChip;

        private readonly Dictionary<Side, Slot> _nearSlot = new Dictionary<Side, Slot>();

        public Block block { get; set; }
        public Jelly jelly { get; set; }

        public SlotForChip slotForChip
        {
            get { return GetComponent<SlotForChip>(); }
        }

        /// <summary>The neighbour on that side, or null.</summary>
        public Slot this[Side side]
        {
            get
            {
                Slot s;
                return _nearSlot.TryGetValue(side, out s) ? s : null;
            }
            set { _nearSlot[side] = value; }
        }

        public Chip GetChip()
        {
            SlotForChip holder = slotForChip;
            return holder != null ? holder.chip : null;
        }

        public Block GetBlock()
        {
            return block;
        }

        public Jelly GetJelly()
        {
            return jelly;
        }

        /// <summary>A block that nothing can break.</summary>
        public Block GetObstacle()
        {
            return block != null && block.persistant ? block : null;
        }

        /// <summary>Conveyers are not built on this board, so a slot never has one.</summary>
        public Component GetTransporter()
        {
            return null;
        }

        /// <summary>A chip here can neither move nor be swapped (a lock or a box holds the slot).</summary>
        public bool IsLocked()
        {
            return block != null;
        }

        /// <summary>A chip may come to rest here.</summary>
        public bool CanHoldChip()
        {
            return block == null || block.HoldsChip;
        }

        /// <summary>An explosion reaches this slot: the block takes it, else the chip is destroyed; the jelly is hit too.</summary>
        public void ProcessExplode()
        {
            if (block != null)
            {
                block.Hit(-1);
            }
            else
            {
                Chip chip = GetChip();
                if (chip != null)
                {
                    chip.DestroyChip();
                }
            }
            if (jelly != null)
            {
                jelly.Hit();
            }
        }

        /// <summary>
        /// The slot takes part in a match: destroyChip destroys its chip (a lock on it takes the hit
        /// instead), hitUnderlay hits its jelly, hitNear hits the blocks and breakable chips around it.
        /// </summary>
        public void ProcessMatch(bool destroyChip, bool hitUnderlay, bool hitNear)
        {
            Chip chip = GetChip();
            int color = chip != null ? chip.id : -1;
            if (destroyChip)
            {
                if (block != null)
                {
                    block.Hit(color);
                }
                else if (chip != null)
                {
                    chip.DestroyChip();
                }
            }
            if (hitUnderlay && jelly != null)
            {
                jelly.Hit();
            }
            if (hitNear)
            {
                foreach (Side side in Utils.straightSides)
                {
                    Slot near = this[side];
                    if (near != null)
                    {
                        near.ProcessNearMatch(color);
                    }
                }
            }
        }

        /// <summary>A match of that colour happened next to this slot.</summary>
        public void ProcessNearMatch(int color)
        {
            if (block != null)
            {
                if (!block.HoldsChip)
                {
                    block.Hit(color);
                }
                return;
            }
            Chip chip = GetChip();
            if (chip != null && chip.friable && !chip.destroing)
            {
                chip.DestroyChip();
            }
        }

        /// <summary>A booster hits this slot; true if it broke or destroyed something.</summary>
        public bool ProcessBooster(BoosterType type)
        {
            bool hit = false;
            if (block != null)
            {
                block.Hit(-1);
                hit = true;
            }
            else
            {
                Chip chip = GetChip();
                if (chip != null && !chip.lockDestroy && !chip.destroing)
                {
                    chip.DestroyChip();
                    hit = true;
                }
            }
            if (jelly != null)
            {
                jelly.Hit();
                hit = true;
            }
            return hit;
        }

        /// <summary>Lights the slot up (a blast preview) or back to normal.</summary>
        public void SetHighlight(bool on)
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.color = on ? new Color(1f, 0.85f, 0.5f, 1f) : Color.white;
            }
        }

        /// <summary>A tap on the slot; a disabled collider takes no taps, as in Unity.</summary>
        public void OnMouseDown()
        {
            Collider2D c = GetComponent<Collider2D>();
            if (c != null && !c.enabled)
            {
                return;
            }
            if (ControlAssistant.main != null)
            {
                ControlAssistant.main.OnSlotTap(this);
            }
        }
    }
}
