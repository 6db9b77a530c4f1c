/*
 * One fragment of a historical photo in the journal (&lt;fragment id&gt;).
 */
public class JournalPhotoFragment
{
    public string Id { get; private set; }
    public bool Unlocked { get; set; }

    public JournalPhotoFragment(string id)
    {
        Id = id;
    }
}
