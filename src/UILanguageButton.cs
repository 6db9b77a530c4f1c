/*
 * Language toggle in the settings list. Its GameObject name is the language key, which is sent to
 * the settings window to switch language and is also used to look up the toggle's own label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILanguageButton : MonoBehaviour, ILocalize 
{
	public TextMeshProUGUI TextAct;
	public TextMeshProUGUI TextNonAct;
	public Toggle ToggleBtn;

	[HideInInspector]
	public UISettingsWindow SettingsWindow;
	private string languageName;

	private void Start()
	{
		languageName = gameObject.name;
	}

	public void AddListener()
	{
		ToggleBtn.onValueChanged.AddListener(OnThisButtonClick);
	}

	public void OnDestroy()
	{
		ToggleBtn.onValueChanged.RemoveAllListeners();
	}

	private void OnThisButtonClick(bool isOn)
	{
		// Only a toggle being switched on triggers a language change.
		if (isOn)
		{
			SettingsWindow.OnSwitchLanguage(languageName);
		}
	}

	private void Update()
	{
	}

	public void OnLanguageSwitch()
	{
		TextAct.text = Language.Get(languageName, "Common");
		TextNonAct.text = Language.Get(languageName, "Common");
	}
}
