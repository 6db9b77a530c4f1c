/*
 * Runs the level 4 tutorial. It explains the move counter and waits for the first energy
 * collection. It then explains the energy bar and charging, and limits energy spending to chips
 * whose ids appear in the level's collection list. A parallel routine explains the pumpkin bomb
 * when one first appears. The main routine waits for a rainbow, finds a neighbour to swap with it,
 * and guides that swap. The inTask flag is shared by the two routines, so only one of their guides
 * is on screen at a time. At the end the tutorial schedule moves to level 5 and progress is saved.
 */
using Match3Engine;
using Assets.Scripts.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



namespace Match3Engine
{
	public class Level4FUEController : FUEController
	{
		/// <summary>
		/// Whichever routine finds inTask false sets it, and that routine clears it when its guide
		/// is finished.
		/// </summary>
		private bool inTask = false;

		public override void StartTutor()
		{
			base.StartTutor();

			if (MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_level4"))
			{
				StartCoroutine(TutorRoutine());
			}
		}

		private IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;

			FUEStepFieldState stateData = LoadFUEStepData("FUE_Level4");
			DisableSlotColliders();

			yield return new WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);
			HUDController.DisableButtons();

			Slot centerSlot = FieldAssistant.main.GetSlot(stateData.centerSlotPos.x, stateData.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(stateData.nearSlotPos.x, stateData.nearSlotPos.y);

			Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

			RectTransform movesRect = MonoSingleton<HUDController>.Instance.ProgressPanel.MovesCountLabel.rectTransform;
			// The label's rect centre is taken to world space and then projected through the field
			// camera, so the mask lands over the move counter; its width is twice the slot scale.
			Vector3 maskPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(movesRect.TransformPoint(movesRect.rect.center));
			UIImageMaskController mask = CreateMask(stateData.maskPrefab, maskPos, 1f, 1.0f, scale * 2, scale, 1.0f);
			UIMatch3FUEWindow popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level4_moves");
			yield return new WaitForSeconds(0.8f);
			// The arrow appears 0.8 seconds after the popup and runs from the mask towards the
			// popup.
			GameObject arrow = FindAndInstantiateArrow("Arrow_Show", stateData.prefabs, maskPos, popup.transform.position, 0.15f);

			yield return StartCoroutine(WaitUntilClick(mask, 4f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (arrow)
			{
				Destroy(arrow);
			}
			HUDController.EnableButtons();

			stateData = LoadFUEStepData("FUE_Level4a");

			yield return new WaitForSeconds(0.7f);

			// All slots are enabled so play is free until energy is collected.
			EnableSlotColliders();

			bool collectedEnergy = false;
			// The callback only raises a local flag and is removed right after the wait, so it
			// does not outlive this step.
			UnityAction<int> callback = (x) => collectedEnergy = true;
			SessionAssistant.logic.OnCollectEnergy += callback;
			yield return new WaitUntil(() => collectedEnergy);
			SessionAssistant.logic.OnCollectEnergy -= callback;

			HUDController.DisableButtons();
			// matching is raised for each energy explanation and lowered when that explanation is
			// dismissed, so the increments and decrements stay paired.
			SessionAssistant.main.matching++;

			RectTransform energyRect = MonoSingleton<HUDController>.Instance.EnergyBarSlider.rainbow;
			maskPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(energyRect.TransformPoint(energyRect.rect.center));
			mask = CreateMask(stateData.maskPrefab, maskPos, 1f, 1.0f, scale * 2, scale, 1.0f);
			popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level4_fruitmixpower");
			yield return new WaitForSeconds(0.8f);
			arrow = FindAndInstantiateArrow("Arrow_Show", stateData.prefabs, maskPos, popup.transform.position, 0.15f);

			yield return StartCoroutine(WaitUntilClick(mask, 4f));

			SessionAssistant.main.matching--;

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (arrow)
			{
				Destroy(arrow);
			}

			stateData = LoadFUEStepData("FUE_Level4b");

			yield return new WaitForSeconds(0.7f);

			SessionAssistant.main.matching++;

			mask = CreateMask(stateData.maskPrefab, maskPos, 0f, 1.0f, scale, scale, 1.0f);
			popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			popup.ShowTextBox("Level4_chargefruitmix");
			yield return StartCoroutine(WaitUntilClick(mask, 4f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			SessionAssistant.main.matching--;

			List<int> collectList = new List<int>();
			// The cast requires the level logic to be a CollectLevelLogic. Only collected items
			// with id below 6 are kept.
			foreach (var target in (SessionAssistant.logic as CollectLevelLogic).Collecting)
			{
				if (target.id < Constants.CHIP_COLORS)
				{
					collectList.Add(target.id);
				}
			}
			// While this predicate is set, energy is spent only on slots that are unlocked and
			// hold a chip whose id is in collectList. It is cleared once a rainbow has been
			// claimed.
			SessionAssistant.logic.SpentEnergyExternalPredicate = x =>
				!FieldAssistant.main.IsSlotLocked(x, false) && x.GetChip() != null &&
				collectList.Contains(x.GetChip().id);
			HUDController.EnableButtons();

			// The pumpkin guide is started without being awaited, so it runs alongside the rest of
			// this routine.
			StartCoroutine(PumkinTutorRoutine());

			stateData = LoadFUEStepData("FUE_Level4d");

			yield return new WaitForSeconds(0.7f);

			// This returns only after a rainbow exists and this routine holds inTask.
			yield return StartCoroutine(WaitActualRainbowRoutine());

			DisableSlotColliders();
			SessionAssistant.logic.SpentEnergyExternalPredicate = null;

			Rainbow rainbow = GetRainbowPowerup();
			centerSlot = rainbow.GetChip().parentSlot.slot;

			Vector3 powerupScreenPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

			// The first pass picks, in straightSides order, the first unlocked neighbour whose
			// chip id is in collectList. If none qualifies, the second pass accepts any unlocked
			// neighbour that holds a chip.
			foreach (var side in Utils.straightSides)
			{
				nearSlot = centerSlot[side];
				if (nearSlot != null && !FieldAssistant.main.IsSlotLocked(nearSlot, false) && nearSlot.GetChip() && collectList.Contains(nearSlot.GetChip().id))
				{
					break;
				}
				else
				{
					nearSlot = null;
				}
			}
			if (nearSlot == null)
			{
				foreach (var side in Utils.straightSides)
				{
					nearSlot = centerSlot[side];
					if (nearSlot != null && !FieldAssistant.main.IsSlotLocked(nearSlot, false) && nearSlot.GetChip())
					{
						break;
					}
					else
					{
						nearSlot = null;
					}
				}
			}

			HUDController.DisableButtons();
			centerSlot.GetComponent<Collider2D>().enabled = true;
			nearSlot.GetComponent<Collider2D>().enabled = true;
			centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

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

			// flipXY is set for a swap within the same row, and mirrorY follows the swap
			// direction. For example, with centre x 3 and neighbour x 4 in the same row, both
			// flipXY and mirrorY become true.
			mask = CreateMask(stateData.maskPrefab, powerupScreenPos, 1f, 1.0f, 2, scale, 1.0f);
			mask.flipXY = nearSlot.y == centerSlot.y;
			if (mask.flipXY)
			{
				mask.mirrorY = nearSlot.x > centerSlot.x;
			}
			else
			{
				mask.mirrorY = nearSlot.y > centerSlot.y;
			}
			mask.ApplyParams();

			// A rainbow in the lower half of the field gets the alternate popup positions, so the
			// popup does not sit over it.
			if (centerSlot.y < FieldAssistant.fieldHeight / 2)
			{
				popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos2, stateData.popupHidePos2);
			}
			else
			{
				popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			}
			popup.ShowTextBox("Level4_fruitmixuse");
			int prevMovesCount = SessionAssistant.MovesCount;
			yield return new WaitWhile(() => SessionAssistant.MovesCount == prevMovesCount);
			centerSlot.GetComponent<Collider2D>().enabled = false;
			nearSlot.GetComponent<Collider2D>().enabled = false;

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (swapImage)
			{
				Destroy(swapImage);
			}
			yield return new WaitForSeconds(0.7f);

			// inTask is released so a pending pumpkin guide can run.
			inTask = false;
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level4");
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level5");
			StorageController.Instance.SaveAll(true);
		}

		/// <summary>
		/// The loop waits until a pumpkin exists, CanIWait is true, play is active and inTask is
		/// free. Each check starts over after play resumes, and after inTask is released the loop
		/// waits one more frame before checking again. Claiming inTask happens in the same step as
		/// the final check, which looks for the pumpkin again, since it may have been used or
		/// exploded while the field settled.
		/// </summary>
		private IEnumerator PumkinTutorRoutine()
		{
			FUEStepFieldState stateData = LoadFUEStepData("FUE_Level4c");

			yield return new WaitForSeconds(0.7f);

			while (true)
			{
				if (!GetPumpkinPowerup())
				{
					yield return new WaitUntil(() => GetPumpkinPowerup());
				}

				yield return new WaitUntil(() => SessionAssistant.main.CanIWait());
				if (!SessionAssistant.main.isPlaying)
				{
					yield return new WaitUntil(() => SessionAssistant.main.isPlaying);
					continue;
				}

				if (inTask)
				{
					yield return new WaitWhile(() => inTask);
					yield return 0;
				}
				else if (GetPumpkinPowerup())
				{
					inTask = true;
					break;
				}
			}

			DisableSlotColliders();

			Bomb pumpkin = GetPumpkinPowerup();
			Vector3 powerupScreenPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(pumpkin.transform.position);

			// The mask is centred on the pumpkin's own world position.
			UIImageMaskController mask = CreateMask(stateData.maskPrefab, powerupScreenPos, 1f, 1.0f, 2, 0.8f, 1.0f);
			var slot = pumpkin.GetChip().parentSlot.slot;

			UIMatch3FUEWindow popup;
			// A missing slot falls back to the default popup positions.
			if (slot && slot.y < FieldAssistant.fieldHeight / 2)
			{
				popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos2, stateData.popupHidePos2);
			}
			else
			{
				popup = ShowPopup(stateData.popupPrefab, stateData.popupShownPos, stateData.popupHidePos);
			}
			popup.ShowTextBox("Level4_pumpkinpowerup");

			yield return StartCoroutine(WaitUntilClick(mask, 5f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			yield return new WaitForSeconds(0.7f);

			EnableSlotColliders();

			// Releasing inTask lets the rainbow routine claim the screen.
			inTask = false;
		}

		/// <summary>
		/// This follows the same claim pattern as the pumpkin loop but skips the CanIWait and
		/// isPlaying checks, and it leaves inTask set for the caller.
		/// </summary>
		private IEnumerator WaitActualRainbowRoutine()
		{
			while (true)
			{
				if (!GetRainbowPowerup())
				{
					yield return new WaitUntil(() => GetRainbowPowerup());
				}

				if (inTask)
				{
					yield return new WaitWhile(() => inTask);
					yield return 0;
				}
				else
					break;
			}

			inTask = true;
		}

		private Bomb GetPumpkinPowerup()
		{
			// The first bomb with Radius 2 and a chip whose id is 23 is returned. Callers test the
			// result as a bool, and null means there is none yet.
			foreach (var bomb in FieldAssistant.main.allBombs)
			{
				if (bomb && bomb.Radius == 2 && bomb.GetChip() && bomb.GetChip().id == 23)
				{
					return bomb;
				}
			}
			return null;
		}

		private Rainbow GetRainbowPowerup()
		{
			foreach (var rainbow in FieldAssistant.main.allRainbows)
			{
				// Only a rainbow whose chip has a parentSlot is returned, because the caller reads
				// parentSlot.slot to find its board position.
				if (rainbow && rainbow.GetChip() && rainbow.GetChip().parentSlot)
				{
					return rainbow;
				}
			}
			return null;
		}
	}
}
