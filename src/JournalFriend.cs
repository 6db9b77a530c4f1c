/*
 * A friend page of the journal (&lt;friend id&gt; in the journal XML), unlocked by a cut-scene step.
 */
public class JournalFriend
{
    public string Id { get; private set; }
    public bool Unlocked { get; set; }

    public JournalFriend(string id)
    {
        Id = id;
    }
}
