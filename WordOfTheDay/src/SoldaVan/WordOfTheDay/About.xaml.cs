/*
 * Backs the About page: the constructor reads the running assembly's version once, and the Loaded
 * handler writes it and fixed texts into the page's text blocks. The e-mail and rate buttons hand
 * off to the phone's e-mail compose and marketplace review tasks. The close button vibrates
 * briefly, then navigates to the main page with an empty filename parameter.
 */
using System;
using System.Reflection;
using System.Windows;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using SoldaVan.WordOfTheDay.Common;

namespace SoldaVan.WordOfTheDay
{
    /// <summary>
    /// Class that represent the About section of the application
    /// </summary>
    public partial class About : PhoneApplicationPage
    {
        private VibrateController vibrate = VibrateController.Default;
        private string version = string.Empty;

        /// <summary>
        /// Default constructor 
        /// </summary>
        public About()
        {
            InitializeComponent();

            Assembly me = Assembly.GetExecutingAssembly();
            AssemblyName meName = new AssemblyName(me.FullName);
            version = meName.Version.ToString(3);
        }


        private void appbarClose_Click(object sender, EventArgs e)
        {
            vibrate.Start(TimeSpan.FromMilliseconds(Constants.VIBRATE_TIMESPAN));
            // An empty filename is passed here, while the Favorites page passes a date in this
            // same parameter.
            NavigationService.Navigate(new Uri(string.Format("/WordOfTheDay;component/MainPage.xaml?filename={0}", string.Empty), UriKind.Relative));
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            txblApplicationDetails.Text = "Word of the day - v" + version;
            txblCopyright.Text = "Copyright © 2011 Sample Studio";
            txblContact.Text = "Please contact us if you have any questions, suggestions or any ideas on how we can make the app any better.";
            txblRate.Text = "If you’ve enjoyed using it, please take the time and rate it. Your feedback is very important to us.";
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask task = new EmailComposeTask();
            task.To = "contact@wordapp.example";
            task.Subject = "Contact - Word of the day v" + version;
            task.Show();
        }

        private void btnRate_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();
        }
    }
}
