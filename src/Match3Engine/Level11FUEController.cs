/*
 * Runs the level 11 tutorial. With board input and HUD buttons off, it fades in a mask over the
 * step's centre slot with a hint popup, adds an arrow after 0.8 s, and waits for a tap on the mask
 * or five seconds. It then hides everything, restores input and hints, clears its own key and
 * schedules the level 18 tutorial before saving.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Match3Engine
{
    public class Level11FUEController : FUEController
    {
        public override void StartTutor()
        {
            base.StartTutor();
            if (MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_level11"))
                StartCoroutine(TutorRoutine());
        }

        IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level11");

            // Colliders go off before the field is shown, so no swap can happen while the intro
            // plays.
            DisableSlotColliders();

            yield return new WaitUntil(() => { return MonoSingleton<FieldCamera>.Instance.IsFieldShown; });

            HUDController.DisableButtons();

            var centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            var nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            // Example: slot centres 135 pixels apart give a scale of 1.5, so the mask starts at
            // 3.0 and shrinks to 1.5.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0.0f, 1.0f, scale * 2.0f, scale, 1.0f);
            var popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            // Same placement as FindAndInstantiateArrow: a quarter of the way from the cell toward
            // the popup, rotated to the direction from the cell to the popup.
            GameObject arrow = FindPrefabAndInstantiate("Arrow_Show", data.prefabs, UIMainController.Instance.windowsRoot);
            if (arrow)
            {
                Vector3 vec = centerSlotPos - popup.transform.position;
                arrow.transform.position = Vector3.Lerp(centerSlotPos, popup.transform.position, 0.25f);
                arrow.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg + 180.0f);
                arrow.GetComponent<RectTransform>().SetAsLastSibling();
            }

            yield return StartCoroutine(WaitUntilClick(mask, 5.0f));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            // Long enough for the 0.5 s mask fade and the 0.6 s popup close to finish before input
            // returns.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            // Clears this key so the tutorial does not repeat and schedules the level 18 tutorial
            // as the next in the chain.
            MonoSingleton<GameController>.Instance.FUE.ClearScheduledFUE("match3_fue_level11");
            MonoSingleton<GameController>.Instance.FUE.ScheduleFUE("match3_fue_level18");
            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.SaveAll(true);
        }
    }
}
