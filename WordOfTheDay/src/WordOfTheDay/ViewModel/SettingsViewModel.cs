/*
 * View model for the settings page: it exposes fixed labels and a server address. The address is
 * read from SettingsController when the view model is created and written back only when
 * SavePageData is called.
 */
using GalaSoft.MvvmLight;
using SoldaVan.WordOfTheDay.Logic;

/* This view model section keeps the viewmodel (enities) for each of the relevant
 * screens(view/xaml) in the app */

namespace WordOfTheDay.ViewModel
{
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// The <see cref="ServerAddress" /> property's name.
        /// </summary>
        public const string ServerAddressPropertyName = "ServerAddress";

        private string mApplicationTitle = "word of the day";
        public string ApplicationTitle { get { return mApplicationTitle; } }

        private string mPageName = "settings";
        public string PageName { get { return mPageName; } }

        private string mServerAddressLabel = "Server address";
        public string ServerAddressLabel { get { return mServerAddressLabel; } }

        private string mServerAddress = string.Empty;
        public string ServerAddress 
        { 
            get 
            {
                return mServerAddress;
            }
            set
            {
                // Equal strings return without a notification, so reloading an unchanged address
                // raises no change.
                if (mServerAddress == value)
                {
                    return;
                }

                var oldValue = mServerAddress;
                mServerAddress = value;
                // The last argument broadcasts the old and new values through the MVVM Light
                // messenger as well as raising PropertyChanged.
                RaisePropertyChanged(ServerAddressPropertyName, oldValue, value, true);
            }
        }

        public SettingsViewModel()
        {
            LoadPageData();
        }

        public void LoadPageData()
        {
            ServerAddress = SettingsController.GetServerAddress();
        }

        public void SavePageData()
        {
            SettingsController.SetServerAddress(ServerAddress);
        }
    }
}
