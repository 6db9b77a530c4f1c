/*
 * Runs a one-time tutorial on a single board cell, but only while its tutorial flag is scheduled.
 * The coroutine turns off hints, slot colliders and HUD buttons. It waits for the board to appear,
 * masks the cell from the step data, and shows a text popup with an arrow until the player taps.
 * It then restores input, replaces its own flag with the next tutorial's and saves.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Match3Engine
{
    public class Level81FUEController : FUEController
    {
        public override void StartTutor()
        {
            base.StartTutor();

            // Without the flag only the base start runs; the flag is cleared at the end, so the
            // tutorial plays once.
            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level81"))
            {
                StartCoroutine(TutorRoutine());
            }
        }

        private IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level81");

            // Chips in the configured slots get lockReplace during the intro; the lock is lifted
            // after the 0.8 second pause.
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

            // The scale comes from the on-screen distance between two neighbouring slots, so the
            // mask fits one cell at any resolution.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale * 2, scale, 1);
            
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos); 
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            foreach (var c in lockedChips)
            {
                // A chip can be destroyed during the pause, hence the null check.
                if (c != null)
                    c.lockReplace = false;
            }

            GameObject arrow = FindPrefabAndInstantiate("Arrow_Show", data.prefabs, UIMainController.Instance.windowsRoot);
            if (arrow)
            {
                // The arrow sits a quarter of the way from the cell toward the popup. Rad2Deg
                // turns Atan2 radians into degrees, and 180 is added on top. For example, a cell
                // straight right of the popup gives 0 + 180 = 180.
                Vector3 vec = centerSlotPos - popup.transform.position;

                arrow.transform.position = Vector3.Lerp(centerSlotPos, popup.transform.position, 0.25f);
                arrow.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg + 180);
                arrow.GetComponent<RectTransform>().SetAsLastSibling();
            }

            yield return StartCoroutine(WaitUntilClick(mask, 5));

            HidePopup(popup);
            HideMask(mask);
            if (arrow) Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();

            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;

            // The flag is cleared before the next one is scheduled, and SaveAll keeps both changes
            // across sessions.
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level81");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level101");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
