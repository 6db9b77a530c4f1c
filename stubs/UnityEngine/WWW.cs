// Stand-in for Unity's WWW: an asynchronous HTTP request (GET, or POST with a body and headers)
// that a coroutine can yield on; done when the response or an error has arrived.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly object _lock = new object();
        private volatile bool _done;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            WebRequests.Send(url, postData, headers, (data, error) =>
            {
                lock (_lock)
                {
                    _bytes = data;
                    _error = error;
                    _done = true;
                }
            });
        }

        public bool isDone
        {
            get { return _done; }
        }

        public float progress
        {
            // Only 0 or 1 here; Unity's WWW reports fractional progress while downloading.
            get { return _done ? 1f : 0f; }
        }

        public string error
        {
            get
            {
                lock (_lock)
                {
                    return _error;
                }
            }
        }

        public byte[] bytes
        {
            get
            {
                lock (_lock)
                {
                    return _bytes;
                }
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public override bool keepWaiting
        {
            get { return !_done; }
        }

        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }

        public void Dispose()
        {
        }
    }
}
