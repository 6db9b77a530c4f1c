/*
 * Runs a one-time tap tutorial when its key is scheduled. The board is locked and given no input,
 * and a wide mask highlights the centre slot next to a popup. An arrow is placed between the slot
 * and the popup and turned to face the slot. The routine waits on WaitUntilClick for the mask,
 * then hides everything, restores input and hints, schedules the next key and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level237FUEController : FUEController
    {

        public Level237FUEController() : base()
        {

        }

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level237"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level237");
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

            // The first scale argument is doubled, as in the other tap steps.
            UIImageMaskController mask = CreateMask(fueData.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale * 2.0f, scale, 1.0f);
            UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);

            popup.ShowTextBox(fueData.popupText);

            yield return new WaitForSeconds(0.8f);

            // Chips are unlocked after the 0.8 s pause, while the board still has no colliders.
            foreach (Chip chip in lockedChips)
            {
                if (chip != null)
                    chip.lockReplace = false;
            }
            
            GameObject arrow = FindPrefabAndInstantiate("Arrow_Show", fueData.prefabs, UIMainController.Instance.windowsRoot);
            if (arrow)
            {
                // Example: with the slot at (500, 300) and the popup at (500, 700), delta is (0,
                // -400). The arrow lands a quarter of the way from the slot, at (500, 400). Atan2
                // gives -90 degrees, and adding 180 sets z to 90 degrees.
                Vector3 delta = centerSlotPos - popup.transform.position;
                arrow.transform.position = Vector3.Lerp(centerSlotPos, popup.transform.position, 0.25f);
                arrow.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Atan2(delta.y, delta.x) * 180.0f / Mathf.PI + 180.0f);
                // The arrow is moved to the end of windowsRoot's children so Unity UI draws it
                // above its siblings.
                arrow.GetComponent<RectTransform>().SetAsLastSibling();
            }

            // The wait is passed a 5 s delay here, against 4 s in the other tap steps.
            yield return StartCoroutine(WaitUntilClick(mask, delay: 5.0f));

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            // This pause outlasts the 0.6 s and 0.5 s hide calls.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level237");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level285");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
