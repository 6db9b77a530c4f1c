/*
 * An advertising network as AdsController sees it: set up once ad units exist, asked whether an ad
 * of a type is ready, and told to show one. The network reports the view back through the Ads
 * controller (OnAdViewed, UpdateAds).
 */
public interface IAdsProvider
{
    void InitializeProvider();

    bool IsAdAvailable(AdType type);

    void ShowAdvertising(AdType type);
}
