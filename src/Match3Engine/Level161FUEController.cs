/*
 * Runs the level 161 tutorial with the same mask, popup and arrow step as level 11. It also sets
 * lockReplace on the step's listed chips until 0.8 s after the popup appears, and waits at most
 * four seconds for a tap. When done it restores colliders, HUD buttons and hints, clears its key,
 * schedules the level 190 tutorial and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Match3Engine
{
    public class Level161FUEController : FUEController
    {
        bool inTask = false;

        public override void StartTutor()
        {
            base.StartTutor();
            if (MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_level161"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level161");

            var lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);
            foreach (var c in lockedChips)
                c.lockReplace = true;

            // Colliders stay off from before the field is shown until after the tap wait.
            DisableSlotColliders();

            yield return new WaitUntil(() => { return MonoSingleton<FieldCamera>.Instance.IsFieldShown; });

            HUDController.DisableButtons();

            var centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            var nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale * 2.0f, scale, 1.0f);
            var popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            // Unlocked while colliders are still off; the null check skips chips destroyed in the
            // meantime.
            foreach (var c in lockedChips)
                if (c != null)
                    c.lockReplace = false;

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.25f);

            yield return StartCoroutine(WaitUntilClick(mask, 4.0f));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            // Clears this key so the tutorial does not repeat and schedules the level 190 tutorial
            // next.
            MonoSingleton<GameController>.Instance.FUE.ClearScheduledFUE("match3_fue_level161");
            MonoSingleton<GameController>.Instance.FUE.ScheduleFUE("match3_fue_level190");
            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.SaveAll(true);
        }
    }
}
