/*
 * HTTP client of the game server (a scene singleton kept across scenes). Every call is a POST of a
 * JSON body to {serverBaseUrl}api/<method> (GeneralSettings.serverBaseUrl, through
 * ConstantsNetwork.GetBaseURL) with the header Content-Type: application/json, and every answer
 * is JSON. Callbacks always come later, from the coroutine that waited for the answer.
 *
 * Request body (every method):
 *   {"user": "<AppUtils.GetActualUserId(false)>", "token": "<AppUtils.GetActualUserId(true)>",
 *    "data": <the method's data, or null>}
 * Answer: HTTP 200 with {"data": <the method's answer>}; any other status is an error.
 *
 * Methods (data sent -> "data" answered):
 *   enter                  {"build": int, "version": "1.0.0", "platform": "android"}
 *                          -> {"dontEncryptLocalSaves": bool, "time": unix seconds}
 *   saves.get              null -> the player's last posted save object, or null when none
 *   saves.post             the save object (StorageController's version 2 JSON) -> {"saveTime": int}
 *   bundles.list           {"type": "<ConstantsNetwork.GetBundleType()>", "major": int}
 *                          -> {"<bundle name>": <int version>, ...}
 *   ads.list               null -> [ad unit, ...] (the shape AdsController/AdUnit read)
 *   events.list            null -> [daily challenge, ...] (the shape DailyChallenge reads)
 *   payments.check         null -> [{"status": "completed", "id": s, "test": 0|1,
 *                                    "items": [{"product": "<base>fb/<key>.html", "quantity": i}]}]
 *   money.save             {"product": s, "price": s, "currency": s, "value": s} -> {}
 *   notifications.schedule {"title": s, "delay": seconds} -> {}
 *   gifts.send             {"to": [user ids], "requests": true (asking for lives) | absent (gift)}
 *                          -> {}
 *   gifts.list             {"requests": true} (life requests) | null (gifts)
 *                          -> [{"user": "<sender id>"}, ...] sent to this user and not accepted
 *   gifts.accept           {"from": [user ids], "requests": true | absent} -> {} (removes them)
 * Besides these, asset bundles are plain GETs of
 *   {serverBaseUrl}v2-bundles/<type>/gv<major>/v<version>/<name>.bundle -> zip bytes
 * (see StorageController.ReadBundlesJson and AssetBundlesLoader).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

namespace Assets.Scripts.Server
{
    public class Server : MonoSingleton<Server>
    {
        /// <summary>
        /// Raised with the payments list each time CheckServer gets an answer.
        /// </summary>
        public event Action<JSONArray> OnCheckServer;

        /// <summary>
        /// Set from the enter answer; false until the game has entered.
        /// </summary>
        public bool DontEncryptLocalSaves { get; private set; }

        protected override void Init()
        {
            base.Init();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Starts the session, then opens the analytics account and goes on to the initial bundles
        /// whether or not the server answered (the bundle loader falls back to the stored list).
        /// </summary>
        public void EnterGame()
        {
            JSONObject data = new JSONObject();
            data.AddField("build", ResourceManager.GetGeneralSettings().GetBuildNumber());
            data.AddField("version", App.Version);
            data.AddField("platform", ConstantsNetwork.GetPlatformName());

            RequestWithAuth("enter", data, (response, error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    JSONNode answer = ParseData(response);
                    if (answer != null)
                    {
                        DontEncryptLocalSaves = answer["dontEncryptLocalSaves"].AsBool;
                    }
                }
                else
                {
                    Debug.LogWarningFormat("Enter game failed: {0}", error);
                }

                if (AnalyticsController.HasInstance)
                {
                    AnalyticsController.Instance.TrackGameEnter();
                }
                SceneLoader.Instance.LoadInitialBundles();
            });
        }

        public void RequestWithAuth(string method, JSONObject body)
        {
            RequestWithAuth(method, body, null);
        }

        /// <summary>
        /// The callback gets the answer text and a null error, or a null answer and the error text.
        /// </summary>
        public void RequestWithAuth(string method, JSONObject body, Action<string, string> callback)
        {
            JSONObject envelope = new JSONObject();
            envelope.AddField("user", AppUtils.GetActualUserId(false));
            envelope.AddField("token", AppUtils.GetActualUserId(true));
            envelope.AddField("data", body);
            StartCoroutine(Post(method, envelope.ToString(), callback));
        }

        public void GetAdvertising(Action<bool, string> callback)
        {
            RequestWithAuth("ads.list", null, (response, error) => callback(string.IsNullOrEmpty(error), response ?? string.Empty));
        }

        public void GetEvents(Action<bool, string> callback)
        {
            RequestWithAuth("events.list", null, (response, error) => callback(string.IsNullOrEmpty(error), response ?? string.Empty));
        }

        /// <summary>
        /// Asks for the bundle list; the callback gets the answer bytes ({"data":{name:version}})
        /// or null when the server did not answer.
        /// </summary>
        public void GetBundlesList(Action<byte[]> callback)
        {
            JSONObject data = new JSONObject();
            data.AddField("type", ConstantsNetwork.GetBundleType());
            data.AddField("major", ResourceManager.GetGeneralSettings().MajorBundleVersionInt);
            RequestWithAuth("bundles.list", data, (response, error) =>
                callback(string.IsNullOrEmpty(error) ? Encoding.UTF8.GetBytes(response) : null));
        }

        /// <summary>
        /// Fetches the player's payments and raises OnCheckServer with them.
        /// </summary>
        public void CheckServer()
        {
            RequestWithAuth("payments.check", null, (response, error) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogWarningFormat("Payments check failed: {0}", error);
                    return;
                }
                JSONNode payments = ParseData(response);
                if (OnCheckServer != null && payments != null && payments.AsArray != null)
                {
                    OnCheckServer(payments.AsArray);
                }
            });
        }

        public void DelayedCheckServer(float seconds)
        {
            StartCoroutine(CheckServerAfter(seconds));
        }

        public void SaveMoney(string productKey, string price, string currency, string value)
        {
            JSONObject data = new JSONObject();
            data.AddField("product", productKey);
            data.AddField("price", price);
            data.AddField("currency", currency);
            data.AddField("value", value);
            RequestWithAuth("money.save", data);
        }

        public void SheduleFbNotification(string title, int delaySeconds)
        {
            JSONObject data = new JSONObject();
            data.AddField("title", title);
            data.AddField("delay", delaySeconds);
            RequestWithAuth("notifications.schedule", data);
        }

        /// <summary>
        /// The "data" member of an answer, or null when the text is empty, not JSON or has none.
        /// </summary>
        public static JSONNode ParseData(string response)
        {
            try
            {
                JSONNode node = JSONNode.Parse(response);
                if (node == null || node["data"] == null)
                {
                    return null;
                }
                return node["data"];
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Server answer is not JSON: {0}", e.Message);
                return null;
            }
        }

        private IEnumerator CheckServerAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            CheckServer();
        }

        private IEnumerator Post(string method, string json, Action<string, string> callback)
        {
            var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
            WWW www = new WWW(ConstantsNetwork.GetBaseURL() + "api/" + method, Encoding.UTF8.GetBytes(json), headers);
            yield return www;

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogFormat("Server {0}: {1}", method, www.error ?? www.text);
            }
            if (callback == null)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarningFormat("Server {0} failed: {1}", method, www.error);
                }
                yield break;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                callback(www.text, null);
            }
            else
            {
                callback(null, www.error);
            }
        }
    }
}
