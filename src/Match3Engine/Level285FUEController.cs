/*
 * Runs a one-time swap tutorial when its key is scheduled. It locks the chips in the listed slots,
 * turns off every slot collider and waits for the field to be shown. Then it puts a mask, popup
 * and swap-arrow image on a centre slot and its neighbour. With only those two colliders on, it
 * waits for MovesCount to change. It then unlocks the chips, removes the overlays, returns input
 * and hints, clears its key, schedules the next one and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level285FUEController : FUEController
    {
        private bool inTask;

        public Level285FUEController() : base()
        {
        }

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level285"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level285");
            List<Chip> lockedChips = GetChipsFromAvailSlots(fueData.availSlotsPos);

            // These chips stay locked until the move is made and are released only after it.
            foreach (Chip chip in lockedChips)
                chip.lockReplace = true;

            // All colliders go off before the wait for the field, so no slot can be touched during
            // the intro.
            DisableSlotColliders();

            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // The scale is derived from the screen distance between the two slots, not from a
            // constant.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2.0f;
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                // Only a vertical pair, whose y values differ, rotates the swap art by 90 degrees.
                if (centerSlot.y != nearSlot.y)
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
            }

            UIImageMaskController mask = CreateMask(fueData.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale, scale, 1.0f);
            UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
            popup.ShowTextBox(fueData.popupText);

            centerSlot.GetComponent<Collider2D>().enabled = true;
            nearSlot.GetComponent<Collider2D>().enabled = true;

            //Do swap and wait

            int prevMovesCount = SessionAssistant.MovesCount;
            // The routine resumes when MovesCount no longer equals the value captured before the
            // wait.
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

            centerSlot.GetComponent<Collider2D>().enabled = false;
            nearSlot.GetComponent<Collider2D>().enabled = false;
            foreach (Chip chip in lockedChips)
            {
                // Unity's null check skips chips destroyed since they were listed.
                if (chip != null)
                    chip.lockReplace = false;
            }

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage)
                Destroy(swapImage);

            // This pause covers the 0.6 s and 0.5 s hide calls before input returns.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level285");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level508");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
