/*
 * Holds the English text shown for titles, the loading state, errors and the server setting as
 * const strings, which are copied into each assembly that reads them when it is compiled.
 */
namespace SoldaVan.WordOfTheDay.Common
{
    public static class LanguageStrings
    {
        public const string APPLICATION_TITLE = "word of the day";
        public const string TITLE_FAVORITES = "favorites";
        public const string TITLE_SETTINGS = "settings";
        public const string TITLE_TODAY = "today";
        public const string TITLE_YESTERDAY = "yesterday";

        public const string MAIN_LOADING = "Loading...";
        public const string SETTINGS_SERVER_ADDRESS = "Server address";
        public const string ERROR_CONTENT_RETRIEVAL_FAILED = "Error! Content retrieval failed, please check internet connection.";
        public const string ERROR_CONTENT_NO_WORD_DEFINED = "No words defined.";
    }
}
