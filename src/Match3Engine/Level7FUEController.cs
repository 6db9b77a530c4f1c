/*
 * Runs the level-7 tutorial on the booster button. Every HUD button except the booster is
 * disabled, the booster's add lock is hidden, and the mask and arrow are placed on the booster
 * panel. Three Hammer boosters are granted half a second apart. The schedule is cleared, level 9
 * scheduled and progress saved before the final tap wait, so the grant is recorded even if the
 * hint is never dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level7FUEController : FUEController
	{
		private bool inTask;

		public Level7FUEController()
		{
		}

		public override void StartTutor()
		{
			base.StartTutor();

			if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level7"))
				StartCoroutine(TutorRoutine());
		}

		private IEnumerator TutorRoutine()
		{
			// BLOCKS
			SessionAssistant.main.showHint = false;

			var data = LoadFUEStepData("FUE_Level7");
			DisableSlotColliders();
			HUDController.DisableButtons();
			// DisableButtons must come first; it would otherwise switch off the booster button
			// that is re-enabled here.
			HUDController.EnableBoosterButton();
			HUDController.HiddenLockBoosterButton(true); // lock add booster 

			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

			// LOGIC
			Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

			// The scale comes from field slots, although the mask is placed on the booster panel.
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
			
			RectTransform boosterRect = HUDController.Instance.BoosterPanelTrans.TargetElement;
			// Takes the centre of the booster panel's target rect in world space and turns it into
			// a screen point with the field camera.
			Vector3 maskPos = FieldCamera.Instance.camera.WorldToScreenPoint(boosterRect.TransformPoint(boosterRect.rect.center));

			var mask  = CreateMask(data.maskPrefab, maskPos, 1, 1, scale*2, scale, 1);
			var popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);

			popup.ShowTextBox("Level7_rakeuse");
			yield return new WaitForSeconds(0.8f);

			var arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, maskPos, popup.transform.position, 0.15f);
			yield return new WaitForSeconds(0.7f);

			// Each 0.5 s step adds one Hammer and refreshes the button, so the count rises visibly
			// three times.
			for (int i = 0; i < 3; i++)
			{
				yield return new WaitForSeconds(0.5f);
				GameController.Instance.AddBooster(BoosterType.Hammer, 1);
				HUDController.RefreshBoosterButton();
			}

			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level7");
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level9");
			StorageController.Instance.SaveAll(true);
			// The booster lock is shown again only after the boosters are granted and saved.
			HUDController.HiddenLockBoosterButton(false);
			yield return StartCoroutine(WaitUntilClick(mask, 4f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			if (arrow)
				Destroy(arrow);

			yield return new WaitForSeconds(0.7f);
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;
		}
	}
}
