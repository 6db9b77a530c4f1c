/*
 * Runs a one-time swap tutorial when its key is scheduled. It locks the chips in the listed slots,
 * cuts all slot input and waits for the field. It then highlights a centre and neighbour slot with
 * a mask, popup and swap image, and re-enables only those two colliders. After MovesCount changes
 * it unlocks the chips, hides the overlays and restores input and hints. Unlike the other steps,
 * it schedules two next tutorials before saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level26FUEController : FUEController
    {
        private bool inTask;

        public Level26FUEController() : base()
        {
        }

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level26"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level26");
            List<Chip> lockedChips = GetChipsFromAvailSlots(fueData.availSlotsPos);

            foreach (Chip chip in lockedChips)
                chip.lockReplace = true;
            DisableSlotColliders();

            // The screen positions worked out below depend on the camera after the field is shown.
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // The scale follows the screen distance between the two neighbouring slots.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            // The swap art is placed at the world midpoint of the two slots, so it sits on their
            // shared edge.
            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2.0f;
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                // Slots in different rows form a vertical pair, so the image is rotated 90
                // degrees.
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
            // The routine waits until MovesCount changes from the value stored just before; any
            // move counts.
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

            centerSlot.GetComponent<Collider2D>().enabled = false;
            nearSlot.GetComponent<Collider2D>().enabled = false;
            foreach (Chip chip in lockedChips)
            {
                // The null check skips chips that Unity has destroyed since the list was made.
                if (chip != null)
                    chip.lockReplace = false;
            }

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage)
                Destroy(swapImage);

            // The wait outlasts the 0.6 s and 0.5 s hide calls.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level26");
            // Both keys are set, so each later tutorial can start on its own when its StartTutor
            // checks for it.
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level29");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level31");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
