/*
 * The player's taps on the board. With the hammer selected a tap hits that slot; otherwise a tap
 * selects a slot, a tap on a neighbour swaps the two chips, and a second tap on the same slot sets
 * off the power-up in it. A selected bomb lights up the slots its blast will reach
 * (BoostManager.GetExplosionMapForBomb). LockSwap stops swaps (the hammer button does while it is
 * selected).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class ControlAssistant : MonoBehaviour
    {
        public static ControlAssistant main;

        private static bool _swapLocked;
        private Slot _selected;
        private readonly List<Slot> _lit = new List<Slot>();

        void Awake()
        {
            main = this;
            _swapLocked = false;
        }

        void OnDestroy()
        {
            if (main == this)
            {
                main = null;
            }
        }

        public static void LockSwap()
        {
            _swapLocked = true;
            if (main != null)
            {
                main._selected = null;
            }
        }

        public static void UnlockSwap()
        {
            _swapLocked = false;
        }

        public void OnSlotTap(Slot slot)
        {
            Tap(slot);
            ShowBlastPreview();
        }

        /// <summary>Lights up the slots the selected bomb's blast will reach, and only those.</summary>
        private void ShowBlastPreview()
        {
            foreach (Slot s in _lit)
            {
                if (s != null)
                {
                    s.SetHighlight(false);
                }
            }
            _lit.Clear();
            Bomb bomb = _selected != null && _selected.GetChip() != null ? _selected.GetChip().GetComponent<Bomb>() : null;
            if (bomb == null)
            {
                return;
            }
            int[,] map = BoostManager.GetExplosionMapForBomb(bomb);
            for (int i = 0; i < map.GetLength(0); i++)
            {
                Slot s = FieldAssistant.main.GetSlot(_selected.x + map[i, 0], _selected.y + map[i, 1]);
                if (s != null)
                {
                    s.SetHighlight(true);
                    _lit.Add(s);
                }
            }
        }

        private void Tap(Slot slot)
        {
            SessionAssistant session = SessionAssistant.main;
            if (session == null || !session.isPlaying)
            {
                return;
            }
            GameController game = MonoSingleton<GameController>.Instance;
            if (game != null && game.IsBoosterSelected(BoosterType.Hammer))
            {
                _selected = null;
                BoostManager.ApplyHammerBoost(slot, null);
                return;
            }
            if (_swapLocked)
            {
                return;
            }
            if (_selected == null)
            {
                _selected = slot;
                return;
            }
            Slot first = _selected;
            _selected = null;
            if (first == slot)
            {
                session.ActivatePowerup(slot);
                return;
            }
            if (Mathf.Abs(first.x - slot.x) + Mathf.Abs(first.y - slot.y) == 1)
            {
                session.SwapByPlayer(first, slot);
                return;
            }
            _selected = slot;
        }
    }
}
