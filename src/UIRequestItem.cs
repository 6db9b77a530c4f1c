/*
 * One row of the Facebook messages list: a friend's life request or gift (RequestInfo), showing
 * the sender and how many arrived. Its button hands the row to the entry's OnItemClick, which
 * accepts the gift or answers the request.
 */
using TMPro;
using UnityEngine;

public class UIRequestItem : UIObject<RequestInfo>
{
    [SerializeField]
    private TMP_Text _senderText;
    [SerializeField]
    private TMP_Text _countText;

    protected override void OnOriginSet()
    {
        _senderText.text = Origin.Sender.Id;
        _countText.text = Origin.Count.ToString();
    }

    public void OnButtonClick()
    {
        if (Origin.OnItemClick != null)
        {
            Origin.OnItemClick(this);
        }
    }
}
