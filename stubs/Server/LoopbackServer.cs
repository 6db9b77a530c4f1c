// Stand-in for the game's outside servers: the game server, the analytics servers and the
// asset-bundle server, as one small HTTP server on 127.0.0.1. It keeps the saves, gift requests,
// consumed payments and analytics calls it is sent (in memory), and serves what the run supplies
// from a data folder:
//   bundles.json            {"<bundle name>": <version>, ...}: the bundle list
//   bundles/<name>/...      a bundle's files, laid out like Resources/, sent as a zip
//   ads.json, events.json   the ad units and the daily challenges (JSON arrays)
//   payments.json           the completed payments (a JSON array); consumed ones are no longer listed
//   gifts.json              gifts and life requests waiting when the run starts
//                           ([{"from":"<user>","to":"<user>","requests":bool}, ...])
// The game server's protocol is the one Assets.Scripts.Server.Server documents: POST api/<method>
// with {"user","token","data"}, answered {"data": ...}. Analytics calls (any other POST) are kept
// and answered {"success": true}, with an access token for the account calls. A GET of any other
// path answers 200 (the internet checks).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace UnityEngine.Networking
{
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, JsonNode> _saves = new Dictionary<string, JsonNode>();
        private readonly List<JsonObject> _gifts = new List<JsonObject>();
        private readonly HashSet<string> _consumedPayments = new HashSet<string>();

        public LoopbackServer(int port, string dataFolder)
        {
            Port = port;
            DataFolder = dataFolder;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "LoopbackServer" }.Start();
        }

        public int Port { get; private set; }

        /// <summary>The folder the run supplies; tests may point it elsewhere.</summary>
        public string DataFolder { get; set; }

        /// <summary>Every request seen, as "METHOD path body", for tests to read.</summary>
        public readonly List<string> Requests = new List<string>();

        public JsonNode SaveOf(string user)
        {
            lock (_lock)
            {
                JsonNode save;
                return _saves.TryGetValue(user, out save) ? save : null;
            }
        }

        /// <summary>Forgets what earlier runs sent (tests); the data folder's gifts wait again.</summary>
        public void Clear()
        {
            lock (_lock)
            {
                _saves.Clear();
                _gifts.Clear();
                foreach (JsonNode g in (ReadData("gifts.json") as JsonArray) ?? new JsonArray())
                {
                    _gifts.Add(g.DeepClone().AsObject());
                }
                _consumedPayments.Clear();
                Requests.Clear();
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain");
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (_lock)
            {
                Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + body);
            }
            if (context.Request.HttpMethod == "GET")
            {
                if (path.EndsWith(".bundle"))
                {
                    Reply(context, 200, ZipBundle(Path.GetFileNameWithoutExtension(path)), "application/octet-stream");
                }
                else
                {
                    Reply(context, 200, Encoding.UTF8.GetBytes("ok"), "text/plain");
                }
                return;
            }
            JsonNode answer;
            if (path.StartsWith("/api/"))
            {
                JsonObject request = JsonNode.Parse(body).AsObject();
                string user = (string)request["user"] ?? "";
                lock (_lock)
                {
                    answer = new JsonObject { ["data"] = GameServer(path.Substring(5), user, request["data"]) };
                }
            }
            else
            {
                answer = new JsonObject { ["success"] = true };
                if (path.EndsWith("CreateAccount") || path.EndsWith("SocialLogin"))
                {
                    answer["response"] = new JsonObject
                    {
                        ["token"] = new JsonObject { ["user_id"] = Math.Abs(body.GetHashCode() % 100000) + 1, ["access_token"] = Guid.NewGuid().ToString("N") }
                    };
                }
            }
            Reply(context, 200, Encoding.UTF8.GetBytes(answer.ToJsonString()), "application/json");
        }

        private JsonNode GameServer(string method, string user, JsonNode data)
        {
            switch (method)
            {
                case "enter":
                    return new JsonObject { ["dontEncryptLocalSaves"] = false, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                case "saves.get":
                    JsonNode save;
                    return _saves.TryGetValue(user, out save) ? save.DeepClone() : null;
                case "saves.post":
                    _saves[user] = data == null ? null : data.DeepClone();
                    return new JsonObject { ["saveTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                case "bundles.list":
                    return ReadData("bundles.json") ?? new JsonObject();
                case "ads.list":
                    return ReadData("ads.json") ?? new JsonArray();
                case "events.list":
                    return ReadData("events.json") ?? new JsonArray();
                case "payments.check":
                    var payments = new JsonArray();
                    foreach (JsonNode p in (ReadData("payments.json") as JsonArray) ?? new JsonArray())
                    {
                        if (!_consumedPayments.Contains((string)p["id"]))
                        {
                            payments.Add(p.DeepClone());
                        }
                    }
                    return payments;
                case "payments.consume":
                    foreach (JsonNode id in Ids(data, "ids"))
                    {
                        _consumedPayments.Add((string)id);
                    }
                    return new JsonObject();
                case "gifts.send":
                    foreach (JsonNode to in Ids(data, "to"))
                    {
                        _gifts.Add(new JsonObject { ["from"] = user, ["to"] = (string)to, ["requests"] = IsRequests(data) });
                    }
                    return new JsonObject();
                case "gifts.list":
                    var senders = new JsonArray();
                    foreach (JsonObject g in _gifts.Where(g => (string)g["to"] == user && (bool)g["requests"] == IsRequests(data)))
                    {
                        senders.Add(new JsonObject { ["user"] = (string)g["from"] });
                    }
                    return senders;
                case "gifts.accept":
                    var from = new HashSet<string>(Ids(data, "from").Select(x => (string)x));
                    _gifts.RemoveAll(g => (string)g["to"] == user && from.Contains((string)g["from"]) && (bool)g["requests"] == IsRequests(data));
                    return new JsonObject();
                default:
                    return new JsonObject();
            }
        }

        private static bool IsRequests(JsonNode data)
        {
            return data != null && data["requests"] != null && (bool)data["requests"];
        }

        private static IEnumerable<JsonNode> Ids(JsonNode data, string key)
        {
            JsonArray array = data == null ? null : data[key] as JsonArray;
            return array == null ? Enumerable.Empty<JsonNode>() : array.ToList();
        }

        private JsonNode ReadData(string file)
        {
            string path = Path.Combine(DataFolder, file);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        private byte[] ZipBundle(string name)
        {
            string folder = Path.Combine(DataFolder, "bundles", name);
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        zip.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
                    }
                }
            }
            return stream.ToArray();
        }

        private static void Reply(HttpListenerContext context, int status, byte[] data, string type)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
