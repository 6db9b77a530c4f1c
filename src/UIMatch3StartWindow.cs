/*
 * Start screen for a match-3 level: it shows the player's current match-3 level number when
 * opened, and when Play is clicked it starts a match-3 session through the scene loader.
 */
using UnityEngine;
using UnityEngine.UI;
using Match3Engine.Scripts;
using System.Collections.Generic;

public class UIMatch3StartWindow : UISimpleWindow
{
	public RectTransform TasksListContainer;
	public GameObject TaskElevent;
	public TMPro.TMP_Text MatchLevelCountText;
	public Button ButtonPlay;
	
	private Dictionary<string, UIMatch3TaskElement> _taskList = new Dictionary<string, UIMatch3TaskElement>();

	protected override void CreateWindow()
	{
		base.CreateWindow();
		ButtonPlay.onClick.AddListener(OnButtonPlayClick);
	}

	public override void OpenWindow()
	{
		base.OpenWindow();
		// Set again on every open, so the number includes progress made since the window was last
		// shown.
		MatchLevelCountText.text = GameController.Instance.GetMatch3Level().ToString();
	}

	private void AddTaskElement()
	{
		UIMatch3TaskElement taskElement = Instantiate(TaskElevent.gameObject).GetComponent<UIMatch3TaskElement>();
		taskElement.transform.SetParent(TasksListContainer, false);
		taskElement.SetTask("apple", "Collect apple");
	}
	
	public void OnButtonPlayClick()
	{
		SceneLoader.Instance.TryStartMatch3();
	}
}
