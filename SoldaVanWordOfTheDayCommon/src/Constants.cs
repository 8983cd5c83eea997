/*
 * Holds the compile-time values the app shares: page URIs and server URLs with composite-format
 * slots, file and folder names, settings keys and gesture limits. Being const, each value is
 * copied into every assembly that reads it, so a change takes effect only after those assemblies
 * are rebuilt.
 */
namespace SoldaVan.WordOfTheDay.Common
{
    public static class Constants
    {
        public const string FORMAT_TITLE_DATE = "D";

        /// <summary>
        /// The {0} slot is filled by composite formatting, and its query key is the same text as
        /// SESSION_KEY_FILENAME.
        /// </summary>
        public const string URI_MAIN_PAGE = @"/WordOfTheDay;component/MainPage.xaml?filename={0}";
        public const string URI_FAVORITES = @"/WordOfTheDay;component/Favorites.xaml";
        public const string URI_SETTINGS = @"/WordOfTheDay;component/Settings.xaml";
        public const string URI_ABOUT = @"/WordOfTheDay;component/About.xaml";

        public const string SESSION_KEY_FILENAME = "filename";

        /// <summary>
        /// Written in the form that API_MINIMUM_DATE_FORMAT describes: four digits of year, then
        /// two of month, then two of day.
        /// </summary>
        public const string API_MINIMUM_DATE = "19990503";
        public const string API_MINIMUM_DATE_FORMAT = "yyyyMMdd";


        public const string PHP_CACHING = @"http://wotd.example/caching.php";
        /// <summary>
        /// The three slots take year, month and day, in that order.
        /// </summary>
        public const string PHP_CACHING_WITH_PARAMS = @"http://wotd.example/caching.php?year={0}&month={1}&day={2}";
        public const string PHP_SUBSCRIBE_FORMAT = @"http://wotd.example/subscribe.php?DeviceId={0}&ChannelURI={1}&Timezone={2}&AppVersion={3}";

        public const string FB_LOGO = @"http://wotd.example/WordOfTheDay_Logo.png";
        public const string WOTD_MARKETPLACE_LINK = @"http://www.windowsphone.com/en-IE/apps/00000000-0000-0000-0000-000000000000";

        public const string STATE_CURRENT_DATE = "WOTD_CurrentDate";
        public const string FILE_MISSING = "[Missing file]";
        public const string FILE_XML_NAME_PREFIX = "WOTD_";
        /// <summary>
        /// Any name built from this pattern begins with FILE_XML_NAME_PREFIX and ends with
        /// FILE_XML_EXTENSION_WITH_DOT, so FILE_XML_SEARCH_PATTERN matches it; for example, {0}="A"
        /// and {1}="B" give WOTD_AB.xml.
        /// </summary>
        public const string FILE_XML_NAME_PATTERN = "WOTD_{0}{1}.xml";
        public const string FILE_XML_SEARCH_PATTERN = "WOTD_*.xml";
        public const string FILE_XML_EXTENSION = "xml";
        public const string FILE_XML_EXTENSION_WITH_DOT = @".xml";
        /// <summary>
        /// For four-digit years this gives the same text as Helpers.GetKeyForDate.
        /// </summary>
        public const string FILE_XML_TIMESTAMP_PATTERN = "yyyyMMdd";

        public const string DIR_AUDIO = @"audio";
        public const string DIR_CACHE = @"cache";

        public const string CACHE_EXTENSION = ".dat";

        public const string FAVORITES_FILENAME = @"favorites.dat";

        public const int GESTURE_THRESHOLD = 150;
        public const int VIBRATE_TIMESPAN = 20;
        
        public const string PN_CHANNEL_NAME = "WOTD_PushNotificationsChannel";

        /// <summary>
        /// These keys share the WOTD_ prefix with STATE_CURRENT_DATE and FILE_XML_NAME_PREFIX, so a
        /// new key must not repeat any of them.
        /// </summary>
        public const string APP_SET_PN_DEVICE_ID = "WOTD_PN_DeviceID";
        public const string APP_SET_PN_ALLOWED = "WOTD_PN_Allowed";
        public const string APP_SET_PN_REGISTERED = "WOTD_PN_Registered";
        public const string APP_SET_SERVER_ADDRESS = "WOTD_ServerAddress";

        /// <summary>
        /// Where words and subscriptions go while no server address is saved.
        /// </summary>
        public const string SERVER_ADDRESS_DEFAULT = @"http://wotd.example";

        /// <summary>
        /// A shake is SHAKE_JOLTS readings in a row, each at most SHAKE_GAP_MILLISECONDS after the
        /// one before, whose change from the reading before passes SHAKE_THRESHOLD (in g).
        /// </summary>
        public const double SHAKE_THRESHOLD = 1.0;
        /// <summary>
        /// By the rule above, three jolts spaced at most 200 ms apart span at most 2 × 200 = 400 ms
        /// from the first to the last.
        /// </summary>
        public const int SHAKE_JOLTS = 3;
        public const int SHAKE_GAP_MILLISECONDS = 200;

        public const string FB_APP_ID = "000000000000000";
        public const string FB_LOGIN_SUCCESS = @"https://www.facebook.com/connect/login_success.html";
        /// <summary>
        /// This is the same page as URI_MAIN_PAGE, but its {0} slot fills a different query key.
        /// </summary>
        public const string URI_MAIN_PAGE_FB_TOKEN = @"/WordOfTheDay;component/MainPage.xaml?FB_access_token={0}";
    }
}
