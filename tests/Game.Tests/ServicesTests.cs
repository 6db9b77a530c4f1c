/*
 * Exercises rewarded video, purchases and special offers against a local test server. StartGarden
 * taps Play and waits until the ad controller offers an ad for the default location. ServerData
 * copies the default server data into a fresh temp folder with a chosen payments.json, and
 * Requests counts the POST calls the server logged for each API method. Tests drive the UI through
 * Taps.Apply strings that name a window path and a handler. They answer canvas pay calls ahead of
 * time with FB.Canvas.AnswerNextPayWith, so a purchase tapped without an answer goes unpaid. Coin,
 * booster and history totals then show what each flow granted.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Facebook.Unity;
using SimpleJSON;
using Start;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Rewarded video (J29), purchases (J30) and special offers (J31), from the garden's start.</summary>
public class ServicesTests
{
    /// <summary>
    /// A completed pay answer. It is queued with AnswerNextPayWith before the tap it is meant to
    /// answer.
    /// </summary>
    private const string Paid = "{\"response\":{\"status\":\"completed\"}}";

    private static string Payment(string id, string key, string status = "completed")
    {
        // Builds one entry of payments.json. The product key is carried as the file name of the
        // item's product link, and status defaults to completed; "refunded" is used for a payment
        // that must grant nothing.
        return "{\"status\":\"" + status + "\",\"id\":\"" + id + "\",\"test\":0,\"items\":[{\"product\":\"http://127.0.0.1:5180/fb/" + key + ".html\",\"quantity\":1}]}";
    }

    /// <summary>The start's server data, with the payments a test's own call made.</summary>
    private static string ServerData(params string[] payments)
    {
        // A new GUID folder per call keeps tests from sharing or overwriting each other's server
        // data.
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(Host.DefaultServerDataPath()))
        {
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }
        // With no payments this writes "[]".
        File.WriteAllText(Path.Combine(folder, "payments.json"), "[" + string.Join(",", payments) + "]");
        return folder;
    }

    private static GameController StartGarden(GameRun run)
    {
        Taps.Apply("SceneLoader StartGame");
        // Waits until an ad is available, not merely until the controller exists, because the Ads
        // object can still be null after the controller appears. The limit of 5000 is larger than
        // the default.
        Assert.True(run.RunUntil(() => GameController.HasInstance && GameController.Instance.Ads != null
            && GameController.Instance.Ads.IsAdAvailable(AdLocation.Default), 5000));
        return GameController.Instance;
    }

    private static GameObject Child(string window, string name)
    {
        // Find resolves the name as a child path under the window's transform.
        return UIMainController.Instance.GetWindow(window).transform.Find(name).gameObject;
    }

    private static int Requests(string method)
    {
        // Matches on the request-line prefix with a trailing space. "payments.check" therefore
        // counts only that method, not a longer method name that starts the same way.
        return Host.Server.Requests.Count(x => x.StartsWith("POST /api/" + method + " "));
    }

    [Fact]
    public void GardenAdButtonShowsARewardedVideoThatPaysItsUnitUntilTheCap()
    {
        using (var run = new GameRun())
        {
            GameController game = StartGarden(run);
            GameObject watchAd = Child("GameUI", "_watchAdElement");
            var popup = UIMainController.Instance.GetWindow<UIRewardedVideoPopup>("RewardedVideo");
            Assert.True(watchAd.activeSelf);

            // Two views pay 50 coins each, so the totals checked are 50 and then 100.
            for (int view = 1; view <= 2; view++)
            {
                Taps.Apply("UIRoot/GameUI OnAdsButtonClick");
                Assert.True(popup.IsWindowOpen());
                Assert.Equal("Watch a video and get 50 coins!", Child("RewardedVideo", "_textElement").GetComponent<TMP_Text>().text);
                Taps.Apply("UIRoot/RewardedVideo OnYesButtonClick");
                // The reward arrives some frames after the yes button, hence the wait rather than
                // an immediate check.
                Assert.True(run.RunUntil(() => game.GetCoins() == 50 * view, 50));
            }

            // The daily unit's cap is 2: the windows were told, and the button opens nothing more.
            Player.RunFrames(2);
            Assert.False(watchAd.activeSelf);
            Taps.Apply("UIRoot/GameUI OnAdsButtonClick");
            Assert.False(popup.IsWindowOpen());
            // Still 100 coins: the third tap granted nothing.
            Assert.Equal(100, game.GetCoins());
        }
    }

    [Fact]
    public void TheNoLivesAdStartsTheLevelOnceItsLifeHasArrived()
    {
        using (var run = new GameRun())
        {
            GameController game = StartGarden(run);
            // Removes hearts until TrySubstractHeart returns false, leaving none.
            while (game.TrySubstractHeart()) { }
            Taps.Apply("UIRoot/GameUI OnStartMatch3ButtonClick");
            Taps.Apply("UIRoot/TasksForLevel OnPlayButtonClick");
            Taps.Apply("UIRoot/GetMoreLives OnAdButtonClick");
            Assert.True(run.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Match3Scene"));
            // The ad brings exactly one heart, and that heart starts the level.
            Assert.Equal(1, game.GetHearts());
        }
    }

    [Fact]
    public void AdUnitsAreOfferedByPurchaseHistory()
    {
        using (var run = new GameRun())
        {
            GameController game = StartGarden(run);
            AdUnit unit;
            // The out overload reports which unit would be shown; the returned bool is not needed
            // here.
            game.Ads.IsAdAvailable(AdLocation.Default, out unit);
            Assert.Equal("daily_coins", unit.Id);

            // A spender of at least $1 is offered the boosters unit first, once.
            StorageController.Instance.IAPHistory.AddNewPurchase("coins_pack_1", 0.99f, 0);
            // A single 0.99 purchase is already enough to put spender_boosts first.
            game.Ads.IsAdAvailable(AdLocation.Default, out unit);
            Assert.Equal("spender_boosts", unit.Id);
            game.Ads.ShowAd(unit, AdLocation.Default);
            // One view of the boosters unit grants one hammer and one lightning.
            Assert.True(run.RunUntil(() => game.GetBoosterCount(BoosterType.Hammer) == 1, 50));
            Assert.Equal(1, game.GetBoosterCount(BoosterType.Lightning));
            game.Ads.IsAdAvailable(AdLocation.Default, out unit);
            // After one view the default unit is daily_coins again, so the spender unit is offered
            // only once.
            Assert.Equal("daily_coins", unit.Id);
        }
    }

    [Fact]
    public void AUnitWhoseRewardIsUnknownIsPassedOverForTheNextOne()
    {
        string data = ServerData();
        // The first unit's reward type is gems and the second unit pays 50 coins. The coins
        // landing shows the gems unit was skipped.
        File.WriteAllText(Path.Combine(data, "ads.json"), "[{\"id\":\"gems\",\"always\":{\"reward\":{\"type\":\"gems\"}}},{\"id\":\"coins\",\"always\":{\"reward\":{\"type\":\"coins\",\"coins\":50}}}]");
        using (var run = new GameRun(serverData: data))
        {
            GameController game = StartGarden(run);
            Taps.Apply("UIRoot/GameUI OnAdsButtonClick");
            Taps.Apply("UIRoot/RewardedVideo OnYesButtonClick");
            Assert.True(run.RunUntil(() => game.GetCoins() == 50, 50));
        }
    }

    [Fact]
    public void CompletedPaymentsAreGrantedOnceAndConsumedOnTheServer()
    {
        // Four payments, the third of them refunded.
        string data = ServerData(Payment("pay-1", "coins_pack_2"), Payment("pay-2", "offer_pack_1"), Payment("pay-3", "coins_pack_3", "refunded"), Payment("pay-4", "offer_starter"));
        using (var run = new GameRun(serverData: data))
        {
            GameController game = StartGarden(run);
            // A single consume call covers every payment granted at start.
            Assert.True(run.RunUntil(() => Requests("payments.consume") == 1, 200));
            // 600 for the coins pack, 300 and 500 for the offer packs; the refunded payment grants nothing.
            Assert.Equal(1400, game.GetCoins());
            IAPHistory history = StorageController.Instance.IAPHistory;
            // History keys are the granted items' ids, not the payment product keys: the two offer
            // payments appear as starter_pack and weekend_small. The keys are sorted before
            // comparing.
            Assert.Equal(new[] { "coins_pack_2", "starter_pack", "weekend_small" }, history.GetItems().Select(x => x.ProductKey).OrderBy(x => x));
            // The spent total is reported rounded up to whole units.
            Assert.Equal(9, history.GetTotalMoneySpentCeil());

            // An unknown product is refused; an unpaid purchase thanks nobody; a paid one does, and
            // the payment check after it no longer lists the consumed payments.
            Taps.Apply("UIRoot/GameUI OnCoinsButtonClick");
            // coins_pack_9 is the unknown product. The next tap is unanswered and so unpaid;
            // neither opens the GameInfo window.
            Taps.Apply("UIRoot/BankPopup OnBuyButtonClick coins_pack_9");
            Taps.Apply("UIRoot/BankPopup OnBuyButtonClick coins_pack_1");
            Assert.False(UIMainController.Instance.GetWindow("GameInfo").IsWindowOpen());
            FB.Canvas.AnswerNextPayWith(Paid);
            Taps.Apply("UIRoot/BankPopup OnBuyButtonClick coins_pack_1");
            Assert.Equal("Thank you for your purchase!", UIMainController.Instance.GetWindow<UIGameInfoWindow>("GameInfo").textElement.text);
            // The paid purchase triggers payment checks until three have been logged.
            Assert.True(run.RunUntil(() => Requests("payments.check") == 3, 500));
            Player.RunFrames(5);
            Assert.Equal(1400, game.GetCoins());
            // Coins stay at 1400 and no second consume call is made, so payments already consumed
            // are neither granted nor consumed again.
            Assert.Equal(1, Requests("payments.consume"));
        }
    }

    [Fact]
    public void LegacyFacebookPaymentGrantsOnlyAPaidAnswerAndSavesTheMoney()
    {
        using (var run = new GameRun())
        {
            GameController game = StartGarden(run);
            // The product's only reward is 100 coins.
            var item = new ProductItem(JSONNode.Parse("{\"key\":\"coins_pack_1\",\"price\":\"0.99\",\"rewards\":[{\"id\":\"Coins\",\"amount\":\"100\"}]}"));
            // The first call has no queued answer and grants nothing; the second is answered Paid
            // and grants the 100.
            FbPayments.BuyProduct(item);
            FB.Canvas.AnswerNextPayWith(Paid);
            FbPayments.BuyProduct(item);
            Assert.Equal(100, game.GetCoins());
            Assert.True(run.RunUntil(() => Requests("money.save") == 1, 200));
            // The money.save body names the product that was bought.
            Assert.Contains("\"product\":\"coins_pack_1\"", Host.Server.Requests.Last(x => x.Contains("money.save")));
        }
    }

    [Fact]
    public void CoinOfferWithoutEnoughCoinsOpensTheBankThenSellsOnceCoinsSuffice()
    {
        // Paying for all three payment offers at start sells them out.
        using (var run = new GameRun(serverData: ServerData(Payment("pay-1", "offer_pack_1"), Payment("pay-2", "offer_pack_2"), Payment("pay-3", "offer_starter"))))
        {
            GameController game = StartGarden(run);
            // The group offer and the starter pack are sold out: the coin offer, last in the data, is left.
            Assert.True(run.RunUntil(() => Requests("payments.consume") == 1, 200));
            // Spending every coin leaves 0, less than the offer's price.
            game.TrySpendCoins(game.GetCoins());
            var panel = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").notificationsPanel;
            var popup = UIMainController.Instance.GetWindow<UISpecialOfferPopup>("SpecialOfferPopup");
            Assert.True(panel.specialOfferElement.activeSelf);

            Taps.Apply("UIRoot/GameUI/notificationsPanel OnSpecialOfferElementClick");
            Assert.Equal("hammers_for_coins", popup.Offer.Id);
            Assert.Equal("100", Child("SpecialOfferPopup", "_newPriceText").GetComponent<TMP_Text>().text);
            // Without enough coins the buy button opens the bank. Closing the bank returns to the
            // offer popup, still open.
            Taps.Apply("UIRoot/SpecialOfferPopup OnBuyButtonClick");
            Assert.True(UIMainController.Instance.GetWindow("BankPopup").IsWindowOpen());
            Taps.Apply("UIRoot/BankPopup OnCloseButtonClick");
            Assert.True(popup.IsWindowOpen());

            game.AddRewardCoins(120);
            Taps.Apply("UIRoot/SpecialOfferPopup OnBuyButtonClick");
            // 120 coins minus the price of 100 leaves 20.
            Assert.Equal(20, game.GetCoins());
            Assert.Equal(2 + 3, game.GetBoosterCount(BoosterType.Hammer));
            // A completed sale marks the offer as viewed in the purchase history.
            Assert.True(StorageController.Instance.IAPHistory.IsOfferViewed(popup.Offer));
        }
    }

    [Fact]
    public void GroupOfferSellsEachPackOnceAndIsOfferedUntilAllAreSoldOut()
    {
        // One of the two packs is already paid for at start.
        string data = ServerData(Payment("pay-1", "offer_pack_1"));
        using (var run = new GameRun(serverData: data))
        {
            GameController game = StartGarden(run);
            Assert.True(run.RunUntil(() => Requests("payments.consume") == 1, 200));
            var popup = UIMainController.Instance.GetWindow<UISpecialOfferPopup>("SpecialOfferPopup");
            Taps.Apply("UIRoot/GameUI/notificationsPanel OnSpecialOfferElementClick");
            Assert.True(popup.Offer.IsTimedOffer());
            var elements = UIMainController.Instance.GetWindow("SpecialOfferPopup").GetComponentsInChildren<UISpecialOfferElement>(false);
            Assert.Equal(new[] { "weekend_small", "weekend_big" }, elements.Select(x => x.MiniPack.Id));
            // Packs are listed in data order, and only the first carries the sold-out mark.
            Assert.Equal(new[] { true, false }, elements.Select(x => x.transform.Find("_soldOutMark").gameObject.activeSelf));

            // The sold-out pack is not bought again; the other one is paid and then listed by the server.
            FB.Canvas.AnswerNextPayWith(Paid);
            // The single Paid answer is queued before both clicks. The sold-out pack buys nothing,
            // so the answer is still there for the second pack.
            elements[0].OnBuyButtonClick();
            elements[1].OnBuyButtonClick();
            Assert.True(UIMainController.Instance.GetWindow("GameInfo").IsWindowOpen());
            // Rewriting payments.json makes the server list the new payment, which the next check
            // then consumes.
            File.WriteAllText(Path.Combine(data, "payments.json"), "[" + Payment("pay-1", "offer_pack_1") + "," + Payment("pay-2", "offer_pack_2") + "]");
            Assert.True(run.RunUntil(() => Requests("payments.consume") == 2, 500));
            // The coin total after both packs have been granted.
            Assert.Equal(1800, game.GetCoins());

            // Sold out, the group offer makes way for the next one in the data.
            Taps.Apply("UIRoot/GameUI/notificationsPanel OnSpecialOfferElementClick");
            // With both packs sold out, starter_pack is offered next.
            Assert.Equal("starter_pack", popup.Offer.Id);
        }
    }
}
