/*
 * Shows a tutorial that points at the level timer. It has no flag check, so every StartTutor call
 * plays it, and it never schedules another tutorial. Cell size is measured from the first slot and
 * a neighbour, and the mask is placed just below the time label.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Match3Engine
{
    public class TimeLevelFUEController : FUEController
    {
        public override void StartTutor()
        {
            StartCoroutine(TutorRoutine());
        }

        private IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_TimeLevel");

            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
            HUDController.DisableButtons();

            RectTransform timeLeftRect = HUDController.Instance.ProgressPanel.TimeLeftLabel.rectTransform;
            // The point 40 local units below the label's centre goes to world space, then to the
            // screen through the field camera.
            Vector3 maskPos = timeLeftRect.TransformPoint(timeLeftRect.rect.center + (Vector2.down * 40));
            maskPos = FieldCamera.Instance.camera.WorldToScreenPoint(maskPos);
            
            // The first slot and any one neighbour are used only to measure cell spacing.
            // Neighbours are tried right, left, up, then down. At least one must exist, or
            // nearSlot stays null.
            Slot anySlot = FieldAssistant.main.allSlots[0];
            Slot nearSlot = null;
            if (FieldAssistant.main.GetSlot(anySlot.x + 1, anySlot.y))
            {
                nearSlot = FieldAssistant.main.GetSlot(anySlot.x + 1, anySlot.y);
            }
            else if (FieldAssistant.main.GetSlot(anySlot.x - 1, anySlot.y))
            {
                nearSlot = FieldAssistant.main.GetSlot(anySlot.x - 1, anySlot.y);
            }
            else if (FieldAssistant.main.GetSlot(anySlot.x, anySlot.y + 1))
            {
                nearSlot = FieldAssistant.main.GetSlot(anySlot.x, anySlot.y + 1);
            }
            else if (FieldAssistant.main.GetSlot(anySlot.x, anySlot.y - 1))
            {
                nearSlot = FieldAssistant.main.GetSlot(anySlot.x, anySlot.y - 1);
            }
            
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(anySlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            UIImageMaskController mask = CreateMask(data.maskPrefab, maskPos, 0.5f, 1, scale * 2, scale, 1);
            
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos); 
            popup.ShowTextBox(data.popupText);

            // The pauses here are 0.5 seconds, shorter than the 0.8 and 0.7 seconds in the level
            // tutorials.
            yield return new WaitForSeconds(0.5f);

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, maskPos, popup.transform.position, 0.2f);
            yield return StartCoroutine(WaitUntilClick(mask, 3));

            HidePopup(popup);
            HideMask(mask);
            if (arrow) Destroy(arrow);

            yield return new WaitForSeconds(0.5f);

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
        }

    }
}
