/*
 * HTTP client of the game's analytics server, whose base address AnalyticsController sets from
 * GeneralSettings.mohicanAnalyticsUrl (SERVER_PATH) with the game id of the AnalyticsSettings
 * asset (GAME_ID). Every call is a POST of a JSON body to SERVER_PATH + method + "?game_id=" +
 * GAME_ID, with Content-Type application/json; once an account exists the body also carries
 * "access_token" and "userId". The server answers {"success":true} (the two account calls add
 * "response":{"token":{"user_id":int,"access_token":string}}, which is kept for the later calls).
 * Each callback gets the finished WWW (a null callback is allowed). Endpoints and their bodies:
 *   CreateAccount          {snType:1, clientType:3, langCode, clientVersion, snUserId:device id}
 *   SocialLogin            {snType, clientType:3, langCode, clientVersion, snToken}
 *   UpdateUserInfo         {userName, email, country, age, lives, coins, keys, level}
 *   LevelStart             {level}
 *   LevelEnd               {level, win, movesLeft, duration, tries, score, nearWin}
 *   ItemUsed               {item, level, countBefore}
 *   QuestCompleted         {questId}
 *   BuildUpSpeed           {questId, timeTotal, timeAt, coins}
 *   BuildingCustomized     {building, skin}
 *   ItemPurchasedWithValidation {snType, test, receipt, productId, price, level}
 *   ItemPurchased          {item, price, level, realMoney, coinsAfter}
 *   UserSNConnect          {snType, snToken}
 *   UserSNDisconnect       {}
 *   UserInviteFriends      {}
 *   UserLivesAction        {send, friends}
 *   UserLivesReaction      {}
 *   UserActive             {}
 *   SetUserPnToken         {pnToken, pnType:1}
 * snType: 1 Android, 2 iPhone, 3 Facebook; clientType 3: Android; pnType 1: GCM.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

public class MohicanAnalytics : SimpleMonoSingleton<MohicanAnalytics>
{
    /// <summary>
    /// The network of an account or a store, as the server numbers it.
    /// </summary>
    public enum SNTypeEnum
    {
        MOBILE_ANDROID = 1,
        FACEBOOK = 3
    }

    /// <summary>
    /// The social networks an account can log in with (same numbers as SNTypeEnum).
    /// </summary>
    public enum SnType
    {
        FACEBOOK = 3
    }

    private const int CLIENT_TYPE_ANDROID = 3;
    private const int PN_TYPE_GCM = 1;
    private const string CLIENT_VERSION = "1.0";

    public string SERVER_PATH;
    public int GAME_ID;

    private int _userId = -1;
    private string _accessToken;

    public void CreateAccount(Action<WWW> callBack)
    {
        JSONObject json = AccountBody((int)SNTypeEnum.MOBILE_ANDROID);
        json.AddField("snUserId", SystemInfo.deviceUniqueIdentifier);
        Send("CreateAccount", json, www =>
        {
            ReadToken(www);
            Callback(callBack, www);
        });
    }

    public void SocialLogin(SnType snType, string snToken, Action<WWW> callBack)
    {
        JSONObject json = AccountBody((int)snType);
        json.AddField("snToken", snToken);
        Send("SocialLogin", json, www =>
        {
            ReadToken(www);
            Callback(callBack, www);
        });
    }

    public void UpdateUserInfo(string userName, string email, string country, int age, int lives, int coins, int keys, int level, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("userName", userName);
        json.AddField("email", email);
        json.AddField("country", country);
        json.AddField("age", age);
        json.AddField("lives", lives);
        json.AddField("coins", coins);
        json.AddField("keys", keys);
        json.AddField("level", level);
        Send("UpdateUserInfo", json, callBack);
    }

    public void OnLevelStart(int level, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("level", level);
        Send("LevelStart", json, callBack);
    }

    public void OnLevelEnd(int level, bool win, int movesLeft, int duration, int tries, int score, bool nearWin, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("level", level);
        json.AddField("win", win);
        json.AddField("movesLeft", movesLeft);
        json.AddField("duration", duration);
        json.AddField("tries", tries);
        json.AddField("score", score);
        json.AddField("nearWin", nearWin);
        Send("LevelEnd", json, callBack);
    }

    public void OnItemUsed(string item, int level, int countBefore, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("item", item);
        json.AddField("level", level);
        json.AddField("countBefore", countBefore);
        Send("ItemUsed", json, callBack);
    }

    public void OnQuestCompleted(string questId, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("questId", questId);
        Send("QuestCompleted", json, callBack);
    }

    public void OnBuildUpSpeed(string questId, int timeTotal, int timeAt, int coins, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("questId", questId);
        json.AddField("timeTotal", timeTotal);
        json.AddField("timeAt", timeAt);
        json.AddField("coins", coins);
        Send("BuildUpSpeed", json, callBack);
    }

    public void OnBuildingCustomized(string building, string skin, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("building", building);
        json.AddField("skin", skin);
        Send("BuildingCustomized", json, callBack);
    }

    /// <summary>
    /// The receipt comes escaped for a JSON string (the Google payload is escaped by
    /// AnalyticsController), so it is unescaped once before the body escapes it again.
    /// </summary>
    public void OnItemPurchasedWithValidation(SNTypeEnum snType, bool isTest, string receipt, string productId, float price, int level, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("snType", (int)snType);
        json.AddField("test", isTest);
        json.AddField("receipt", System.Text.Json.JsonSerializer.Deserialize<string>("\"" + (receipt ?? string.Empty) + "\""));
        json.AddField("productId", productId);
        json.AddField("price", price);
        json.AddField("level", level);
        Send("ItemPurchasedWithValidation", json, callBack);
    }

    public void OnItemPurchased(string item, float price, int level, bool realMoney, int coinsAfter, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("item", item);
        json.AddField("price", price);
        json.AddField("level", level);
        json.AddField("realMoney", realMoney);
        json.AddField("coinsAfter", coinsAfter);
        Send("ItemPurchased", json, callBack);
    }

    public void OnUserSNConnect(SNTypeEnum snType, string snToken, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("snType", (int)snType);
        json.AddField("snToken", snToken);
        Send("UserSNConnect", json, callBack);
    }

    public void OnUserSNDisconnect(Action<WWW> callBack)
    {
        Send("UserSNDisconnect", new JSONObject(), callBack);
    }

    public void OnUserInviteFriends(Action<WWW> callBack)
    {
        Send("UserInviteFriends", new JSONObject(), callBack);
    }

    public void OnUserLivesAction(bool send, int friends, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("send", send);
        json.AddField("friends", friends);
        Send("UserLivesAction", json, callBack);
    }

    public void OnUserLivesReaction(Action<WWW> callBack)
    {
        Send("UserLivesReaction", new JSONObject(), callBack);
    }

    public void OnUserActive(Action<WWW> callBack)
    {
        Send("UserActive", new JSONObject(), callBack);
    }

    public void SetUserPnToken(string pnToken, Action<WWW> callBack)
    {
        JSONObject json = new JSONObject();
        json.AddField("pnToken", pnToken);
        json.AddField("pnType", PN_TYPE_GCM);
        Send("SetUserPnToken", json, callBack);
    }

    private JSONObject AccountBody(int snType)
    {
        JSONObject json = new JSONObject();
        json.AddField("snType", snType);
        json.AddField("clientType", CLIENT_TYPE_ANDROID);
        json.AddField("langCode", Application.systemLanguage.ToString());
        json.AddField("clientVersion", CLIENT_VERSION);
        return json;
    }

    private void ReadToken(WWW www)
    {
        if (www.error != null)
        {
            return;
        }
        JSONNode answer = JSONNode.Parse(www.text);
        if (answer != null && answer["success"].AsBool)
        {
            _userId = answer["response"]["token"]["user_id"].AsInt;
            _accessToken = answer["response"]["token"]["access_token"];
        }
    }

    private void Send(string method, JSONObject json, Action<WWW> callBack)
    {
        if (!string.IsNullOrEmpty(_accessToken))
        {
            json.AddField("access_token", _accessToken);
            json.AddField("userId", _userId);
        }
        string url = SERVER_PATH + method + "?game_id=" + GAME_ID;
        Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        StartCoroutine(Request(new WWW(url, Encoding.UTF8.GetBytes(json.ToString()), headers), callBack));
    }

    private IEnumerator Request(WWW www, Action<WWW> callBack)
    {
        yield return www;
        Callback(callBack, www);
    }

    private static void Callback(Action<WWW> callBack, WWW www)
    {
        if (callBack != null)
        {
            callBack(www);
        }
    }
}
