// Stand-in for the Firebase SDK's app check and Cloud Messaging (Firebase, Firebase.Messaging). No
// Google service is reached: the dependencies are always available, a handler added to
// TokenReceived is handed this run's locally made token at once, and the host or a test delivers
// tokens with FirebaseMessaging.DeliverToken.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        private static EventHandler<TokenReceivedEventArgs> _tokenReceived;
        private static string _token = "local-fcm-token-" + Guid.NewGuid().ToString("N");

        /// <summary>A new handler is handed the current token at once, as the SDK does after it starts.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                _tokenReceived += value;
                value?.Invoke(null, new TokenReceivedEventArgs(_token));
            }
            remove { _tokenReceived -= value; }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Host side: a new token, handed to every TokenReceived handler.</summary>
        public static void DeliverToken(string token)
        {
            _token = token;
            _tokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }
    }

    public class FirebaseMessage
    {
        public string From { get; set; } = "";

        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }
}
