/*
 * Runs a one-time tap tutorial when its key is scheduled. It locks the chips in the listed slots,
 * disables every slot collider and waits for the field. Then it opens a mask over the centre slot,
 * with a popup and a pointing arrow. No slot collider is re-enabled during the step, so the board
 * cannot be touched while WaitUntilClick runs on the mask. Afterwards it hides the overlays,
 * restores input and hints, schedules the next key in place of its own and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level190FUEController : FUEController
    {
        private bool inTask;

        public Level190FUEController() : base()
        {
        }

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level190"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level190");
            List<Chip> lockedChips = GetChipsFromAvailSlots(fueData.availSlotsPos);

            foreach (Chip chip in lockedChips)
                chip.lockReplace = true;

            DisableSlotColliders();

            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            // The first of the two scale arguments is doubled and the second is not, unlike the
            // masks in the swap steps.
            UIImageMaskController mask = CreateMask(fueData.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale * 2.0f, scale, 1.0f);
            UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);

            popup.ShowTextBox(fueData.popupText);

            yield return new WaitForSeconds(0.8f);

            // Here chips are unlocked after the 0.8 s pause and before the tap; the swap steps
            // unlock them only after the move.
            foreach (Chip chip in lockedChips)
            {
                if (chip != null)
                    chip.lockReplace = false;
            }

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", fueData.prefabs, centerSlotPos, popup.transform.position, 0.3f);

            // The routine goes on only when the WaitUntilClick coroutine on the mask has finished.
            yield return StartCoroutine(WaitUntilClick(mask, delay: 4.0f));

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            // This pause outlasts the 0.6 s and 0.5 s passed to the hide calls.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level190");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level221");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
