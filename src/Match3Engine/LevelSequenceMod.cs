/*
 * How LevelLoadController plays levels: one by one (None), or as a fixed run of levels such as a
 * daily challenge's list.
 */
namespace Match3Engine
{
    public enum LevelSequenceMod
    {
        None,
        DailyChallenge
    }
}
