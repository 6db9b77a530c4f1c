/*
 * Runs a one-time tutorial that waits until two unlocked rainbow chips sit side by side. It then
 * dims the board around them, draws swap arrows and a popup, and lets only those two slots take
 * input. TutorRoutine uses the step data's fixed slot pair only to size the mask, then polls
 * Get2Rainbows until a pair exists and the session is idle and playing. After one move it restores
 * input and hints, clears its own schedule entry, schedules the level 31 tutorial if absent, and
 * saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Match3Engine
{
    public class Level29FUEController : FUEController
    {
        private bool inTask;

        /// <summary>
        /// The coroutine starts only while the level 29 entry is still scheduled, so the tutorial
        /// does not run again once its entry is cleared.
        /// </summary>
        public override void StartTutor()
        {
            base.StartTutor();
            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level29"))
            {
                StartCoroutine(TutorRoutine());
            }
        }

        private IEnumerator TutorRoutine()
        {
            // Hints stay off for the whole tutorial and are turned back on only at the end of
            // TutorRoutine.
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level29");

            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // The configured slots are taken as neighbours, so their screen distance is the
            // on-screen size of one slot. This scale is kept for the mask even though the
            // highlighted slots are replaced by the rainbow slots below.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            Rainbow rainbowA = null;
            Rainbow rainbowB = null;
            // Colliders are enabled while searching so the player can keep moving, which may
            // create the rainbow pair; once a pair is found, all input is cut. If the board is not
            // settled or play is paused, the loop waits for play and searches again, since the
            // pair may have changed.
            while (true)
            {
                EnableSlotColliders();
                if (!Get2Rainbows(ref rainbowA, ref rainbowB))
                {
                    yield return new WaitUntil(() => Get2Rainbows(ref rainbowA, ref rainbowB));
                }
                DisableSlotColliders();

                yield return new WaitUntil(() => SessionAssistant.main.CanIWait());
                if (!SessionAssistant.main.isPlaying)
                {
                    yield return new WaitUntil(() => SessionAssistant.main.isPlaying);
                    continue;
                }
                if (!Get2Rainbows(ref rainbowA, ref rainbowB))
                {
                    continue;
                }

                break;
            }

            HUDController.DisableButtons();

            centerSlot = rainbowA.GetChip().parentSlot.slot;
            nearSlot = rainbowB.GetChip().parentSlot.slot;
            // Orders the pair so centerSlot has the lower y. For example, rainbows at (2,5) and
            // (2,4) swap roles, so the mask is centred on (2,4).
            if (centerSlot.y > nearSlot.y)
            {
                var tmp = centerSlot;
                centerSlot = nearSlot;
                nearSlot = tmp;
            }

            centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;

            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 1.0f, 1.0f, scale * 2, scale, 1.0f);
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                // A differing y means a vertical pair, so the arrow art is rotated 90 degrees.
                if (centerSlot.y != nearSlot.y)
                {
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
                }
            }

            UIMatch3FUEWindow popup;
            // The second popup position pair is used when the pair sits in rows below fieldHeight
            // / 2. With fieldHeight 8, rows 0 to 3 take popupShownPos2.
            if (centerSlot.y < (FieldAssistant.fieldHeight / 2))
            {
                popup = ShowPopup(data.popupPrefab, data.popupShownPos2, data.popupHidePos2);
            }
            else
            {
                popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            }
            popup.ShowTextBox(data.popupText);

            // Only the two rainbow slots get colliders back, so only they can be touched.
            centerSlot.GetComponent<Collider2D>().enabled = true;
            nearSlot.GetComponent<Collider2D>().enabled = true;

            // Any change to the move counter ends the wait, so the tutorial ends on the first
            // completed move.
            int prevMovesCount = SessionAssistant.MovesCount;
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

            HidePopup(popup, 0.1f);
            HideMask(mask, 0.1f);
            if (swapImage)
            {
                GameObject.Destroy(swapImage);
            }
            // The 1.5 s pause lets the move and the 0.1 s hides finish before colliders and
            // buttons come back.
            yield return new WaitForSeconds(1.5f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level29");
            // The level 31 entry is added only if absent, so it is never scheduled twice from
            // here.
            if (!GameController.Instance.FUE.IsFUEScheduled("match3_fue_level31"))
            {
                GameController.Instance.FUE.ScheduleFUE("match3_fue_level31");
            }
            Assets.Scripts.Core.StorageController.Instance.SaveAll();
        }

        /// <summary>
        /// Scans every pair of rainbows for two whose chips are on the board, are not being
        /// destroyed, are orthogonally adjacent and sit in unlocked slots, and returns the first
        /// such pair through the ref arguments. Chips at (3,4) and (4,4) qualify; (3,4) and (4,5)
        /// are diagonal and do not. On false the ref arguments keep their previous values, and
        /// fewer than two rainbows returns false at once.
        /// </summary>
        bool Get2Rainbows(ref Rainbow rainbowA, ref Rainbow rainbowB)
        {
            var allRainbows = FieldAssistant.main.allRainbows;
            if (allRainbows.Count < 2) return false;

            // The scan works on a copy of the list, not on the field's own list.
            List<Rainbow> availRainbows = allRainbows.ConvertAll<Rainbow>(x => x);

            for (int i = 0; i < availRainbows.Count - 1; i++)
            {
                for (int j = (i + 1); j < availRainbows.Count; j++)
                {
                    // Skips a rainbow listed twice, which would otherwise pair with itself.
                    if (availRainbows[i] == availRainbows[j]) continue;

                    Chip a = availRainbows[i].GetChip();
                    Chip b = availRainbows[j].GetChip();
                    if (a.parentSlot && b.parentSlot && !a.destroing && !b.destroing)
                    {
                        if ((Mathf.Abs(a.parentSlot.slot.x - b.parentSlot.slot.x) == 1 && a.parentSlot.slot.y == b.parentSlot.slot.y) ||
                            (Mathf.Abs(a.parentSlot.slot.y - b.parentSlot.slot.y) == 1 && a.parentSlot.slot.x == b.parentSlot.slot.x))
                        {
                            if (FieldAssistant.main.IsSlotLocked(a.parentSlot.slot, false) ||
                                FieldAssistant.main.IsSlotLocked(b.parentSlot.slot, false))
                            {
                                continue;
                            }

                            rainbowA = availRainbows[i];
                            rainbowB = availRainbows[j];
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
