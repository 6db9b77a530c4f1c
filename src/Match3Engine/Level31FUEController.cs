/*
 * Runs the level 31 tutorial. It sets lockReplace on the chips in the step's listed slots before
 * the field is shown, dims the board around the centre slot with a popup, and clears the flag 0.8
 * s after the popup appears. The player dismisses it by clicking the mask, after which buttons and
 * hints return, the level 41 tutorial is scheduled, and progress is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Match3Engine
{
    public class Level31FUEController : FUEController
    {
        public override void StartTutor()
        {
            base.StartTutor();
            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level31"))
            {
                StartCoroutine(TutorRoutine());
            }
        }

        private IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level31");

            // The flags are set before waiting for the field, so they hold while the board appears
            // and while the mask and popup are built.
            var lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);
            foreach (var c in lockedChips)
            {
                c.lockReplace = true;
            }

            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // The centre and near slots serve only to measure one slot's screen size for the mask.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1.0f, scale, scale, 1.0f);

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);
            foreach (var c in lockedChips)
            {
                // c == null is also true for a destroyed Unity object, so chips removed during the
                // wait are skipped.
                if (c == null) continue;
                
                c.lockReplace = false;
            }

            // The popup stays until WaitUntilClick on the mask completes.
            yield return StartCoroutine(WaitUntilClick(mask, 5.0f));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            
            yield return new WaitForSeconds(0.7f);
            // Slot colliders are never disabled in this routine, so only buttons and hints need
            // restoring.
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level31");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level41");
            Assets.Scripts.Core.StorageController.Instance.SaveAll();
        }
    }
}
