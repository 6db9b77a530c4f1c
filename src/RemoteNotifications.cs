/*
 * Starts Firebase Cloud Messaging once the Firebase dependencies are available. It then logs
 * incoming push messages and passes each new device token to analytics.
 */
using System.Collections.Generic;
using Firebase;
using Firebase.Messaging;
using UnityEngine;

public class RemoteNotifications : MonoSingleton<RemoteNotifications>
{
    /// <summary>
    /// Stays UnavailableOther until Start checks the dependencies.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    private void Start()
    {
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            // If dependencies are missing, tries to fix them and checks again; Firebase starts
            // only if the second check succeeds. This continuation runs on a task thread, not
            // necessarily Unity's main thread.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError(
                        "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
    }

    private void InitializeFirebase()
    {
        Debug.Log("Initialize Firebase");

        // Handlers are attached only after the dependency check passes.
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        Debug.Log("Received a new message");
        // Messages are only logged: the sender if present, then each data key and value.
        if (e.Message.From.Length > 0)
            Debug.Log("from: " + e.Message.From);
        if (e.Message.Data.Count > 0)
        {
            Debug.Log("data:");
            foreach (System.Collections.Generic.KeyValuePair<string, string> iter in
                     e.Message.Data)
            {
                Debug.Log("  " + iter.Key + ": " + iter.Value);
            }
        }
    }

    private void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        Debug.Log("OnTokenReceived");
        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackPNToken(token.Token);
        }
    }
}
