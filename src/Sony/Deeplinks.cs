using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.Emoji;
using QuameVio.ServerService;
using Facebook.Unity;

namespace Sony
{
    /// <summary>
    /// Routes deeplink strings to store popups, reward handling, Facebook login or external URLs.
    /// </summary>
    public class Deeplinks : MonoBehaviour
    {
        private static Deeplinks instance;
        private const string PlayerPrefsRewardKey = "deepIapReward_";
        private static Action<string> deeplinkProcessedCallback;
        private static Dictionary<string, int> iapRewardAmounts;

        void Start()
        {
            // From Start onward, every activated deeplink is routed to ProcessDeeplink.
            SonyServices.onDeeplinkActivated += ProcessDeeplink;
        }

        /// <summary>
        /// Processes a deeplinks, whether it came from engagements or a campaign deeplinks.
        /// </summary>
        /// <param name="link"></param>
        public static void ProcessDeeplink(string link)
        {
            Debug.Log("Deeplinks.ProcessDeeplink()\n> Processing deeplink: " + link);

            BaseSceneController sceneController = FindObjectOfType<BaseSceneController>();

            //handle iap-[productId]-[rewardQuantity]
            if (link.Contains("iap-"))
            {
                //Get the productId and rewardAmount from the string.
                var linkNoGrantIap = link.Replace("iap-", string.Empty);
                // Branches are matched with Contains, so the first token found anywhere in the
                // link wins, and Replace removes every occurrence. For example, "iap-gems10-500-2"
                // gives product "gems10", reward 500 and conversion 2. A '-' inside the product id
                // shifts these fields.
                var linkInfo = linkNoGrantIap.Split('-');

                var productId = linkInfo[0];

                //Parse our reward amount.
                int rewardAmount;
                // A non-numeric reward logs a warning and nothing is saved or opened.
                if (Int32.TryParse(linkInfo[1].ToString(), out rewardAmount))
                {
                    //Using the package ID, create the prefs key.
                    var prefsKey = "com.example.emojigame." + productId;

                    int conversion = 1;
                    // conversion stays 1 unless there are exactly three fields.
                    if (linkInfo.Length == 3)
                        conversion = Convert.ToInt32(linkInfo[2]);

                    //Save it to prefs.
                    SaveRewardAmount(prefsKey, rewardAmount);
                    

                    //Open a gem store popup and emulate the purchase button
                    // via the deeplink conversion parameter.
                    sceneController.OpenGemStorePopup();
                    // This relies on OpenGemStorePopup having put a GemStorePopup in the scene by
                    // this point.
                    GemStorePopup gemStorePopup = FindObjectOfType<GemStorePopup>();

                    // The reward was saved under the package-qualified id, so GetRewardAmount and
                    // ClearRewardAmount need that same "com.example.emojigame." form.
                    gemStorePopup.BuyDeeplink(productId, rewardAmount, conversion);

                }
                else
                {
                    Debug.LogWarning("Sony.Engagement: Cannot parse reward amount.");
                }

                return;
            }

            //handle grantCoins-[rewardQuantity]-[hyperlink]
            else if (link.Contains("grantCoins-"))
            {
                //Get the rewardAmount from the string.
                link = link.Replace("grantCoins-", string.Empty);
                var linkInfo = link.Split('-');

                var coinReward = 0;
                // The URL opens only when the link splits into exactly two fields, so a URL
                // containing '-' is not opened.
                if (!Int32.TryParse(linkInfo[0], out coinReward))
                {
                    Debug.LogWarning("Sony.Engagement: Cannot parse reward amount.");
                    return;
                }

                if (linkInfo.Length == 2)
                    Application.OpenURL(linkInfo[1]);

                return;
            }

            //handle grantGems-[rewardQuantity]
            else if (link.Contains("grantGems-"))
            {
                //Get the rewardAmount from the string.
                link = link.Replace("grantGems-", string.Empty);
                var linkInfo = link.Split('-');

                var gemReward = 0;
                if (!Int32.TryParse(linkInfo[0], out gemReward))
                {
                    Debug.LogWarning("Sony.Engagement: Cannot parse reward amount.");
                    return;
                }

                if (linkInfo.Length == 2)
                    Application.OpenURL(linkInfo[1]);

                return;
            }

            //handle grantBooster-[boosterName]-[rewardQuantity]-[hyperlink]
            else if (link.Contains("grantBooster-"))
            {
                //strip out 'grantBooster-' since the remainder is it's info.
                link = link.Replace("grantBooster-", string.Empty);
                var linkInfo = link.Split('-');

                // Only the listed booster name continues. Any other name stops here.
                switch (linkInfo[0])
                {
                    case "exampleBoosterName":
                        break;

                    default:
                        Debug.LogWarning("Sony.Engagement: Cannot parse reward type.");
                        return;
                }

                int boostReward = 1;
                // On a failed parse, TryParse leaves boostReward at 0 and processing continues.
                if (!Int32.TryParse(linkInfo[1], out boostReward))
                    Debug.LogWarning("Sony.Engagement: Cannot parse reward amount.");

                if (linkInfo.Length == 3)
                    Application.OpenURL(linkInfo[2]);

                return;
            }

            //Handle connectFacebook-[rewardQuantity]
            else if( link.Contains( "connectFacebook" ) )
            {
                // The amount is taken from after the first '-'. Login proceeds whether or not it
                // parses.
                if ( link.Contains( "-" ) )
                {
                    //we get the reward amount off the back of the string.
                    var substringed = link.Substring( link.IndexOf( "-" ) + 1 );

                    int reward;

                    Int32.TryParse( substringed, out reward );
                }

                ISocialService socialService = null;
                // Login happens only when the service loader exists and has an ISocialService.
                // Otherwise the link does nothing.
                if( Utils.MBSingleton<BaseServiceLoader>.Exists && Utils.MBSingleton<BaseServiceLoader>.Get.ServiceExists<ISocialService>() )
                {
                    socialService = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<ISocialService>();
                }

                if( socialService != null )
                {
                    socialService.Login();
                }

                return;
            }

            /*
             * Catching deeplinks with specific actions.
             * These are hard-coded links from Campaign Manager.
             * 
             */

            switch (link)
            {
                //Opens the user's email client and fills in an email to
                // game support with their player id and facebook id.
                //deeplink value:  emailSupport
                case "emailSupport":                        
                    EmailSupport();                        
                    break;
                
                //Opens the coin shop
                //deeplink value: showCoinShop
                case "showCoinShop":
                    sceneController.OpenCoinStorePopup();
                    break;

                //Opens the gem shop
                //deeplink value: showGemShop
                case "showGemShop":
                    sceneController.OpenGemStorePopup();
                    break;

                //Opens the lives shop
                //deeplink value: showLivesShop
                case "showLivesShop":
                    sceneController.DoOpenBuyLives();
                    break;

                //Opens the Settings Popup
                //deeplink value: showSettings
                case "showSettings":
                    sceneController.OpenSettingsPopup();
                    break;

                //Opens the Collection Popup
                //deeplink value: showCollection
                case "showCollection":
                    BaseHud hud = FindObjectOfType<BaseHud>();
                    hud.OnCollectionButtonClicked();
                    break;

                //Opens the game's app store page.
                //deeplink value: showAppStore
                case "showAppStore":
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.emojigame");
                    break;
                    
                //Opens the developers list of published apps on the Google Play Store.
                //deeplink value: showMoreGames
                case "showMoreGames":
                    Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
                    break;

                //Requests for push notification permission on iOS.
                case "requestPushPermission":
                    SonyServices.RegisterForIosPushNotifications();
                    break;

                default:
                    Debug.LogWarning("Sony.Deeplinks: Supplied deeplink has no functionality: " + link);
                    return;
            }
        }

