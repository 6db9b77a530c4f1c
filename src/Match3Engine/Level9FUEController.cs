/*
 * Runs a two-step tutorial. First the player taps a highlighted cell. Then a second step from
 * FUE_Level9a shows swap arrows between two slots and waits for one real move. During that move
 * only those two slots have colliders enabled. The popup from step one stays up until the move is
 * made. At the end the level 9 flag is replaced by the level 11 flag and storage is saved.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Match3Engine
{
    public class Level9FUEController : FUEController
    {
        private bool inTask;

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level9"))
            {
                StartCoroutine(TutorRoutine());
            }
        }

        private IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level9");
            
            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
            HUDController.DisableButtons();

            // first step
            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // This scale is also used for the step-two mask, which assumes both steps use cells of
            // the same size.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale * 2, scale, 1);
            
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos); 
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position);

            yield return StartCoroutine(WaitUntilClick(mask, 4));

            // Only the mask and arrow go here; the popup stays for step two.
            HideMask(mask);
            if (arrow) Destroy(arrow);

            FUEStepFieldState data_bis = LoadFUEStepData("FUE_Level9a");
            
            {
                // Waits one frame before building the second step.
                yield return 0;

                centerSlot = FieldAssistant.main.GetSlot(data_bis.centerSlotPos.x, data_bis.centerSlotPos.y);
                centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

                nearSlot = FieldAssistant.main.GetSlot(data_bis.nearSlotPos.x, data_bis.nearSlotPos.y);
                nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

                // This midpoint is in world space, not screen space, because the swap image is
                // placed in the scene rather than on the canvas.
                Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;

                GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", data_bis.prefabs);
                if (swapImage)
                {
                    swapImage.transform.position = centerOfSwap;

                    // Slots that differ in y form a vertical pair, so the arrows turn 90 degrees;
                    // a horizontal pair keeps 0.
                    if (centerSlot.y != nearSlot.y)
                    {
                        swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
                    }
                }

                // Both mask dimensions use scale here, one cell each way, while step one used
                // scale * 2 for the first.
                mask = CreateMask(data_bis.maskPrefab, centerSlotPos, 0, 1, scale, scale, 1);

                // The mask was created after the popup, so the popup is moved back to the top of
                // its siblings.
                popup.GetComponent<RectTransform>().SetAsLastSibling();

                // All colliders were disabled at the start, so only these two slots accept input,
                // and the player can only make this swap.
                centerSlot.GetComponent<Collider2D>().enabled = nearSlot.GetComponent<Collider2D>().enabled = true;

                // The coroutine waits for MovesCount to change from its value now. For example, 12
                // becomes 13 once the swap is made.
                int prevMovesCount = SessionAssistant.MovesCount;
                yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);
                
                HidePopup(popup);
                HideMask(mask);

                if (swapImage) Destroy(swapImage);
            }
            
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;

            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level9");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level11");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
