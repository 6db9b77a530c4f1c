/*
 * Keeps the player's incoming Facebook life requests and gifts, and sends new ones. Asking for or
 * sending lives opens a Facebook request dialog first. The game server hears about it only after
 * that dialog reports success. StartMessagesReceiver sends two server queries, one for life
 * requests and one for gifts, and fills one shared list from both. It raises OnRequestsReady once
 * both have answered. AcceptGift and CloseRequest remove entries from that list, report the new
 * count and tell the server, so StartMessagesReceiver must have run before either is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

public class MessagesManager : SimpleMonoSingleton<MessagesManager>
{
    /// <summary>
    /// Server method names. The same list and accept calls serve both requests and gifts, told
    /// apart by a "requests" flag in the body.
    /// </summary>
    private const string INCOMING = "gifts.list";
    private const string SEND_GIFT = "gifts.send";
    private const string ACCEPT_GIFT = "gifts.accept";
    private const float RECEIVER_TIMEOUT = 5f;

    private bool _receiverIsStarted;
    private float _receiverTimer;
    /// <summary>
    /// Raised once both incoming queries have answered, with an error flag and the merged list.
    /// </summary>
    public UnityAction<bool, List<RequestInfo>> OnRequestsReady;
    /// <summary>
    /// Null until ReceiveMessages runs, and rebuilt from scratch on every receive.
    /// </summary>
    private List<RequestInfo> _allIncomingRequests;

    private string _fbToken;
    /// <summary>
    /// Counts answers to the two incoming queries of the current receive; reaching 2 completes it.
    /// </summary>
    private int _responsesCount;
    /// <summary>
    /// Set when either incoming query of the current receive fails.
    /// </summary>
    private bool _responsesError;

    /// <summary>
    /// Must be assigned before AcceptGift or CloseRequest is called, since both invoke it directly
    /// with the number of entries left.
    /// </summary>
    public UnityAction<int> UpdateMessagesCount;

    /// <summary>
    /// Reads the access token now if already logged in, otherwise waits for the login event;
    /// OnDestroy removes that handler.
    /// </summary>
    public void Init()
    {
        if (FacebookActions.IsFacebookLoggedIn())
        {
            _fbToken = AccessToken.CurrentAccessToken.TokenString;
        }
        else
        {
            FacebookActions.OnFbLogin += OnFbLogin;
        }
    }

    void OnDestroy()
    {
        FacebookActions.OnFbLogin -= OnFbLogin;
    }

    public void OnFbLogin(bool succes)
    {
        if (succes)
        {
            _fbToken = AccessToken.CurrentAccessToken.TokenString;
        }
    }

    public void StartMessagesReceiver()
    {
        ReceiveMessages();
    }

    /// <summary>
    /// The server body carries the ids plus "requests": true, which marks this as a life request
    /// rather than a gift.
    /// </summary>
    public void AskLives(List<string> to, Action callBack = null)
    {
        JSONObject json = new JSONObject();
        JSONObject toArray = new JSONObject(JSONObject.Type.ARRAY);
        to.ForEach(x => toArray.Add(x));

        json.AddField("to", toArray);
        json.AddField("requests", true);

        // FbRequestCallBack is one shared slot, so this replaces any callback left by an earlier
        // dialog. The server call and callBack run only if the dialog succeeds.
        FacebookActions.FbRequestCallBack = succes =>
            {
                if (succes)
                {
                    Server.Instance.RequestWithAuth(SEND_GIFT, json);
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            };
        FacebookActions.FacebookAskLives(to);

        // Analytics counts the ask as soon as the dialog is opened, whatever its outcome.
        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackRequestHearts(to.Count);
        }
    }

    public void SendLives(List<string> to, bool byRequest = false, Action callBack = null)
    {
        // An empty list sends nothing: no dialog, no server call and no analytics.
        if (to.Count == 0)
        {
            return;
        }

        JSONObject json = new JSONObject();
        JSONObject toArray = new JSONObject(JSONObject.Type.ARRAY);
        to.ForEach(x => toArray.Add(x));
        // There is no "requests" flag here, so the server records these as gifts of lives.
        json.AddField("to", toArray);

        FacebookActions.FbRequestCallBack = succes =>
            {
                if (succes)
                {
                    Server.Instance.RequestWithAuth(SEND_GIFT, json);
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            };

        FacebookActions.FacebookSendLives(to);

        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackSendHearts(to.Count, byRequest);
        }
    }

    public void AcceptGift(List<string> senders)
    {
        // Removes at most one Gift entry per sender, which is enough because ReceiveMessages
        // groups each sender into one entry.
        foreach (var sender in senders)
        {
            var rmInfo = _allIncomingRequests.FirstOrDefault(o => o.Type == RequestInfo.RequestType.Gift && o.Sender.Id == sender);
            if (rmInfo != null)
            {
                _allIncomingRequests.Remove(rmInfo);
            }
        }

        UpdateMessagesCount(_allIncomingRequests.Count);

        JSONObject json = new JSONObject();
        JSONObject fromArray = new JSONObject(JSONObject.Type.ARRAY);
        senders.ForEach(x => fromArray.Add(x));
        json.AddField("from", fromArray);

        // The server gets every sender passed in, including ones no longer in the local list.
        Server.Instance.RequestWithAuth(ACCEPT_GIFT, json);
    }

    public void CloseRequest(List<string> askers)
    {
        foreach (var asker in askers)
        {
            var rmInfo = _allIncomingRequests.FirstOrDefault(o => o.Type == RequestInfo.RequestType.Request && o.Sender.Id == asker);
            if (rmInfo != null)
            {
                _allIncomingRequests.Remove(rmInfo);
            }
        }

        UpdateMessagesCount(_allIncomingRequests.Count);

        JSONObject json = new JSONObject();
        JSONObject fromArray = new JSONObject(JSONObject.Type.ARRAY);
        askers.ForEach(x => fromArray.Add(x));
        json.AddField("from", fromArray);
        // This flag makes the server close life requests from these askers instead of accepting
        // gifts.
        json.AddField("requests", true);

        Server.Instance.RequestWithAuth(ACCEPT_GIFT, json);
    }

    private void ReceiveMessages()
    {
        // Reset before both queries go out, so both callbacks add to the same fresh list and
        // counter.
        _allIncomingRequests = new List<RequestInfo>();
        _responsesCount = 0;
        _responsesError = false;

        JSONObject json = new JSONObject();
        json.AddField("requests", true);

        // The first query asks for life requests; its entries become RequestType.Request.
        Server.Instance.RequestWithAuth(INCOMING, json, (response, error) =>
        {
            // If the query failed or the friend list has not arrived, nothing is added, but the
            // answer still counts toward the two.
            if (string.IsNullOrEmpty(error) && FacebookActions.IsFriendsReceived)
            {
                var data = JSONNode.Parse(response);
                var dataArray = data["data"].AsArray;

                //array for counting senders
                var sendersDict = new Dictionary<string, int>();
                //array with requests from friends, who not playing in this game
                var oldUnneededData = new List<string>();

                // Groups entries by sender: three entries from one friend and one from another
                // give counts 3 and 1.
                for (var i = 0; i < dataArray.Count; i++)
                {
                    var sender = (string)dataArray[i]["user"];
                    if (sendersDict.ContainsKey(sender))
                    {
                        sendersDict[sender]++;
                    }
                    else
                    {
                        sendersDict.Add(sender, 1);
                    }
                }

                foreach (var send in sendersDict)
                {
                    // A sender not found among the friend data is closed on the server instead of
                    // being shown.
                    var userInfo = FacebookActions.GetUserDataById(send.Key);
                    if (userInfo == null)
                    {
                        oldUnneededData.Add(send.Key);
                    }
                    else
                    {
                        var req = new RequestInfo(userInfo, RequestInfo.RequestType.Request, send.Value);
                        _allIncomingRequests.Add(req);
                    }
                }

                if (oldUnneededData.Count > 0)
                {
                    CloseRequest(oldUnneededData);
                }
            }

            // Each answer passes its own error flag; OnRequestsReady gets true if either failed.
            OnReceiveRequstsList(!string.IsNullOrEmpty(error));
        });

        // The second query has no body and returns gifts. Unknown senders here are accepted on the
        // server rather than closed.
        Server.Instance.RequestWithAuth(INCOMING, null, (response, error) =>
        {
            if (string.IsNullOrEmpty(error) && FacebookActions.IsFriendsReceived)
            {
                var data = JSONNode.Parse(response);
                var dataArray = data["data"].AsArray;

                //array for counting senders
                var sendersDict = new Dictionary<string, int>();
                //array with requests from friends, who not playing in this game
                var oldUnneededData = new List<string>();

                for (var i = 0; i < dataArray.Count; i++)
                {
                    var sender = (string)dataArray[i]["user"];
                    if (sendersDict.ContainsKey(sender))
                    {
                        sendersDict[sender]++;
                    }
                    else
                    {
                        sendersDict.Add(sender, 1);
                    }
                }

                foreach (var send in sendersDict)
                {
                    var userInfo = FacebookActions.GetUserDataById(send.Key);
                    if (userInfo == null)
                    {
                        oldUnneededData.Add(send.Key);
                    }
                    else
                    {
                        var req = new RequestInfo(userInfo, RequestInfo.RequestType.Gift, send.Value);
                        _allIncomingRequests.Add(req);
                    }
                }

                if (oldUnneededData.Count > 0)
                {
                    AcceptGift(oldUnneededData);
                }
            }

            OnReceiveRequstsList(!string.IsNullOrEmpty(error));
        });

    }

    private void OnReceiveRequstsList(bool error)
    {
        // Fires only on the second answer, and only if the player is still logged in by then;
        // otherwise the merged list is never announced.
        _responsesCount++;
        _responsesError |= error;

        if (FacebookActions.IsFacebookLoggedIn() && _responsesCount == 2)
        {
            if (OnRequestsReady != null)
            {
                OnRequestsReady(_responsesError, _allIncomingRequests);
            }
            _receiverTimer = RECEIVER_TIMEOUT;
            _receiverIsStarted = true;           
        }
    }
}