        #region Deeplink Functions
        private static void EmailSupport()
        {
            SaveService saveService = FindObjectOfType<SaveService>();

            var subject = WWW.EscapeURL("Emoji Movie Game Support");
            // EscapeURL turns spaces into '+', which mailto does not read as a space, so they
            // become %20.
            subject = subject.Replace("+", "%20");

            var fbId = string.Empty;

            if (AccessToken.CurrentAccessToken != null)
            {
                fbId = AccessToken.CurrentAccessToken.UserId;
            }
            // The final value is either the user id tagged "(Logged In)" or "(Not Logged In)".
            if (FB.IsLoggedIn)
            {
                fbId = AccessToken.CurrentAccessToken.UserId + " (Logged In)";
            }
            else
            {
                fbId = "(Not Logged In)";
            }

            var body =
                    "Your message here:\n\n\n" +
                    "Additional details:\n" +
                    "User ID: " + saveService.playerData.playerId + "\n" +
                    "Facebook ID: " + fbId + "\n" +
                    "Device Version: " + SystemInfo.deviceModel + "\n" +
                    "Client Version: " + CurrentBundleVersion.version + "\n" +
                    "OS: " + SystemInfo.operatingSystem;

            body = WWW.EscapeURL(body);
            // The body gets the same '+' to %20 swap so its spaces survive in the mailto link.
            body = body.Replace("+", "%20");

            var recipient = "support@gamesupport.example";

            string openUrl = "mailto:" + recipient + "?subject=" + subject + "&body=" + body;
            Application.OpenURL(openUrl);
        }
        #endregion
        /// <summary>
        /// The first Init wins. Later components leave the existing instance in place.
        /// </summary>
        public void Init()
        {
            if (instance != null)
                return;

            instance = this;
        }

        /// <summary>
        /// If there is a pending push deeplink saved by the engagements plugin, process it.
        /// </summary>
        public static void ProcessStoredNotification()
        {
            ProcessDeeplink( SonyServices.storedNotificationDeeplink );
        }

        #region IAP Reward Amounts

        /// <summary>
        /// Clear out the reward amount for a deeplink IAP
        /// </summary>
        public static void ClearRewardAmount(string productId)
        {
            //Clear our reward quantity, if exists.
            var indexKey = PlayerPrefsRewardKey + productId;
            // Clearing a product with no saved amount does nothing.
            if (PlayerPrefs.HasKey(indexKey))
            {
                PlayerPrefs.DeleteKey(indexKey);
            }
        }

        /// <summary>
        /// Saves reward amounts for deeplinked IAPs to PlayerPrefs
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="rewardAmount"></param>
        private static void SaveRewardAmount(string productId, int rewardAmount)
        {
            //Save the product ID and quantity to PlayerPrefs.
            var indexKey = PlayerPrefsRewardKey + productId;
            // Overwrites any earlier amount saved for this product.
            PlayerPrefs.SetInt(indexKey, rewardAmount);
        }

        /// <summary>
        /// Gets a reward amount for an in-app purchase.
        /// </summary>
        public static int? GetRewardAmount(string productId)
        {
            //Get our reward quantity, if exists.
            var indexKey = PlayerPrefsRewardKey + productId;
            if (PlayerPrefs.HasKey(indexKey))
            {
                return PlayerPrefs.GetInt(indexKey);
            }

            // Null separates "never saved" from a saved amount of 0.
            return null;
        }
        #endregion
    }
}
