/*
 * Plays the same single-cell tap tutorial as the other level controllers, driven by the
 * FUE_Level95 step data. It locks the configured chips, masks the centre cell, shows a popup and
 * arrow, and waits for a tap. Then it restores input and hints, clears its own flag and schedules
 * the level 101 tutorial.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Match3Engine
{
    public class Level95FUEController : FUEController
    {
        private bool inTask;

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level95"))
            {
                StartCoroutine(TutorRoutine());
            }
        }

        private IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level95");

            // While the popup appears, lockReplace holds the configured chips; the 0.8 second wait
            // comes before release.
            List<Chip> lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);
            foreach (var c in lockedChips)
                c.lockReplace = true;

            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
            HUDController.DisableButtons();
            
            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // Measuring the gap between two adjacent slots on screen gives the size of one cell in
            // pixels.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            // Unlike the level 81 tutorial, the second size value is scale * 1.1f, making the
            // highlight slightly larger on that axis.
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale * 2, scale * 1.1f, 1);
            
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos); 
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            foreach (var c in lockedChips)
            {
                // Chips may be gone by now, so null entries are skipped.
                if (c != null)
                    c.lockReplace = false;
            }

            // The shared helper places and rotates the arrow between the cell and the popup.
            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position);

            yield return StartCoroutine(WaitUntilClick(mask, 4));

            HidePopup(popup);
            HideMask(mask);
            
            if (arrow) Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();

            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;

            // Clearing this flag stops a replay, and the save stores both flag changes.
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level95");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level101");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
