/*
 * Prompt that offers a rewarded ad for a given ad unit; Yes shows that unit's ad and then closes
 * the window.
 */
using TMPro;
using UnityEngine;

public class UIRewardedVideoPopup : UISimpleWindow
{
	
	private AdUnit _unit;
	
	[SerializeField]
	private string _textKey;
	[SerializeField]
	private TMP_Text _textElement;

	public void OpenWindow(AdUnit unit)
	{
		_unit = unit;
		
		// A null unit leaves the window closed, because the text needs the unit's coin amount.
		if (_unit != null)
		{
			OpenWindow();
			UpdateTextElement();
		}
    }
	
	public void OnYesButtonClick()
    {
	    Debug.Log("123");
	    MonoSingleton<GameController>.Instance.Ads.ShowAd(_unit, AdLocation.Default);
	    CloseWindow();
	}

	private void UpdateTextElement()
	{
		string text = Language.Get(_textKey, "Common");
		Debug.Log(text);
		_textElement.text = string.Format(Language.Get(_textKey, "Common"), _unit.GetCoinsAmount());
    }
}
