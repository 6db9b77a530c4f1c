// Stand-in for the Facebook SDK for Unity (Facebook.Unity). It is a sign-in stand-in, not Facebook:
// - Init answers initialised; a login signs in a local user (token "local-token", id "local-user")
//   and is never cancelled; LogOut signs out;
// - API answers "me" with the local user and any "friends" query with the friends of the file named
//   by the environment variable GAME_FB_FRIENDS, in the Graph API's shape
//   ({"data":[{"id":"..","name":"..","picture":{...}}]}); no file means no friends; other queries
//   answer {"data":[]};
// - AppRequest answers with a new request id and the "to" list;
// - Canvas.Pay answers cancelled (unpaid) unless a test set a paid answer with
//   Canvas.AnswerNextPayWith(rawResult);
// - LogAppEvent and LogPurchase are logged and kept in FB.LoggedEvents.
// Every callback is called at once, before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>The signed-in user's token, or null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }

    /// <summary>An app event or purchase the game logged.</summary>
    public class LoggedAppEvent
    {
        public string Name;
        public float? Value;
        public string Currency;
        public Dictionary<string, object> Parameters;
    }

    public static class FB
    {
        public const string LocalToken = "local-token";
        public const string LocalUserId = "local-user";
        public const string LocalUserName = "Local User";

        public static readonly List<LoggedAppEvent> LoggedEvents = new List<LoggedAppEvent>();

        private static int _lastRequestId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// The onHideUnity and authResponse arguments are ignored in this stub, so the hide-Unity
        /// delegate is never called.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("FB.Init");
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// This stub only logs, unlike the SDK, whose ActivateApp logs an app-activation event to
        /// Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        /// <summary>
        /// Every requested permission is reported back as granted, and no login dialog is shown.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> granted = (permissions ?? new string[0]).ToList();
            AccessToken.CurrentAccessToken = new AccessToken(LocalToken, LocalUserId);
            Debug.Log("FB: local user signed in");
            string raw = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "access_token", LocalToken },
                { "user_id", LocalUserId },
                { "granted_permissions", granted }
            });
            callback?.Invoke(new Result(raw));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("FB.LogOut");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB.API " + method + " " + query);
            if (callback == null)
            {
                return;
            }
            if (!IsLoggedIn)
            {
                callback(new Result(null) { Error = "An active access token must be used to query information about the current user." });
                return;
            }
            // The query string is dropped here, so a fields= parameter changes nothing, unlike the
            // Graph API, which returns only the fields asked for. Any path that contains
            // "friends", such as me/friends, reads the friends file.
            string path = query.Split('?')[0].Trim('/');
            string raw;
            if (path == "me")
            {
                raw = JsonSerializer.Serialize(new Dictionary<string, string> { { "id", LocalUserId }, { "name", LocalUserName } });
            }
            else if (path.Contains("friends"))
            {
                string file = Environment.GetEnvironmentVariable("GAME_FB_FRIENDS");
                raw = !string.IsNullOrEmpty(file) && File.Exists(file) ? File.ReadAllText(file) : "{\"data\":[]}";
            }
            else
            {
                raw = "{\"data\":[]}";
            }
            callback(new Result(raw));
        }

        /// <summary>
        /// The filters, excludeIds, maxRecipients, data and title arguments are ignored in this
        /// stub. In the SDK, the request dialog uses them to narrow and limit the recipients and to
        /// attach data.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> recipients = (to ?? new string[0]).ToList();
            string id = "local-request-" + ++_lastRequestId;
            Debug.Log("FB.AppRequest " + id + " to [" + string.Join(",", recipients) + "]: " + message);
            string raw = JsonSerializer.Serialize(new Dictionary<string, object> { { "request", id }, { "to", recipients } });
            callback?.Invoke(new Result(raw));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The actionType and objectId arguments are dropped, so a SEND or ASKFOR request is
            // treated as a plain request.
            AppRequest(message, to, null, null, null, data, title, callback);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Keep(new LoggedAppEvent { Name = logEvent, Value = valueToSum, Parameters = parameters });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Keep(new LoggedAppEvent { Name = "fb_mobile_purchase", Value = logPurchase, Currency = currency, Parameters = parameters });
        }

        private static void Keep(LoggedAppEvent e)
        {
            LoggedEvents.Add(e);
            string args = e.Parameters == null ? "" : string.Join(", ", e.Parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("FB app event " + e.Name + " " + e.Value + " " + e.Currency + " {" + args + "}");
        }

        public static class Canvas
        {
            private static string _paidAnswer;

            /// <summary>Test side: the next Pay answers paid, with this raw result.</summary>
            public static void AnswerNextPayWith(string rawResult)
            {
                _paidAnswer = rawResult;
            }

            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                string paid = _paidAnswer;
                _paidAnswer = null;
                Debug.Log("FB.Canvas.Pay " + product + (paid != null ? ": paid" : ": unpaid"));
                callback?.Invoke(paid != null ? new Result(paid) : new Result("{\"cancelled\":true}") { Cancelled = true });
            }
        }
    }

    internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IPayResult
    {
        public Result(string raw)
        {
            RawResult = raw;
        }

        public string Error { get; set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; set; }
    }
}
