/*
 * Runs the level-557 tutorial in two stages. The first is a tap-to-dismiss hint on a configured
 * slot. The second runs in the background, waiting until some Mole's slot has a Bomb chip close
 * enough, and then highlights that bomb. Input, HUD buttons and the game's hints are off while
 * each hint shows, and during the second hint Mole.Pause is set as well. The first stage's scale
 * is passed to the second, and the schedule is cleared and saved only after the bomb hint is
 * dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level557FUEController : FUEController
	{
		

		public Level557FUEController()
		{
		}

		public override void StartTutor()
		{
			base.StartTutor();

			if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level557"))
				StartCoroutine(TutorRoutine());
		}

		private IEnumerator TutorRoutine()
		{
			// BLOCKS
			SessionAssistant.main.showHint = false;


			var data = LoadFUEStepData("FUE_Level557");
			DisableSlotColliders();
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
			HUDController.DisableButtons();

			// LOGIC
			Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos   = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

			var mask   = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale, 1);
			var popup  = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);

			popup.ShowTextBox(data.popupText);
			var arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.15f);

			yield return StartCoroutine(WaitUntilClick(mask, 5f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			if (arrow)
				Destroy(arrow);

			yield return new WaitForSeconds(0.7f);
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			// Runs separately, so normal play goes on until a bomb and mole come close.
			StartCoroutine(WaitBombNearMoleRoutine(scale));
		}

		private IEnumerator WaitBombNearMoleRoutine(float scale)
		{
			// BLOCKS
			var data = LoadFUEStepData("FUE_Level557a");
			
			var allMoles = FieldAssistant.main.GetCachedItems(typeof(Mole));
			Mole needMole = null; Bomb needBomb = null;
			while (true)
			{
				// Each pass first waits for Utils.WaitFor on SessionAssistant.main.CanIWait with
				// 0.3, so the board is scanned only when that check lets it through.
				yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.3f));
				foreach (Mole mole in allMoles)
				{
					// A mole whose chip has no parent slot is skipped.
					Slot slot = mole.GetChip().parentSlot ? mole.GetChip().parentSlot.slot : null;
					if (!slot) continue;
					
					// needBomb is reassigned for every mole, so after a pass with no match it is
					// null and the loop runs again.
					needBomb = FindBombInRadius(slot);
					if (needBomb)
					{
						needMole = mole;
						break;
					}
				}

				if (needBomb == null)
					yield return null;
				else
					break;
			}

			// Mole.Pause is set together with the input blocks and cleared together with them
			// after the hint.
			Mole.Pause = true;
			DisableSlotColliders();
			HUDController.DisableButtons();
			SessionAssistant.main.showHint = false;

			// LOGIC
			Slot centerSlot = needBomb.GetChip().parentSlot.slot;
			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

			var mask   = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale, 1);
			// Slots whose y is at most half of FieldAssistant.fieldHeight use the first pair of
			// popup positions; the rest use the second pair.
			bool popupOnTop = centerSlot.y <= FieldAssistant.fieldHeight/2;
			var popup  = ShowPopup(data.popupPrefab, popupOnTop ? data.popupShownPos : data.popupShownPos2,
				popupOnTop ? data.popupHidePos : data.popupHidePos2);

			popup.ShowTextBox(data.popupText);
			var arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.15f);

			yield return StartCoroutine(WaitUntilClick(mask, 5f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			if (arrow)
				Destroy(arrow);

			yield return new WaitForSeconds(0.7f);
			Mole.Pause = false;
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level557");

			StorageController.Instance.SaveAll(true);
		}

		/// <summary>
		/// Scans a 7x7 square of grid offsets around the slot, row by row, and returns the first
		/// Bomb chip whose grid distance from the slot is within that bomb's Radius plus 2. Cells
		/// outside the square are never checked, whatever the radius.
		/// </summary>
		private Bomb FindBombInRadius(Slot center)
		{
			for (int a = -3; a <= 3; ++a)
			{
				for (int b = -3; b <= 3; ++b)
				{
					Slot slot = FieldAssistant.main.GetSlot(center.x + a, center.y + b);
					if (!slot || !slot.GetChip()) continue;
					if (slot.GetChip().powerup != Chip.PowerupType.Bomb) continue;
					
					var bomb = slot.GetChip().GetComponent<Bomb>();
					// Example: a bomb at offset (3, 3) lies about 4.24 cells away. It is accepted
					// when Radius is 3 (limit 5) but not when Radius is 2 (limit 4).
					if (Vector2.Distance(new Vector2(center.x, center.y), new Vector2(slot.x, slot.y)) <= bomb.Radius + 2)
						return bomb;
				}
			}

			return null;
		}
	}
}
