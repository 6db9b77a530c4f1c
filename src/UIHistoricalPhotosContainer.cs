/*
 * The journal's historical photos tab: one copy of photoTemplate per historical photo, named by
 * its id; its child objects named like the fragments are shown once those fragments are
 * unlocked, and its text counts the unlocked fragments ("2/4").
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class UIHistoricalPhotosContainer : MonoBehaviour
{
    public GameObject photoTemplate;
    public Transform photosRoot;

    private readonly Dictionary<string, GameObject> _elements = new Dictionary<string, GameObject>();

    public void Init()
    {
        photoTemplate.SetActive(false);
    }

    public void UpdateContainer()
    {
        foreach (JournalHistoricalPhoto photo in GameController.Instance.Journal.GetAllHistoricalPhotos())
        {
            GameObject element;
            if (!_elements.TryGetValue(photo.Id, out element) || element == null)
            {
                element = Instantiate(photoTemplate, photosRoot != null ? photosRoot : transform, false);
                element.name = photo.Id;
                element.SetActive(true);
                _elements[photo.Id] = element;
            }

            foreach (JournalPhotoFragment fragment in photo.Fragments)
            {
                Transform fragmentObject = element.transform.Find(fragment.Id);
                if (fragmentObject != null)
                {
                    fragmentObject.gameObject.SetActive(fragment.Unlocked);
                }
            }
            TMP_Text counter = element.GetComponentInChildren<TMP_Text>(true);
            if (counter != null)
            {
                counter.text = string.Format("{0}/{1}", photo.GetUnlockedFragments().Count(), photo.Fragments.Count);
            }
        }
    }
}
