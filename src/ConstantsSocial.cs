/*
 * Ids of the game's entries on the social platforms: the leaderboard of reached levels.
 */
public static class ConstantsSocial
{
    public const string LEADERBOARD_LEVELS_ID_ANDROID = "leaderboard_levels";
    public const string LEADERBOARD_LEVELS_ID_IOS = "levels";
}
