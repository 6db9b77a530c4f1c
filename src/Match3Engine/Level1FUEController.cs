/*
 * Runs the first-level tutorial in two stages when its key is scheduled. Stage one blocks all slot
 * input and re-enables only the slots listed in the step data. It also installs a swap checker
 * that accepts a swap only when both chips sit in those slots, highlights the pair with a mask,
 * popup and swap arrow, and waits for MovesCount to change. Stage two loads a second step data
 * set, highlights the first goal panel slot and waits for a tap. Only then are input and hints
 * restored, the next tutorial scheduled and progress saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Match3Engine
{
    public class Level1FUEController : FUEController
    {

        public Level1FUEController() : base()
        {

        }

        public override void StartTutor()
        {
            base.StartTutor();

            if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level1")) 
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level1");
            List<Slot> availSlots = new List<Slot>();

            DisableSlotColliders();

            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            foreach (FUEStepFieldState.Pos slotPos in fueData.availSlotsPos)
            {
                Slot slot = FieldAssistant.main.GetSlot(slotPos.x, slotPos.y);
                
                // Missing slots are skipped, so availSlots holds only slots that exist and whose
                // collider was turned on.
                if (slot)
                {
                    slot.GetComponent<Collider2D>().enabled = true;
                    availSlots.Add(slot);
                }
            }

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2.0f;
            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs);
            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;
                if (centerSlot.y != nearSlot.y)
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
            }

            UIImageMaskController mask = CreateMask(fueData.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale, scale, 1.0f);
            UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);

            popup.ShowTextBox("Level1_matchofthree");

            //Do swap and wait

            AnimationAssistant.main.SwapChecker = (Chip a, Chip b) => availSlots.Find((x) => x.GetChip() == a) && availSlots.Find((x) => x.GetChip() == b);
            // The checker set just above uses List.Find, which returns null when no slot holds the
            // chip. Both lookups must succeed, so a swap involving any chip outside availSlots is
            // refused.
            int prevMoves = SessionAssistant.MovesCount;
            yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage)
                Destroy(swapImage);

            // The listed slots are switched off again right after the move; global input returns
            // only after the second stage.
            foreach (FUEStepFieldState.Pos slotPos in fueData.availSlotsPos)
            {
                Slot slot = FieldAssistant.main.GetSlot(slotPos.x, slotPos.y);

                if (slot)
                    slot.GetComponent<Collider2D>().enabled = false;
            }

            // The checker is cleared once the move is made, so later swaps in the level are not
            // restricted.
            AnimationAssistant.main.SwapChecker = null;

            fueData = LoadFUEStepData("FUE_Level1a");

            yield return new WaitForSeconds(0.7f);

            // The second highlight targets the goal panel, so its screen point comes from the HUD
            // rather than from a board slot.
            centerSlotPos = FieldCamera.WorldToScreenPoint(HUDController.GetCollectPanelSlotPos(0).Value);

            // Unlike the first mask, this one uses fixed arguments instead of the slot-derived
            // scale.
            mask = CreateMask(fueData.maskPrefab, centerSlotPos, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f);

            yield return new WaitForSeconds(0.1f);

            popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);

            popup.ShowTextBox("Level1_collectallinthetask");

            yield return new WaitForSeconds(0.8f);

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", fueData.prefabs, centerSlotPos, popup.transform.position, 0.15f);

            yield return StartCoroutine(WaitUntilClick(mask, delay: 4.0f));

            HidePopup(popup, delay: 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            // Clearing this key makes StartTutor skip the tutorial on later runs.
            GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level1");
            GameController.Instance.FUE.ScheduleFUE("match3_fue_level2");
            Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        }
    }
}
