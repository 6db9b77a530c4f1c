/*
 * The journal's story photos, friends and historical photos, read from the "journal" settings
 * XML:
 *   <journal>
 *     <story id="s1"/> <friend id="f1"/>
 *     <historical id="h1"><fragment id="h1_1"/></historical>
 *   </journal>
 * Cut-scene steps unlock entries (an unknown or empty id is ignored, a repeated unlock changes
 * nothing); StorageController saves the unlocked ids and hands them back to ApplyProgress.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public class JournalController
{
    public const string CONFIG_PATH = "journal";

    private readonly List<JournalStoryPhoto> _storyPhotos = new List<JournalStoryPhoto>();
    private readonly List<JournalFriend> _friends = new List<JournalFriend>();
    private readonly List<JournalHistoricalPhoto> _historicalPhotos = new List<JournalHistoricalPhoto>();

    /// <summary>
    /// Clears all three lists before reading, so a second call replaces the entries instead of
    /// adding to them. When the settings asset is missing, the lists stay empty and every later
    /// unlock only logs a warning.
    /// </summary>
    public void ReadXml()
    {
        _storyPhotos.Clear();
        _friends.Clear();
        _historicalPhotos.Clear();

        TextAsset textAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);
        if (!textAsset)
        {
            Debug.Log("Problem loading journal XML");
            return;
        }

        XmlReader reader = XmlReader.Create(new MemoryStream(textAsset.bytes));
        reader.MoveToContent();
        // Holds the most recent historical element read. The reader walks every element in
        // document order, so each fragment is added to the last historical photo seen before it,
        // and a fragment that comes before any historical element is skipped.
        JournalHistoricalPhoto historical = null;
        while (reader.Read())
        {
            if (reader.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            // GetAttribute gives null when the id attribute is absent, so such an entry is still
            // added, with a null Id.
            string id = reader.GetAttribute("id");
            switch (reader.Name)
            {
                case "story":
                    _storyPhotos.Add(new JournalStoryPhoto(id));
                    break;
                case "friend":
                    _friends.Add(new JournalFriend(id));
                    break;
                case "historical":
                    historical = new JournalHistoricalPhoto(id);
                    _historicalPhotos.Add(historical);
                    break;
                case "fragment":
                    if (historical != null)
                    {
                        historical.Fragments.Add(new JournalPhotoFragment(id));
                    }
                    break;
            }
        }
        reader.Close();
    }

    /// <summary>
    /// Where is evaluated lazily, so the result reflects unlocks made after this call whenever it
    /// is enumerated.
    /// </summary>
    public IEnumerable<JournalStoryPhoto> GetUnlockedStoryPhotos()
    {
        return _storyPhotos.Where(x => x.Unlocked);
    }

    public IEnumerable<JournalFriend> GetAllJournalFriends()
    {
        // Gives back the list itself, with locked and unlocked friends alike; callers check
        // Unlocked themselves.
        return _friends;
    }

    public IEnumerable<JournalHistoricalPhoto> GetAllHistoricalPhotos()
    {
        return _historicalPhotos;
    }

    public void UnlockStoryPhoto(string photoId)
    {
        // Takes the first entry with this id, so if the XML repeats an id only the first copy can
        // be unlocked.
        JournalStoryPhoto photo = _storyPhotos.FirstOrDefault(x => x.Id == photoId);
        if (photo == null)
        {
            Debug.LogWarningFormat("Unknown story photo: {0}", photoId);
            return;
        }
        // Setting the flag again changes nothing, so repeated unlocks from cut-scenes or saved
        // progress are harmless.
        photo.Unlocked = true;
    }

    public void UnlockJournalFriend(string friendId)
    {
        JournalFriend friend = _friends.FirstOrDefault(x => x.Id == friendId);
        if (friend == null)
        {
            Debug.LogWarningFormat("Unknown journal friend: {0}", friendId);
            return;
        }
        friend.Unlocked = true;
    }

    public void UnlockHistoricalPhotoFragment(string photoId, string fragmentId)
    {
        JournalHistoricalPhoto photo = _historicalPhotos.FirstOrDefault(x => x.Id == photoId);
        // The fragment is looked up only inside the named photo, so a fragment id that belongs to
        // a different photo counts as unknown.
        JournalPhotoFragment fragment = photo != null ? photo.GetFragment(fragmentId) : null;
        if (fragment == null)
        {
            Debug.LogWarningFormat("Unknown historical photo fragment: {0}/{1}", photoId, fragmentId);
            return;
        }
        fragment.Unlocked = true;
    }

    /// <summary>Marks the saved story photos, friends and photo fragments unlocked.</summary>
    public void ApplyProgress(List<string> storyIds, List<string> friendIds, Dictionary<string, List<string>> historicalPhotoFragments)
    {
        // Must run after ReadXml, because each unlock searches the entries that ReadXml built.
        // Saved ids missing from the current XML are logged and skipped, and all three collections
        // must be non-null.
        foreach (string id in storyIds)
        {
            UnlockStoryPhoto(id);
        }
        foreach (string id in friendIds)
        {
            UnlockJournalFriend(id);
        }
        foreach (KeyValuePair<string, List<string>> pair in historicalPhotoFragments)
        {
            foreach (string fragmentId in pair.Value)
            {
                UnlockHistoricalPhotoFragment(pair.Key, fragmentId);
            }
        }
    }
}
