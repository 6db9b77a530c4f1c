// Stand-in for the network layer under Unity's WWW: real HTTP on a shared client, with a host map
// that sends the hosts the scripts name to the loopback server stand-in. A host that is neither
// mapped nor loopback is refused, so nothing reaches outside this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public static class WebRequests
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private static int _pending;

        /// <summary>Host name (or "host:port") -> "127.0.0.1:port"; the host program and tests fill it.</summary>
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static int Pending
        {
            get { return _pending; }
        }

        internal static Uri Resolve(string url)
        {
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            var builder = new UriBuilder(url);
            string target;
            if (HostMap.TryGetValue(builder.Host + ":" + builder.Port, out target) || HostMap.TryGetValue(builder.Host, out target))
            {
                string[] parts = target.Split(':');
                builder.Scheme = "http";
                builder.Host = parts[0];
                builder.Port = parts.Length > 1 ? int.Parse(parts[1]) : 80;
            }
            else if (builder.Host != "127.0.0.1" && builder.Host != "localhost")
            {
                throw new HttpRequestException("Cannot resolve destination host: " + builder.Host);
            }
            return builder.Uri;
        }

        internal static void Send(string url, byte[] body, Dictionary<string, string> headers, Action<byte[], string> done)
        {
            Interlocked.Increment(ref _pending);
            Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Resolve(url));
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await _client.SendAsync(request))
                    {
                        byte[] data = await response.Content.ReadAsByteArrayAsync();
                        string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                        done(data, error);
                    }
                }
                catch (Exception e)
                {
                    done(new byte[0], e.Message);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            });
        }
    }
}
