/*
 * Sends game events to the analytics backend through MohicanAnalytics, to Facebook app events, to
 * the AppsFlyerAnalytics component on the same object, and to WebglGoogleAnalytics. Start must run
 * first: it turns analytics on only when settings exist for the fixed "android" platform id, and
 * it fetches the AppsFlyer component. With analytics off, nearly every Track method returns
 * without sending anything. TrackGameEnter opens a backend account, with the Facebook token when
 * logged in and anonymously otherwise. Its success callback marks the account as created, reports
 * the user active, and sends the Facebook connect and any stored push token that had to wait for
 * the account.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AnalyticsController : MonoSingleton<AnalyticsController>
{
    private WebglGoogleAnalytics _webglGA = new WebglGoogleAnalytics();

    [SerializeField]
    private int _clientVersion = 1;
    
    [SerializeField]
    private int _gameId = 2;

    private AppsFlyerAnalytics _appsFlyerAnalytics;

	private bool _isPNTokenSet;
	private string _pnToken;
    private bool _isAnalyticsEnabled;
    private bool _isAccountCreated;

	public enum PnType
	{
		GCM = 1,
		IPHONE = 2
	}

	/// <summary>
	/// Keeps the controller alive across scene loads. The Facebook login and logout hooks are
	/// attached only when platform settings were found; without them, those events are not tracked.
	/// </summary>
	void Start()
    {
        DontDestroyOnLoad(gameObject);
        
        AnalyticsSettings.PlatformSettings analyticsSettings = ResourceManager.GetAnalyticsSettings().GetPlatformSettings(GetPlatformId());
        
        if (analyticsSettings != null)
        {
            MohicanAnalytics.Instance.SERVER_PATH = ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl;
            MohicanAnalytics.Instance.GAME_ID = analyticsSettings.gameId;
            _isAnalyticsEnabled = true;

            // Tracking Facebook Login/Logout events
            FacebookActions.OnFbLogin += TrackFacebookConnect;
            FacebookActions.OnFbLogout += TrackFacebookDisconnect;
        }

		// Level completions and in-app purchases both call into this component, so it must sit on
		// the same GameObject.
		_appsFlyerAnalytics = GetComponent<AppsFlyerAnalytics>();
    }

    #region "Mohican events"

    /// <summary>
    /// Only the _isAccountCreated guard applies here, not the enabled check; once an account
    /// exists, further calls return at once.
    /// </summary>
    public void TrackGameEnter()
    {
        if (_isAccountCreated)
        {
            return;
        }
        
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            MohicanAnalytics.Instance.SocialLogin(MohicanAnalytics.SnType.FACEBOOK, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, OnSocialLogin);
        }
        else
        {
            MohicanAnalytics.Instance.CreateAccount(OnAccountCreate);
        }

         _webglGA.TrackEvent("Game", "Play");
    }

    public void UpdateUserInfo()
    {
        if (AnalyticsIsDisabled()) { return; }

        int currentHearts = MonoSingleton<StorageController>.Instance.Progress.Hearts;
        int currentCoins = MonoSingleton<StorageController>.Instance.Progress.Coins;
        MohicanAnalytics.Instance.UpdateUserInfo(string.Empty, string.Empty, string.Empty, 0, currentHearts, currentCoins, 0, 0, RequestCallback);
    }

    public void TrackLevelStart(int levelId)
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnLevelStart(levelId, RequestCallback);
    }

    public void TrackLevelCompleted(int levelId, int movesLeft, int durationSeconds, int tries)
    {
        if (AnalyticsIsDisabled()) { return; }

        // A completed level is also logged as a Facebook app event, with the level number as
        // fb_level.
        var eventParameters = new Dictionary<string, object> { { "fb_level", levelId } };
        Facebook.Unity.FB.LogAppEvent("fb_mobile_level_achieved", null, eventParameters);

        MohicanAnalytics.Instance.OnLevelEnd(levelId, true, movesLeft, durationSeconds, tries, 0, false, RequestCallback);
		// AppsFlyerAnalytics filters this call itself and reports only certain level numbers.
		_appsFlyerAnalytics.TrackLevelAchieved(levelId);
    }

    public void TrackLevelFailed(int levelId, int durationSeconds, int tries, bool isNearWin)
    {
        if (AnalyticsIsDisabled()) { return; }

        // A failed level always reports 0 moves left; the near-win flag comes straight from the
        // caller.
        MohicanAnalytics.Instance.OnLevelEnd(levelId, false, 0, durationSeconds, tries, 0, isNearWin, RequestCallback);
    }

    public void TrackUsePowerUp(BoosterType boosterType, int boostersCountBefore)
    {
        TrackItemUsed("Booster." + boosterType.ToString(), boostersCountBefore);
    }

    /// <summary>
    /// A refill is logged both as a purchase and as the use of one item; package index 2 gives the
    /// item name "TurnsRefill.2".
    /// </summary>
    public void TrackUseTurnsRefill(int packageIndex, float price)
    {
        string itemName = "TurnsRefill." + packageIndex.ToString();
        TrackItemPurchases(itemName, price);
        TrackItemUsed(itemName, 1);
    }

    public void TrackUseReturnLizard(float price)
    {
        string itemName = "ReturnLizard";
        TrackItemPurchases(itemName, price);
        TrackItemUsed(itemName, 1);
    }

    /// <summary>
    /// Every item event carries the current match-3 level from GameController.
    /// </summary>
    public void TrackItemUsed(string itemName, int beforeUsingCount = 1)
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnItemUsed(itemName, GetLevelId(), beforeUsingCount, RequestCallback);
    }

    public void TrackQuestCompleted(string questId)
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnQuestCompleted(questId, RequestCallback);
    }

    public void TrackBuildingSpeedUp(string questId, int timeTotal, int timeWhenSpeedUpHappened, int coinsSpent)
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnBuildUpSpeed(questId, timeTotal, timeWhenSpeedUpHappened, coinsSpent, RequestCallback);
    }

    public void TrackBuildingCustomized(string buildingId, string skinId)
    {
        if (AnalyticsIsDisabled()) { return ; }

        MohicanAnalytics.Instance.OnBuildingCustomized(buildingId, skinId, RequestCallback);
    }

    public void TrackBuyPowerUp(BoosterType boosterType, int boosterPrice, bool fromMatch3 = false)
    {
        TrackItemPurchases("Booster." + boosterType.ToString(), boosterPrice);
    }

    public void TrackLivesRefillForCoins(int refillPrice)
    {
        TrackItemPurchases("LivesRefill", refillPrice);
    }

    public void TrackSpecialOfferPurchase(GameSpecialOffer specialOffer)
    {
    }

    public void TrackIAP(Product product, float usdPrice)
    {
        // AppsFlyer is notified below even when the backend is disabled.
        if (!AnalyticsIsDisabled())
        {
	        var receipt = product.receipt;
	        GoogleReceipt googleReceipt = null;
	        // If the receipt fails to parse, the error is logged and the purchase still goes to
	        // the backend, with an empty payload and marked as not a test purchase.
	        try
	        {
		        googleReceipt = new GoogleReceipt(receipt);
	        }
	        catch (System.Exception ex)
	        {
		        Debug.LogError("TrackAndroidPurchase parse receipt error: " + ex);
	        }

	        // The payload is escaped so it can sit inside a JSON string in the request.
	        var payload = null != googleReceipt ? SimpleJSON.JSONNode.Escape(googleReceipt.Payload) : string.Empty;
	        var isTestPurchase = googleReceipt != null && googleReceipt.IsTestPurchase();
	        Debug.Log("IS TEST PURCHASE: " + isTestPurchase);
	        MohicanAnalytics.Instance.OnItemPurchasedWithValidation(MohicanAnalytics.SNTypeEnum.MOBILE_ANDROID, isTestPurchase,
		        payload, product.definition.id, usdPrice, GetLevelId(), RequestCallback);
        }

        _appsFlyerAnalytics.TrackPurchase(product);
    }

    public void TrackItemPurchases(string itemName, float itemPrice, bool useRealMoney = false, int coinsAfterBuy = 0)
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnItemPurchased(itemName, itemPrice, GetLevelId(), useRealMoney, coinsAfterBuy, RequestCallback);
    }

    public void TrackFBPurchase(string itemName, string receipt, float itemPrice, bool testing)
    {
        if(AnalyticsIsDisabled()) { return; }
        MohicanAnalytics.Instance.OnItemPurchasedWithValidation(MohicanAnalytics.SNTypeEnum.FACEBOOK, testing, receipt, itemName, itemPrice, GetLevelId(), null);
    }

    public void TrackFacebookConnect(bool sucess)
    {
        if (AnalyticsIsDisabled()) { return; }

        // No connect is sent here before the account exists; OnAccountCreate sends it later if the
        // player is still logged in to Facebook.
        if(sucess && _isAccountCreated)
        {
            MohicanAnalytics.Instance.OnUserSNConnect(MohicanAnalytics.SNTypeEnum.FACEBOOK, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, RequestCallback);
        }
    }

    public void TrackFacebookDisconnect()
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnUserSNDisconnect(RequestCallback);
    }

    public void TrackFriendsInvite()
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnUserInviteFriends(RequestCallback);
    }

    public void TrackRequestHearts(int frinedsAmount)
    {
        if (AnalyticsIsDisabled()) { return; }

        MohicanAnalytics.Instance.OnUserLivesAction(false, frinedsAmount, RequestCallback);
    }

    public void TrackSendHearts(int frinedsAmount, bool byRequest)
    {
        if (AnalyticsIsDisabled()) { return; }

        // Answering a friend's request reports a reaction. Sending lives unasked reports a lives
        // action with true, and TrackRequestHearts uses the same call with false.
        if(byRequest)
        {
            MohicanAnalytics.Instance.OnUserLivesReaction(RequestCallback);
        }
        else
        {
            MohicanAnalytics.Instance.OnUserLivesAction(true, frinedsAmount, RequestCallback);
        }
    }

    #endregion

    #region Callbacks

    private void OnUpdateRequired()
    {
        Debug.Log("Update required!");
    }

    private void OnSocialLogin(WWW www)
    {
        // A failed response is ignored, so _isAccountCreated stays false and the next
        // TrackGameEnter tries again.
        if (www.error == null)
        {
            OnAccountCreate(true);
        }
    }

    private void OnAccountCreate(WWW www)
    {
        if (www.error == null)
        {
            OnAccountCreate(false);
        }
    }

    /// <param name="withSocialLogin"> If we created account with social login additional TrackFacebookConnect is not needed </param>
    private void OnAccountCreate(bool withSocialLogin)
    {
        // Returns early if both the social and the plain account callbacks arrive, so the
        // active-user event and its follow-ups are sent only once.
        if(_isAccountCreated)
        {
            return;
        }

        _isAccountCreated = true;

        MohicanAnalytics.Instance.OnUserActive(RequestCallback);
        
        if (!withSocialLogin && Facebook.Unity.FB.IsLoggedIn)
        {
            TrackFacebookConnect(true);
        }

		if (!string.IsNullOrEmpty(_pnToken))
		{
			TrackPNToken(_pnToken);
		}
    }

    #endregion

	public void TrackPNToken(string token)
	{
		if (AnalyticsIsDisabled()) { return; }

		Debug.Log("Received Registration Token");
		// A token that arrives before the account waits for it; OnAccountCreate sends it.
		_pnToken = token;
		if (!_isAccountCreated) { return; }
		_isPNTokenSet = true;
		MohicanAnalytics.Instance.SetUserPnToken(token, RequestCallback);
	}

    private bool AnalyticsIsDisabled()
    {
        return !_isAnalyticsEnabled;
    }

    private int GetLevelId()
    {
        return GameController.Instance.GetMatch3Level();
    }

    private string GetPlatformId()
    {
        return "android";
    }

    private void RequestCallback(WWW www)
    {
        // An empty response body counts as a failure and is logged as an error with the WWW error
        // text. Anything else counts as success and is logged only in debug mode.
        if (!string.IsNullOrEmpty(www.text))
        {
            if (ResourceManager.GetGeneralSettings().DebugMode) Debug.Log("AnalyticsController::RequestCallback " + www.text);
        }
        else
        {
            Debug.LogError("AnalyticsController::RequestCallback error " + www.error);
        }
    }
}
