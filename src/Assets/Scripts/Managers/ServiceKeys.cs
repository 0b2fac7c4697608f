/*
 * Static credentials and settings for the analytics, push and attribution services, exposed as
 * read-only properties and public static fields.
 */
namespace Sony {
    public class ServiceKeys {
        /// <summary>
        /// These getter properties return a fixed value on every read, while the fields below can
        /// be reassigned at runtime by any code.
        /// </summary>
        public static int SWRVE_APP_ID { get { return 0; } }
        public static string SWRVE_API_KEY { get { return "YOUR_SWRVE_API_KEY"; } }
        public static string DDNA_ENV_KEY { get { return "YOUR_DDNA_ENV_KEY"; } }
        public static string DDNA_COLLECT_URL { get { return "https://collect.deltadna.example/collect/api"; } }
        public static string DDNA_ENGAGE_URL { get { return "https://engage.deltadna.example"; } }
        public static bool AUTO_PUSH_OPTIN { get { return true; } }

        public static string GCM_SENDER_KEY = "YOUR_GCM_SENDER_ID";
        public static string GCM_NOTIFICATION_TITLE = "Pop Frenzy: Emoji Movie Game";
        public static string ADJUST_APP_TOKEN = "YOUR_ADJUST_APP_TOKEN";
        public static string ADJUST_TOKEN_PASSED = "YOUR_ADJUST_TOKEN_PASSED";
        public static string ADJUST_TOKEN_FAILED = "YOUR_ADJUST_TOKEN_FAILED";
        public static string ADJUST_TOKEN_UNKNOWN = "YOUR_ADJUST_TOKEN_UNKNOWN";
        public static string ADJUST_TOKEN_NOTVERIFIED = "YOUR_ADJUST_TOKEN_NOTVERIFIED";
        public static string ADJUST_TOKEN_FIRSTPURCHASE = "YOUR_ADJUST_TOKEN_FIRSTPURCHASE";
    }
}
