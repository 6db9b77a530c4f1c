/*
 * The journal's friends tab: one copy of friendTemplate per journal friend, named by its id,
 * showing the friend's name once unlocked and its "Locked" child object while it is locked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UIJournalFriendsContainer : MonoBehaviour
{
    public GameObject friendTemplate;
    public Transform friendsRoot;

    /// <summary>
    /// One copy per friend id, so repeated updates reuse it; a copy destroyed elsewhere compares
    /// equal to null and is made again.
    /// </summary>
    private readonly Dictionary<string, GameObject> _elements = new Dictionary<string, GameObject>();

    public void Init()
    {
        // The template stays hidden so only its copies show; each copy is switched on after
        // Instantiate.
        friendTemplate.SetActive(false);
    }

    /// <summary>
    /// Safe to call again whenever friends change: it makes only missing copies but refreshes every
    /// copy's lock cover and name.
    /// </summary>
    public void UpdateContainer()
    {
        foreach (JournalFriend friend in GameController.Instance.Journal.GetAllJournalFriends())
        {
            GameObject element;
            if (!_elements.TryGetValue(friend.Id, out element) || element == null)
            {
                // Without friendsRoot, copies go under this object.
                element = Instantiate(friendTemplate, friendsRoot != null ? friendsRoot : transform, false);
                element.name = friend.Id;
                element.SetActive(true);
                _elements[friend.Id] = element;
            }

            Transform locked = element.transform.Find("Locked");
            if (locked != null)
            {
                locked.gameObject.SetActive(!friend.Unlocked);
            }
            // Whichever TMP_Text comes first in the copy's hierarchy gets the name, even an
            // inactive one.
            TMP_Text nameText = element.GetComponentInChildren<TMP_Text>(true);
            if (nameText != null)
            {
                nameText.text = friend.Unlocked
                    ? Language.Get("JournalFriends." + friend.Id + ".Name", "Journal")
                    : Language.Get("JournalFriends.Unavailable.Name", "Journal");
            }
        }
    }
}
