/*
 * Runs a two-part tutorial on level 101. First it locks the chips at the step's listed slots,
 * shows a hint popup and waits for a swap or five seconds. Then, using a second step asset, it
 * waits until the board holds a stone at level 1, freezes input, and highlights that stone's slot
 * with mask, popup and arrow until a tap or five seconds. Finally it restores input and hands over
 * to the level 161 tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Match3Engine
{
    public class Level101FUEController : FUEController
    {
        public override void StartTutor()
        {
            // The base call comes first so that a key it schedules is seen by the check below.
            base.StartTutor();
            if (MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_level101"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            // Hints stay off for the whole routine and are turned back on only at the end.
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level101");

            // lockReplace is set before the field is shown and cleared after the first swap wait,
            // with a null check because chips may have been destroyed by then.
            var lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);
            foreach (var c in lockedChips)
                c.lockReplace = true;

            yield return new WaitUntil(() => { return MonoSingleton<FieldCamera>.Instance.IsFieldShown; });

            var centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            var nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            // The scale measured here from the first asset's slot pair is reused later for the
            // mask over the stone's slot.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            var popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return StartCoroutine(WaitUntilSwap(5.0f));

            foreach (var c in lockedChips)
                if (c != null)
                    c.lockReplace = false;

            HidePopup(popup, 0.6f);

            data = LoadFUEStepData("FUE_Level101a");

            // Loops until a level-1 stone exists and the session is both idle per CanIWait and
            // playing. Colliders are on while waiting so play can continue toward such a stone,
            // and off once one is found. If play has stopped, the loop waits for it to resume and
            // starts over, checking for the stone again; once idle, the stone is looked for again,
            // since the cascade that was still running may have broken it.
            Stone damagedStone = null;
            while (true)
            {
                EnableSlotColliders();
                if (!HasDamagedStone(ref damagedStone))
                    yield return new WaitUntil(() => { return HasDamagedStone(ref damagedStone); });
                DisableSlotColliders();
                yield return new WaitUntil(() => { return SessionAssistant.main.CanIWait(); });
                if (!SessionAssistant.main.isPlaying) {
                    yield return new WaitUntil(() => { return SessionAssistant.main.isPlaying; });
                    continue;
                }
                if (!HasDamagedStone(ref damagedStone))
                    continue;
                break;
            }
            // Both are raised here and lowered after the click wait; the increments and decrements
            // must stay paired so the counters return to their earlier values.
            SessionAssistant.main.matching++;
            SessionAssistant.main.animate++;
            HUDController.DisableButtons();
            DisableSlotColliders();

            // Highlights the slot of the stone HasDamagedStone found, not the second asset's
            // centre slot.
            centerSlot = damagedStone.slot;
            centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale * 2.0f, scale, 1.0f);
            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.25f);

            yield return StartCoroutine(WaitUntilClick(mask, 5.0f));

            SessionAssistant.main.matching--;
            SessionAssistant.main.animate--;
            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            // 0.7 s covers the 0.5 s mask fade and the 0.6 s popup close before input comes back.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            // Clears this key so the tutorial does not repeat, schedules level 161's key, and
            // saves right away.
            MonoSingleton<GameController>.Instance.FUE.ClearScheduledFUE("match3_fue_level101");
            MonoSingleton<GameController>.Instance.FUE.ScheduleFUE("match3_fue_level161");
            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.SaveAll(true);
        }

        /// <summary>
        /// Scans the cached Stone items for the first with level 1, stores it in stone and returns
        /// true. With no cache, an empty one or no such stone, it returns false and leaves stone
        /// unchanged.
        /// </summary>
        bool HasDamagedStone(ref Stone stone)
        {
            var stones = FieldAssistant.main.GetCachedItems(typeof(Stone));
            if (stones != null && stones.Count > 0)
            {
                foreach (Stone s in stones)
                    if (s.level == 1)
                    {
                        stone = s;
                        return true;
                    }
            }
            return false;
        }
    }
}
