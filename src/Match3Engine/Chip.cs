/*
 * A piece on the board: its colour or kind id, its kind name (chipType), the power-up it stands
 * for, and the locks that keep it from being matched, swapped, replaced, destroyed or moved by
 * gravity. parentSlot is the slot holder the chip sits in (null while off the board). DestroyChip
 * hands destruction to the piece's behaviour on the same object: its ClearChipFunction, else its
 * DestroyChipFunction coroutine, else the chip simply leaves the board.
 */
using System.Reflection;
using UnityEngine;

namespace Match3Engine
{
    public class Chip : MonoBehaviour
    {
        public enum PowerupType
        {
            None,
            Bomb,
            Rainbow,
            CrossBomb
        }

        /// <summary>Colour id 0-5 for plain chips; other pieces carry their goal id, or -1.</summary>
        public int id = -1;
        public string chipType = "SimpleChip";
        public PowerupType powerup = PowerupType.None;
        public Animation animation;

        public bool lockMatch;
        public bool lockReplace;
        public bool lockSwap;
        public bool lockDestroy;
        public bool lockGravity;
        /// <summary>Broken by a match next to it.</summary>
        public bool friable;
        /// <summary>A bonus piece (not a colour chip).</summary>
        public bool bonus;

        [System.NonSerialized]
        public bool destroing;
        [System.NonSerialized]
        public bool collapseToPowerup;

        public SlotForChip parentSlot { get; set; }

        void Awake()
        {
            if (animation == null)
            {
                animation = GetComponent<Animation>();
            }
            if (animation == null)
            {
                animation = gameObject.AddComponent<Animation>();
            }
        }

        public ChipBehaviour behaviour
        {
            get { return GetComponent<ChipBehaviour>(); }
        }

        /// <summary>A plain colour chip that can take part in a match now.</summary>
        public bool IsMatchable()
        {
            if (lockMatch || destroing || id < 0 || id >= Constants.CHIP_COLORS || parentSlot == null)
            {
                return false;
            }
            ChipBehaviour b = behaviour;
            return b == null || !b.matching;
        }

        /// <summary>Clears the destruction state, as a pooled chip is handed out or given back.</summary>
        public void ResetState()
        {
            destroing = false;
            collapseToPowerup = false;
        }

        /// <summary>Leaves the slot it sits in.</summary>
        public void ParentRemove()
        {
            if (parentSlot != null && parentSlot.chip == this)
            {
                parentSlot.chip = null;
            }
            parentSlot = null;
        }

        /// <summary>Takes the chip off the board at once, without its destruction.</summary>
        public void HideChip()
        {
            destroing = true;
            ParentRemove();
            ChipBehaviour b = behaviour;
            if (b != null)
            {
                b.Despawn();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void DestroyChip()
        {
            if (destroing || lockDestroy)
            {
                return;
            }
            destroing = true;
            ChipBehaviour b = behaviour;
            if (b != null)
            {
                if (HasMethod(b, "ClearChipFunction"))
                {
                    b.SendMessage("ClearChipFunction", null, SendMessageOptions.DontRequireReceiver);
                    return;
                }
                if (HasMethod(b, "DestroyChipFunction"))
                {
                    b.StartCoroutine("DestroyChipFunction");
                    return;
                }
            }
            HideChip();
        }

        private static bool HasMethod(ChipBehaviour b, string name)
        {
            return b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null;
        }
    }
}
