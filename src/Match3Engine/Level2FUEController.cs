/*
 * Runs the level 2 tutorial as five steps in a fixed order, each loaded from its own step data:
 * three guided swaps, a tap on a highlighted slot, and a final message dismissed by a click on the
 * mask. For each of the first four steps, TutorRoutine enables colliders only on that step's
 * listed slots. It sets SwapChecker so it returns true only for chips in those slots, then waits
 * for the move counter to change before hiding the mask, popup and hint art and disabling those
 * colliders again. At the end it lifts every restriction, replaces the level 2 schedule entry with
 * level 3, and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Match3Engine
{
    public class Level2FUEController : FUEController
    {
        public override void StartTutor()
        {
            base.StartTutor();
            // The tutorial starts only while the level 2 entry is scheduled; the entry is cleared
            // at the end of TutorRoutine.
            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level2"))
            {
                StartCoroutine(TutorRoutine());
            }
        }

        private IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level2");
            // All slot colliders are turned off before the field appears; each step then
            // re-enables only its own slots.
            DisableSlotColliders();

            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
            HUDController.DisableButtons();

            List<Slot> availSlots = new List<Slot>();
            // Positions that give no slot are skipped, so a missing slot only narrows the allowed
            // set.
            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s)
                {
                    s.GetComponent<Collider2D>().enabled = true;
                    availSlots.Add(s);
                }
            }

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // Scale is measured once from this first step's slot pair and reused for every later
            // mask, so later steps assume the same slot size.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                // A differing y means the two slots are stacked vertically, so the arrow art is
                // rotated 90 degrees.
                if (centerSlot.y != nearSlot.y)
                {
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
                }
            }

            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1.0f, scale, scale, 1.0f);
            
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            // The popup text here is a fixed key rather than data.popupText, and the same holds
            // for every step below.
            popup.ShowTextBox("Level2_matchoffour");

            // Find returns the matching slot or null, and a null Unity object converts to false,
            // so the check is true only when both chips sit in allowed slots. For example, with
            // availSlots at (2,3) and (3,3), a swap involving a chip at (4,3) returns false. The
            // lambda reads availSlots when called, so the later Clear and refill calls change what
            // it allows.
            AnimationAssistant.main.SwapChecker = (a, b) =>
            {
                return (availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b));
            };

            int prevMoves = SessionAssistant.MovesCount;
            // Any change in MovesCount ends the step, so each step waits for one completed move.
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (swapImage)
            {
                GameObject.Destroy(swapImage);
            }

            // Colliders are switched off using the current data before it is replaced, since the
            // next load changes availSlotsPos.
            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s)
                {
                    s.GetComponent<Collider2D>().enabled = false;
                }
            }

            // The 0.7 s wait outlasts the 0.6 s popup hide and 0.5 s mask hide, so the next
            // highlight appears after the previous one is gone.
            data = LoadFUEStepData("FUE_Level2a");
            yield return new WaitForSeconds(0.7f);

            centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            // Only the centre slot is converted to screen space, because the mask reuses the scale
            // from the first step.
            centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

            centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
            swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                if (centerSlot.y != nearSlot.y)
                {
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
                }
            }

            mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1.0f, scale, scale, 1.0f);

            // The list is cleared and refilled in place, so both the SwapChecker set below and the
            // lambda already assigned see the new slots.
            availSlots.Clear();
            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s)
                {
                    s.GetComponent<Collider2D>().enabled = true;
                    availSlots.Add(s);
                }
            }

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox("Level2_explodepomegranate");

            AnimationAssistant.main.SwapChecker = (a, b) =>
            {
                return (availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b));
            };

            prevMoves = SessionAssistant.MovesCount;
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (swapImage)
            {
                GameObject.Destroy(swapImage);
            }

            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s)
                {
                    s.GetComponent<Collider2D>().enabled = false;
                }
            }

            // Step 2b repeats the pattern of step 2a with its own slots, arrow and text key.
            data = LoadFUEStepData("FUE_Level2b");
            yield return new WaitForSeconds(0.7f);

            centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

            centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
            swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                if (centerSlot.y != nearSlot.y)
                {
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
                }
            }

            mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1.0f, scale, scale, 1.0f);

            availSlots.Clear();
            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s)
                {
                    s.GetComponent<Collider2D>().enabled = true;
                    availSlots.Add(s);
                }
            }

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox("Level2_onemorepomegranate");

            AnimationAssistant.main.SwapChecker = (a, b) =>
            {
                return (availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b));
            };

            prevMoves = SessionAssistant.MovesCount;
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (swapImage) GameObject.Destroy(swapImage);

            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s) s.GetComponent<Collider2D>().enabled = false;
            }

            // Step 2c swaps the arrows for a tap hand on the centre slot but still ends on a
            // change of the move counter.
            data = LoadFUEStepData("FUE_Level2c");
            yield return new WaitForSeconds(0.7f);

            centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);

            centerSlotPos = FieldCamera.WorldToScreenPoint(centerSlot.transform.position);

            // The hand is parented under the windows root, so it is placed by the screen position
            // computed above. It is moved last among its siblings so it draws above them.
            GameObject tapImage = FindPrefabAndInstantiate("Hand_Tap", data.prefabs, UIMainController.Instance.windowsRoot);

            mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1.0f, scale, scale, 1.0f);

            if (tapImage)
            {
                tapImage.transform.position = centerSlotPos;
                tapImage.GetComponent<RectTransform>().SetAsLastSibling();
            }

            availSlots.Clear();
            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s)
                {
                    s.GetComponent<Collider2D>().enabled = true;
                    availSlots.Add(s);
                }
            }

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox("Level2_doubletappower");

            AnimationAssistant.main.SwapChecker = (a, b) =>
            {
                return (availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b));
            };

            prevMoves = SessionAssistant.MovesCount;
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (tapImage) Destroy(tapImage);

            foreach (FUEStepFieldState.Pos p in data.availSlotsPos)
            {
                Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
                if (s) s.GetComponent<Collider2D>().enabled = false;
            }

            // Step 2d highlights no slots: the step 2c colliders were just disabled, and the mask
            // reuses 2c's screen position.
            data = LoadFUEStepData("FUE_Level2d");
            yield return new WaitForSeconds(0.7f);

            mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1.0f, scale, scale, 1.0f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox("Level2_beatthelevel");

            // The final message stays until WaitUntilClick on the mask completes.
            yield return StartCoroutine(WaitUntilClick(mask, 5.0f));

            HidePopup(popup, 0.7f);
            HideMask(mask, 0.7f);
            yield return new WaitForSeconds(0.7f);

            // Restores all colliders, buttons and hints; clearing SwapChecker below removes the
            // per-step swap filter for the rest of the level.
            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            AnimationAssistant.main.SwapChecker = null;

            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level2");
            // Level 3 is scheduled without checking whether it is already present.
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level3");
            Assets.Scripts.Core.StorageController.Instance.SaveAll();
        }
    }
}
