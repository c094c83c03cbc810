// Stand-in for the Tapjoy offer-wall SDK (TapjoyUnity.Tapjoy, TJPlacement, TJActionRequest,
// TapjoyRuntimeCallbacks, Internal.ApiBindingAndroid); src/TapjoyUnity holds the SDK's own scene pieces.
// Connecting with a key succeeds; a requested placement has content at once, and showing it opens and
// closes it straight away (OnContentShow then OnContentDismiss). Events arrive on the main thread.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action OnSetUserIDSuccess;
        public static event Action<string> OnSetUserIDFailure;

        public static bool IsConnected { get; private set; }

        public static void Connect(string sdkKey)
        {
            Debug.Log("[Tapjoy] connect");
            // Any non-empty key counts as valid, whereas the real SDK checks the key with Tapjoy's
            // servers, so a wrong key fails there.
            bool ok = !string.IsNullOrEmpty(sdkKey);
            Internal.ApiBindingAndroid.Raise(() =>
            {
                IsConnected = ok;
                if (ok) { if (OnConnectSuccess != null) OnConnectSuccess(); }
                else if (OnConnectFailure != null) OnConnectFailure();
            });
        }

        public static void SetUserID(string userId)
        {
            Debug.Log("[Tapjoy] user id " + userId);
            Internal.ApiBindingAndroid.Raise(() =>
            {
                if (string.IsNullOrEmpty(userId)) { if (OnSetUserIDFailure != null) OnSetUserIDFailure("user id is empty"); }
                else if (OnSetUserIDSuccess != null) OnSetUserIDSuccess();
            });
        }
    }

    public class TJActionRequest { }

    public class TapjoyRuntimeCallbacks
    {
        public virtual string GetFyberUserId() { return null; }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

        readonly string name;
        bool available;

        TJPlacement(string name) { this.name = name; }
        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }
        public string GetName() { return name; }
        public bool IsContentAvailable() { return available; }

        public void RequestContent()
        {
            Internal.ApiBindingAndroid.Raise(() =>
            {
                if (!Tapjoy.IsConnected) { if (OnRequestFailure != null) OnRequestFailure(this, "Tapjoy is not connected"); return; }
                available = true;
                if (OnContentReady != null) OnContentReady(this);
            });
        }

        public void ShowContent()
        {
            if (!available) { Debug.LogWarning("[Tapjoy] " + name + ": no content to show"); return; }
            available = false;
            Debug.Log("[Tapjoy] showing " + name);
            Internal.ApiBindingAndroid.Raise(() => { if (OnContentShow != null) OnContentShow(this); });
            Internal.ApiBindingAndroid.Raise(() => { if (OnContentDismiss != null) OnContentDismiss(this); });
        }
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static void Install() { Debug.Log("[Tapjoy] Android binding installed"); }
        internal static void Raise(Action a) { BestHTTP.HTTPManager.Enqueue(a); }
    }
}
