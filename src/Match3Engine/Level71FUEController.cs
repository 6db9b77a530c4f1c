/*
 * Runs the level-71 tutorial: a single hint whose mask is shifted down by half a slot's on-screen
 * spacing, with an arrow placed by hand between that point and the popup. Chips at the configured
 * slots are locked against replacement until the popup has been shown for 0.8 s. Finishing clears
 * its own key and schedules the level-81 tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level71FUEController : FUEController
	{
		

		public Level71FUEController()
		{
		}

		public override void StartTutor()
		{
			base.StartTutor();

			if (GameController.Instance.FUE.IsFUEScheduled("match3_fue_level71"))
				StartCoroutine(TutorRoutine());
		}

		private IEnumerator TutorRoutine()
		{
			// BLOCKS
			SessionAssistant.main.showHint = false;



			var data = LoadFUEStepData("FUE_Level71");
			// Locking before the field is shown keeps these chips in place; chips destroyed in the
			// meantime are skipped when unlocking.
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

			// Screen y grows upward, so this moves the mask centre down by half the distance
			// between the two slots; the arrow below aims at this shifted point.
			centerSlotPos.y -= Vector3.Distance(centerSlotPos, nearSlotPos) / 2;
			var mask   = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale*2, scale, 1);
			var popup  = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);

			popup.ShowTextBox(data.popupText);
			yield return new WaitForSeconds(0.8f);
			foreach (Chip c in lockedChips)
			{
				if(c != null)
					c.lockReplace = false;
			}

			// Parented to windowsRoot and moved last among its siblings so it draws on top.
			var arrow = FindPrefabAndInstantiate("Arrow_Show", data.prefabs, UIMainController.Instance.windowsRoot);
			if (arrow)
			{
				Vector3 vec = centerSlotPos - popup.transform.position;
				arrow.transform.position = Vector3.Lerp(centerSlotPos, popup.transform.position, 0.25f);
				// Points the arrow from the popup toward the target. Example: with the popup
				// straight above the target, vec is (0, -d), Atan2 gives -90°, and adding 180
				// gives 90°. The arrow sits a quarter of the way from the target to the popup.
				arrow.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg + 180);
				arrow.GetComponent<RectTransform>().SetAsLastSibling();
			}

			yield return StartCoroutine(WaitUntilClick(mask, 5f));

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);

			if (arrow)
				Destroy(arrow);

			yield return new WaitForSeconds(0.7f);
			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

			GameController.Instance.FUE.ClearScheduledFUE("match3_fue_level71");
			GameController.Instance.FUE.ScheduleFUE("match3_fue_level81");
			StorageController.Instance.SaveAll(true);
		}
	}
}
