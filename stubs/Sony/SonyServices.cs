// Stand-in for the publisher layer's Sony.SonyServices (Swrve, push, deep links, receipt checks; see DESIGN.md):
// in-app message triggers are logged, receipts are never valid, deep links come from DeliverDeeplink (the player's
// "deeplink" command), and Swrve's resources (SwrveUnity stand-in) are loaded and announced once at start-up.
using System;
using SwrveUnity;
using UnityEngine;

namespace Sony
{
    public static class SonyServices
    {
        private static Action s_swrveResourcesUpdated;

        public static string storedNotificationDeeplink = "";

        public static event Action<string> onDeeplinkActivated;

        // Like Swrve's start-up load, the first listener hears about the resources on the next frame.
        public static event Action onSwrveResourcesUpdated
        {
            add
            {
                if (s_swrveResourcesUpdated == null)
                {
                    GameObject loader = new GameObject("SwrveResourcesLoader");
                    UnityEngine.Object.DontDestroyOnLoad(loader);
                    loader.AddComponent<SwrveResourcesLoader>();
                }
                s_swrveResourcesUpdated += value;
            }
            remove { s_swrveResourcesUpdated -= value; }
        }

        private class SwrveResourcesLoader : MonoBehaviour
        {
            private void Update()
            {
                SwrveComponent.Instance.SDK.ResourceManager.Load();
                if (s_swrveResourcesUpdated != null) s_swrveResourcesUpdated();
                Destroy(gameObject);
            }
        }

        public static void DeliverDeeplink(string link)
        {
            Debug.Log("SonyServices: deeplink " + link);
            if (onDeeplinkActivated != null) onDeeplinkActivated(link);
            else storedNotificationDeeplink = link;
        }

        public static void FireInAppMessageTrigger(string trigger, object payload)
        {
            Debug.Log("SonyServices: in-app message trigger " + trigger);
        }

        public static void RegisterForIosPushNotifications()
        {
            Debug.Log("SonyServices: register for iOS push notifications");
        }

        public static void VerifyPurchase(Action<bool> callback, string productId, string price, string currency, string receipt)
        {
            Debug.Log("SonyServices: receipt for " + productId + " is not valid");
            callback(false);
        }
    }
}
