using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using WordOfTheDay.ViewModel;

namespace SoldaVan.WordOfTheDay
{
    public partial class Settings : PhoneApplicationPage
    {
        // Constructor
        public Settings()
        {
            // The Loaded handler, not the constructor, fills the settings, so they are reloaded
            // each time the page is shown.
            InitializeComponent();
        }

        // Handles the loading of the settings page
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Update the UI with the current settings
            ViewModelLocator.SettingsStatic.LoadPageData();
        }

        // Event handler for when user clicks on Close button in the ApplicationBar
        private void appbarClose_Click(object sender, EventArgs e)
        {
            // The filename parameter is always empty here, so the main page gets the key with no
            // value.
            NavigationService.Navigate(new Uri(string.Format("/WordOfTheDay;component/MainPage.xaml?filename={0}",
                    string.Empty), UriKind.Relative));
        }

        // Event handler for when user clicks on Save button in the ApplicationBar
        private void appbarSave_Click(object sender, EventArgs e)
        {
            // Update the settings
            ViewModelLocator.SettingsStatic.SavePageData();

            // Navigate to main page
            NavigationService.Navigate(new Uri(string.Format("/WordOfTheDay;component/MainPage.xaml?filename={0}",
                    string.Empty), UriKind.Relative));
        }

        
    }
}
