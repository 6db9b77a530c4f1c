/*
 * A historical photo of the journal, put together from fragments (&lt;historical id&gt; with
 * &lt;fragment id&gt; children); it is complete once every fragment is unlocked.
 */
using System.Collections.Generic;
using System.Linq;

public class JournalHistoricalPhoto
{
    public string Id { get; private set; }
    public List<JournalPhotoFragment> Fragments { get; private set; }

    public JournalHistoricalPhoto(string id)
    {
        Id = id;
        Fragments = new List<JournalPhotoFragment>();
    }

    public IEnumerable<JournalPhotoFragment> GetUnlockedFragments()
    {
        return Fragments.Where(x => x.Unlocked);
    }

    public JournalPhotoFragment GetFragment(string fragmentId)
    {
        return Fragments.FirstOrDefault(x => x.Id == fragmentId);
    }
}
