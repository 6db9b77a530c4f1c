/*
 * Walks the player through level 3 in four stages: three guided swaps, then a closing message that
 * is dismissed by WaitUntilClick. Each swap stage loads its step data, enables colliders only on
 * the listed slots, places a swap arrow between the two highlighted slots, shows a mask and popup,
 * and installs a SwapChecker that accepts a swap only between chips on those slots. A stage ends
 * when the move counter changes. The routine then turns that stage's colliders off again before
 * loading the next step. At the end it restores input, hints and free swapping, moves the schedule
 * from the level 3 tutorial to level 4, and saves.
 */
using Match3Engine;
using Assets.Scripts.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Match3Engine
{
	public class Level3FUEController : FUEController
	{
		/// <summary>
		/// The base call always runs, but the routine starts only while the level 3 tutorial is
		/// still scheduled, so a finished tutorial is not replayed.
		/// </summary>
		public override void StartTutor()
		{
			base.StartTutor();

			if (MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_level3"))
			{
				StartCoroutine(TutorRoutine());
			}
		}

		private IEnumerator TutorRoutine()
		{
			// Hints stay off for the whole routine and are switched back on only after the last
			// stage.
			SessionAssistant.main.showHint = false;

			FUEStepFieldState stateData = LoadFUEStepData("FUE_Level3");
			// Every slot is made untouchable before the field appears; later code re-enables only
			// the slots listed for each stage.
			DisableSlotColliders();

			// Screen positions are computed only after the field camera reports the field as
			// shown.
			yield return new WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);
			HUDController.DisableButtons();

			List<Slot> availSlots = new List<Slot>();
			foreach (var pos in stateData.availSlotsPos)
			{
				Slot slot = FieldAssistant.main.GetSlot(pos.x, pos.y);
				// Positions with no slot are skipped, so availSlots holds only slots that exist.
				if (slot)
				{
					slot.GetComponent<Collider2D>().enabled = true;
					availSlots.Add(slot);
				}
			}

			Slot centerSlot = FieldAssistant.main.GetSlot(stateData.centerSlotPos.x, stateData.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(stateData.nearSlotPos.x, stateData.nearSlotPos.y);

			Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			// The mask scale comes from the on-screen distance between two neighbouring slots, so
			// it follows the displayed slot size; later stages reuse this value.
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

			// The arrow sits at the world midpoint of the two slots and is turned 90 degrees when
			// the slots differ in y.
			Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
			GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", stateData.prefabs);
			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				if (centerSlot.y != nearSlot.y)
				{
					swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
				}
			}

			UIImageMaskController mask = CreateMask(stateData.maskPrefab, centerSlotPos, 0f, 1.0f, scale, scale, 1.0f);
			UIMatch3FUEWindow popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level3_matchoffive");

			// Find returns the matching slot or null, and Unity's object-to-bool conversion turns
			// that into a yes or no. The lambda captures the list itself, so clearing and
			// refilling availSlots changes what it allows.
			AnimationAssistant.main.SwapChecker = (a, b) => {
				return availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b);
			};

			// The stage ends on any counted move, because the wait compares against a snapshot of
			// MovesCount.
			int prevMoves = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (swapImage)
			{
				Destroy(swapImage);
			}

			// Positions are read again from the current step data before stateData is replaced, so
			// this stage's slots are locked again before the next stage starts.
			foreach (var pos in stateData.availSlotsPos)
			{
				Slot slot = FieldAssistant.main.GetSlot(pos.x, pos.y);
				if (slot)
				{
					slot.GetComponent<Collider2D>().enabled = false;
				}
			}

			stateData = LoadFUEStepData("FUE_Level3a");

			// The 0.7 second pause outlasts the 0.6 and 0.5 second hide calls above.
			yield return new WaitForSeconds(0.7f);

			centerSlot = FieldAssistant.main.GetSlot(stateData.centerSlotPos.x, stateData.centerSlotPos.y);
			nearSlot = FieldAssistant.main.GetSlot(stateData.nearSlotPos.x, stateData.nearSlotPos.y);

			centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
			swapImage = FindPrefabAndInstantiate("Arrows_Swap", stateData.prefabs);
			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				if (centerSlot.y != nearSlot.y)
				{
					swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
				}
			}

			// The mask reuses the scale measured for the first pair of slots.
			mask = CreateMask(stateData.maskPrefab, centerSlotPos, 0f, 1.0f, scale, scale, 1.0f);

			// The list is cleared rather than replaced, so the checker installed earlier also sees
			// only the new slots.
			availSlots.Clear();
			foreach (var pos in stateData.availSlotsPos)
			{
				Slot slot = FieldAssistant.main.GetSlot(pos.x, pos.y);
				if (slot)
				{
					slot.GetComponent<Collider2D>().enabled = true;
					availSlots.Add(slot);
				}
			}

			popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level3_explodewatermelon");

			AnimationAssistant.main.SwapChecker = (a, b) => {
				return availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b);
			};

			prevMoves = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (swapImage)
			{
				Destroy(swapImage);
			}

			foreach (var pos in stateData.availSlotsPos)
			{
				Slot slot = FieldAssistant.main.GetSlot(pos.x, pos.y);
				if (slot)
				{
					slot.GetComponent<Collider2D>().enabled = false;
				}
			}

			stateData = LoadFUEStepData("FUE_Level3b");

			yield return new WaitForSeconds(0.7f);

			centerSlot = FieldAssistant.main.GetSlot(stateData.centerSlotPos.x, stateData.centerSlotPos.y);
			nearSlot = FieldAssistant.main.GetSlot(stateData.nearSlotPos.x, stateData.nearSlotPos.y);

			centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;
			swapImage = FindPrefabAndInstantiate("Arrows_Swap", stateData.prefabs);
			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				if (centerSlot.y != nearSlot.y)
				{
					swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
				}
			}

			mask = CreateMask(stateData.maskPrefab, centerSlotPos, 0f, 1.0f, scale, scale, 1.0f);

			availSlots.Clear();
			foreach (var pos in stateData.availSlotsPos)
			{
				Slot slot = FieldAssistant.main.GetSlot(pos.x, pos.y);
				if (slot)
				{
					slot.GetComponent<Collider2D>().enabled = true;
					availSlots.Add(slot);
				}
			}

			popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level3_matchoffiveagain");

			AnimationAssistant.main.SwapChecker = (a, b) =>
			{
				return availSlots.Find(x => x.GetChip() == a) && availSlots.Find(x => x.GetChip() == b);
			};

			prevMoves = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMoves);

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (swapImage)
			{
				Destroy(swapImage);
			}

			foreach (var pos in stateData.availSlotsPos)
			{
				Slot slot = FieldAssistant.main.GetSlot(pos.x, pos.y);
				if (slot)
				{
					slot.GetComponent<Collider2D>().enabled = false;
				}
			}

			stateData = LoadFUEStepData("FUE_Level3d");

			yield return new WaitForSeconds(0.7f);

			// The final message centres the mask on the third stage's slot, but it enables no slot
			// and shows no arrow, so the player can only dismiss it.
			mask = CreateMask(stateData.maskPrefab, centerSlotPos, 0f, 1.0f, scale, scale, 1.0f);
			popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level3_allpowerupsexplained");

			yield return StartCoroutine(WaitUntilClick(mask, 5f));

			HidePopup(popup, 0.7f);
			HideMask(mask, 0.7f);

			yield return new WaitForSeconds(0.7f);

			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;
			// Setting SwapChecker to null removes the swap restriction for normal play.
			AnimationAssistant.main.SwapChecker = null;

			// The current tutorial is cleared before the next one is scheduled, and SaveAll(true)
			// stores both changes.
			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level3");
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level4");
			StorageController.Instance.SaveAll(true);
		}
	}
}
