/*
 * Teaches a swap on level 51 in three steps, each loaded from its own step data. First comes a
 * highlighted hint with an arrow, then a forced swap between two configured slots marked with swap
 * arrows, then a closing hint. Chips at the configured slots are locked against replacement until
 * the first popup has been shown for 0.8 s. The first popup stays open through the swap step and
 * is hidden only after the move, and the first step's scale is reused for every later mask. On
 * completion it clears its own key and schedules the level-71 tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level51FUEController : FUEController
	{
		

		public Level51FUEController()
		{
		}

		public override void StartTutor()
		{
			base.StartTutor();

			if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level51"))
				StartCoroutine(TutorRoutine());
		}

		private IEnumerator TutorRoutine()
		{
			// BLOCKS
			SessionAssistant.main.showHint = false;



			var data = LoadFUEStepData("FUE_Level51");
			// Locking starts before the field is shown, so these chips stay put while the board
			// appears.
			var lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);
			foreach (Chip c in lockedChips)
			{
				c.lockReplace = true;
			}

			DisableSlotColliders();
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
			HUDController.DisableButtons();

			// LOGIC
			Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

			var mask   = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale*2, scale, 1);
			var popup  = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);

			popup.ShowTextBox(data.popupText);
			yield return new WaitForSeconds(0.8f);

			foreach (Chip c in lockedChips)
			{
				// A chip can be destroyed during the wait, so null entries are skipped when
				// unlocking.
				if(c != null)
					c.lockReplace = false;
			}

			// The arrow is created only after the chips are unlocked.
			var arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.3f);

			yield return StartCoroutine(WaitUntilClick(mask, 5f));
			HideMask(mask, 0.5f);

			if (arrow)
				Destroy(arrow);

			// Two arrows
			data = LoadFUEStepData("FUE_Level51a");
			
			yield return null;

			centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
			nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

			// World-space midpoint of the two slots. The swap graphic sits there and is turned 90
			// degrees when the slots have different y, meaning the pair is vertical.
			Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
			var swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs, null);

			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				if (centerSlot.y != nearSlot.y)
					swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
			}

			mask  = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale, 1);
			// The first popup is still open; moving it to the end of its siblings draws it above
			// the newly created mask.
			popup.GetComponent<RectTransform>().SetAsLastSibling();

			// FIELD BLOCKS
			centerSlot.GetComponent<Collider2D>().enabled = true;
			nearSlot.GetComponent<Collider2D>().enabled = true;

			// The wait ends as soon as MovesCount changes, which any completed move does.
			int prevMovesCount = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

			centerSlot.GetComponent<Collider2D>().enabled = false;
			nearSlot.GetComponent<Collider2D>().enabled = false;

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			if (swapImage)
				Destroy(swapImage);

			yield return new WaitForSeconds(0.8f);

			data  = LoadFUEStepData("FUE_Level51b");
			mask  = CreateMask(data.maskPrefab, centerSlotPos, 0.5f, 1, scale, scale, 1);
			popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
			popup.ShowTextBox(data.popupText);

			yield return StartCoroutine(WaitUntilClick(mask, 5f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			yield return new WaitForSeconds(0.7f);
			EnableSlotColliders();
			HUDController.EnableButtons();

			SessionAssistant.main.showHint = true;
			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level51");
			// Completing this tutorial is what schedules the level-71 one.
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level71");
			StorageController.Instance.SaveAll(true);
		}
	}
}
