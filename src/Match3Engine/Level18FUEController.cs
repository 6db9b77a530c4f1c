/*
 * Runs a one-time swap tutorial when its key is scheduled. It locks the chips in the listed slots,
 * blocks all slot input and waits for the field to show. It then highlights two slots with a mask,
 * a popup and a swap-arrow image, and gives colliders back to those two slots only. Once
 * MovesCount changes, it unlocks the chips, hides the overlays, restores input and hints, swaps
 * its scheduled key for the next one and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level18FUEController : FUEController
    {
        private bool inTask;

        public Level18FUEController() : base()
        {
        }

        public override void StartTutor()
        {
            base.StartTutor();

            // The routine clears this key at its end, so this check keeps a finished tutorial from
            // starting again.
            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level18"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level18");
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

            // The scale is derived from the on-screen distance between the two neighbouring slots,
            // not from a fixed size.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2.0f;
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                // Differing y means the pair is stacked vertically, so the swap art is turned 90
                // degrees; a horizontal pair keeps the prefab's rotation.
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
            // Resumes on the first frame MovesCount differs from its value before the wait; which
            // chips moved is never checked.
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

            centerSlot.GetComponent<Collider2D>().enabled = false;
            nearSlot.GetComponent<Collider2D>().enabled = false;
            foreach (Chip chip in lockedChips)
            {
                // Unity's null check also catches chips that were destroyed after the list was
                // built.
                if (chip != null)
                    chip.lockReplace = false;
            }

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage)
                Destroy(swapImage);

            // This pause outlasts the 0.6 s and 0.5 s passed to the hide calls before input is
            // handed back.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level18");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level26");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
