/*
 * Runs a one-time swap tutorial when its key is scheduled. It locks the chips in the listed slots,
 * disables all slot colliders and waits for the field to show. Then it marks a centre and
 * neighbour slot with a mask, a popup and a swap-arrow image that is rotated for vertical pairs.
 * Only those two slots accept input until MovesCount changes; then the chips are unlocked, the
 * overlays hidden, input and hints restored, the next key scheduled and progress saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level221FUEController : FUEController
    {
        private bool inTask;

        public Level221FUEController() : base()
        {
        }

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level221"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            // The slot coordinates, prefabs and popup text all come from this step data, so the
            // code depends on that data for the layout.
            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level221");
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

            // The scale is taken from the screen-space gap between the two slots.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2.0f;
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                // A y mismatch means a vertical swap, so the arrow image is turned 90 degrees
                // around z.
                if (centerSlot.y != nearSlot.y)
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
            }

            UIImageMaskController mask = CreateMask(fueData.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale, scale, 1.0f);
            UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
            popup.ShowTextBox(fueData.popupText);

            // These two colliders are the only ones re-enabled, so only this pair can be touched
            // during the wait.
            centerSlot.GetComponent<Collider2D>().enabled = true;
            nearSlot.GetComponent<Collider2D>().enabled = true;

            //Do swap and wait

            int prevMovesCount = SessionAssistant.MovesCount;
            // The routine resumes as soon as MovesCount differs from the value captured just
            // before.
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

            centerSlot.GetComponent<Collider2D>().enabled = false;
            nearSlot.GetComponent<Collider2D>().enabled = false;
            foreach (Chip chip in lockedChips)
            {
                // Destroyed chips compare equal to null in Unity and are skipped.
                if (chip != null)
                    chip.lockReplace = false;
            }

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage)
                Destroy(swapImage);

            // The 0.7 s pause lets the 0.6 s and 0.5 s hide calls run before input returns.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            // This key is cleared first, then the next tutorial's key is set, and SaveAll stores
            // both.
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level221");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level237");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
