/*
 * Keeps the server address in the app's isolated storage settings and falls back to a built-in
 * default whenever nothing usable is stored. Reads go through GetSetting, which turns a missing
 * key into an empty string. Writes go through PutSetting, which trims the value and saves the
 * store at once.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using SoldaVan.WordOfTheDay.Common;

namespace SoldaVan.WordOfTheDay.Logic
{
    public static class SettingsController
    {
        #region Public Methods

        /// <summary>
        /// The server that words and subscriptions go to; the default one while none is saved.
        /// </summary>
        public static String GetServerAddress()
        {
            String address = GetSetting(Constants.APP_SET_SERVER_ADDRESS);
            // Because PutSetting trims the value, saving "   " stores an empty string, and the
            // next read returns the default again.
            return String.IsNullOrEmpty(address) ? Constants.SERVER_ADDRESS_DEFAULT : address;
        }

        public static void SetServerAddress(String address)
        {
            PutSetting(Constants.APP_SET_SERVER_ADDRESS, address);
        }
        #endregion

        #region Private Methods

        #region Settings
        private static String GetSetting(String key)
        {
            String value = String.Empty;

            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<String>(key, out value))
            {
                return value;
            }
            else
            {
                return String.Empty;
            }
        }

        private static void PutSetting(String key, String value)
        {
            // Add is used only for a new key, because adding a key that already exists throws
            // instead of replacing the value.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
                IsolatedStorageSettings.ApplicationSettings[key] = value.Trim();
            else
                IsolatedStorageSettings.ApplicationSettings.Add(key, value.Trim());

            // Saving right away writes the value to storage, so it survives the app closing.
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
        #endregion

        #endregion

    }
}
