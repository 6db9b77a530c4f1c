/*
 * Runs the level-5 tutorial. It shows swap arrows between two configured slots and accepts a swap
 * only between chips standing in the configured available slots. After a move it waits 2 s and
 * shows a second, tap-to-dismiss hint. Slot colliders, HUD buttons and the game's hints are off
 * for the whole tutorial, except the available slots during the swap step. On completion it clears
 * its own key, schedules the level-7 tutorial and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level5FUEController : FUEController
	{
		private bool inTask;

		public Level5FUEController()
		{
		}

		public override void StartTutor()
		{
			base.StartTutor();

			if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level5"))
				StartCoroutine(TutorRoutine());
		}

		private IEnumerator TutorRoutine()
		{
			// BLOCKS
			SessionAssistant.main.showHint = false;

			var data = LoadFUEStepData("FUE_Level5");
			List<Slot> availSlots = new List<Slot>();

			DisableSlotColliders();
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
			HUDController.DisableButtons();

			// FIELD BLOCKS
			foreach (var p in data.availSlotsPos)
			{
				Slot s = FieldAssistant.main.GetSlot(p.x, p.y);

				if (s)
				{
					s.GetComponent<Collider2D>().enabled = true;
					availSlots.Add(s);
				}
			}

			// LOGIC
			Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
			
			Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
			var swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs, null);

			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				// Slots with different y form a vertical pair, so the arrows are turned 90
				// degrees.
				if (centerSlot.y != nearSlot.y)
					swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
			}

			var mask  = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale, 1);
			var popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);

			popup.ShowTextBox("Level5_digupphotos");
			// Allows a swap only if both chips sit in availSlots. Find returns a Slot or null, and
			// the && uses Unity's object-to-bool test.
			AnimationAssistant.main.SwapChecker = (a, b) =>
				availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b);

			// The step ends on any change to MovesCount, that is, after the first accepted move.
			int prevMovesCount = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			if (swapImage)
				Destroy(swapImage);

			// The checker is cleared and the extra colliders turned off again, so only the general
			// unblocking at the end restores input.
			AnimationAssistant.main.SwapChecker = null;
			foreach (var p in data.availSlotsPos)
			{
				Slot s = FieldAssistant.main.GetSlot(p.x, p.y);
				if(s)
					s.GetComponent<Collider2D>().enabled = false;
			}

			// SECOND PART
			data = LoadFUEStepData("FUE_Level5a");
			// Two seconds pass after the move before the second hint appears.
			yield return new WaitForSeconds(2f);
			centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

			// The first step's scale is reused here; the second step's data gives only the centre
			// slot.
			mask  = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale, 1);
			popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
			popup.ShowTextBox("Level5_digupallphotos");
			yield return StartCoroutine(WaitUntilClick(mask, 4f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			yield return new WaitForSeconds(0.7f);
			EnableSlotColliders();
			HUDController.EnableButtons();
			
			SessionAssistant.main.showHint = true;
			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level5");
			// Finishing this tutorial schedules the level-7 one.
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level7");
			StorageController.Instance.SaveAll(true);
		}
	}
}
