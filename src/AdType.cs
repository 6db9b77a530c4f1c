/*
 * Kinds of ad a provider can show; the game uses rewarded videos only.
 */
public enum AdType
{
    RewardedVideo
}
