/*
 * Backs the Favorites page, which lists saved favorites from the shared favorites view model. The
 * constructor reloads the list from storage each time the page is created. Deleting goes through a
 * context menu item, and a selection sends the user to the main page for that favorite's date.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using WordOfTheDay.ViewModel;
using SoldaVan.WordOfTheDay.Model;
using SoldaVan.WordOfTheDay.Common;

namespace SoldaVan.WordOfTheDay
{
    /// <summary>
    /// Class that represent the Favorite section of our application
    /// </summary>
    public partial class Favorites : PhoneApplicationPage
    {
        private VibrateController vibrate = VibrateController.Default;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Favorites()
        {
            InitializeComponent();

            ViewModelLocator.FavoritesStatic.RetrieveFavorites();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears the selection on each load so that coming back to the page leaves no item
            // selected.
            lstFavorites.SelectedIndex = -1;
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The menu item's data context is the bound favorite; mapping it to its list
                // container confirms that the favorite is still in the list before the container's
                // content is deleted.
                ListBoxItem listBoxItem = lstFavorites.ItemContainerGenerator.ContainerFromItem(menuItem.DataContext) as ListBoxItem;
                if (listBoxItem != null)
                {
                    ViewModelLocator.FavoritesStatic.DeleteFavorite(listBoxItem.Content);
                    lstFavorites.SelectedIndex = -1;
                }
            }
        }

        private void lstFavorites_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModelLocator.FavoritesStatic.CurrentFavorite != null)
            {
                // The filename parameter is the date as four-digit year, two-digit month and
                // two-digit day with no separators, the same form the cache files use for their
                // names.
                NavigationService.Navigate(new Uri(string.Format("/WordOfTheDay;component/MainPage.xaml?filename={0}", ViewModelLocator.FavoritesStatic.CurrentFavorite.Date.ToString("yyyyMMdd")), UriKind.Relative));
            }
        }

        private void appbarClose_Click(object sender, EventArgs e)
        {
            vibrate.Start(TimeSpan.FromMilliseconds(Constants.VIBRATE_TIMESPAN));
            NavigationService.Navigate(new Uri(string.Format("/WordOfTheDay;component/MainPage.xaml?filename={0}", string.Empty), UriKind.Relative));
        }
    }
}
