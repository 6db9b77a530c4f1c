/*
 * A story photo of the journal (&lt;story id&gt; in the journal XML), unlocked by a cut-scene step.
 */
public class JournalStoryPhoto
{
    public string Id { get; private set; }
    public bool Unlocked { get; set; }

    public JournalStoryPhoto(string id)
    {
        Id = id;
    }
}
