/*
 * The journal's story photos tab: one copy of photoTemplate, named by the photo id, per unlocked
 * story photo, in the journal's order.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStoryPhotosContainer : MonoBehaviour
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
        foreach (JournalStoryPhoto photo in GameController.Instance.Journal.GetUnlockedStoryPhotos())
        {
            GameObject element;
            if (_elements.TryGetValue(photo.Id, out element) && element != null)
            {
                continue;
            }
            element = Instantiate(photoTemplate, photosRoot != null ? photosRoot : transform, false);
            element.name = photo.Id;
            element.SetActive(true);
            _elements[photo.Id] = element;
        }
    }
}
