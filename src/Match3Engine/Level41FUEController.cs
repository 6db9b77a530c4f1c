/*
 * Teaches a single swap on level 4.1. Chips on the step's listed slots are marked lockReplace, and
 * only the two slots of the taught swap accept input. When a move is counted, the chips are
 * unlocked and the guides are hidden. Input and hints are then restored, the schedule moves from
 * the level 4.1 tutorial to level 5.1, and progress is saved.
 */
using Match3Engine;
using Assets.Scripts.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Match3Engine
{
	public class Level41FUEController : FUEController
	{
		private bool inTask = false;

		public override void StartTutor()
		{
			base.StartTutor();

			if (MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_level41"))
			{
				StartCoroutine(TutorRoutine());
			}
		}

		private IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;

			FUEStepFieldState stateData = LoadFUEStepData("FUE_Level41");
			// The chips are locked before the field is shown, so lockReplace holds from the start
			// until the taught move is counted.
			var lockedChips = GetChipsFromAvailSlots(stateData.availSlotsPos);
			foreach (var chip in lockedChips)
			{
				chip.lockReplace = true;
			}

			DisableSlotColliders();

			yield return new WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);
			HUDController.DisableButtons();

			Slot centerSlot = FieldAssistant.main.GetSlot(stateData.centerSlotPos.x, stateData.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(stateData.nearSlotPos.x, stateData.nearSlotPos.y);

			Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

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
			popup.ShowTextBox(stateData.popupText);

			// Only these two colliders are enabled and no SwapChecker is set, so touch input alone
			// limits the move.
			centerSlot.GetComponent<Collider2D>().enabled = true;
			nearSlot.GetComponent<Collider2D>().enabled = true;
			int prevMovesCount = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);
			centerSlot.GetComponent<Collider2D>().enabled = false;
			nearSlot.GetComponent<Collider2D>().enabled = false;

			foreach (var chip in lockedChips)
			{
				// A chip may have been destroyed by the move, so each one is checked before it is
				// unlocked.
				if (chip)
				{
					chip.lockReplace = false;
				}
			}

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (swapImage)
			{
				Destroy(swapImage);
			}

			yield return new WaitForSeconds(0.7f);

			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			// The current tutorial is cleared, level 51 is scheduled, and the change is saved
			// immediately.
			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level41");
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level51");
			StorageController.Instance.SaveAll(true);
		}
	}
}
