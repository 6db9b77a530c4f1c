/*
 * Runs the level-508 tutorial in two stages. The first shows a hint on a configured slot and waits
 * for a tap. The second starts as a separate coroutine and polls until some Roller reports
 * charged, then shows a second hint on that roller's slot. While each hint is up, slot colliders,
 * HUD buttons and the game's own hints are off, and during the second hint roller crushing is
 * paused too. The scale from the first stage is passed to the second so both masks match, and the
 * schedule is cleared and saved only after the second tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level508FUEController : FUEController
	{
		

		public Level508FUEController()
		{
		}

		public override void StartTutor()
		{
			base.StartTutor();

			// The tutorial runs only while its key is scheduled; the key is cleared at the end of
			// the second stage, so a finished tutorial does not start again.
			if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level508"))
				StartCoroutine(TutorRoutine());
		}

		private IEnumerator TutorRoutine()
		{
			// BLOCKS
			SessionAssistant.main.showHint = false;


			var data = LoadFUEStepData("FUE_Level508");
			DisableSlotColliders();
			// Screen positions are taken only after the field camera reports the board shown, so
			// they match where the slots end up on screen.
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
			HUDController.DisableButtons();

			// LOGIC
			Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);

			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos   = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

			// The on-screen spacing of two configured slots feeds CalcScaleForSlot, so the mask
			// size follows the board's current screen scale.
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

			// Leaves time for the 0.6 s popup and 0.5 s mask hide animations before input is
			// handed back.
			yield return new WaitForSeconds(0.7f);
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			// Runs separately, so the player plays normally until a roller charges.
			StartCoroutine(WaitRollerChargedRoutine(scale));
		}

		private IEnumerator WaitRollerChargedRoutine(float scale)
		{
			// BLOCKS
			var data = LoadFUEStepData("FUE_Level508a");

			var allRollers = FieldAssistant.main.GetCachedItems(typeof(Roller));
			Roller chargedRoller = null;
			// Rechecks once per frame and stops at the first charged roller; with no charged
			// roller it keeps waiting.
			while (true)
			{
				foreach (Roller r in allRollers)
				{
					if (r.charged)
					{
						chargedRoller = r;
						break;
					}
				}
				if (!chargedRoller)
					yield return null;
				else
					break;
			}

			// The blocks set here are undone in the same group once the second hint is dismissed.
			Roller.PauseCrushing = true;
			DisableSlotColliders();
			HUDController.DisableButtons();
			SessionAssistant.main.showHint = false;

			// LOGIC
			Slot centerSlot = FieldAssistant.main.GetSlot(chargedRoller.slot.x, chargedRoller.slot.y);
			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);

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
			Roller.PauseCrushing = false;
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			// Cleared only here, so if the level ends before any roller charges, the tutorial
			// stays scheduled.
			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level508");

			StorageController.Instance.SaveAll(true);
		}
	}
}
