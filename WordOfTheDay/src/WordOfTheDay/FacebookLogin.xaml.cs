using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using Facebook;

using SoldaVan.WordOfTheDay.Common;

namespace WordOfTheDay
{
    /// <summary>
    /// Signs in to Facebook in a browser and hands the access token back to the main page, which
    /// posts the word.
    /// </summary>
    public partial class FacebookLogin : PhoneApplicationPage
    {
        private FacebookClient _fb = new FacebookClient();

        // Constructor
        public FacebookLogin()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The login dialog returns to its success page with the token, or the error, in the URL.
            var parameters = new Dictionary<string, object>();
            parameters["client_id"] = Constants.FB_APP_ID;
            parameters["redirect_uri"] = Constants.FB_LOGIN_SUCCESS;
            parameters["response_type"] = "token";
            parameters["display"] = "touch";
            parameters["scope"] = "publish_stream";

            webBrowser.Navigate(_fb.GetLoginUrl(parameters));
        }

        private void webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            FacebookOAuthResult oauthResult;
            // Pages of the dialog itself are passed over until it returns.
            if (!_fb.TryParseOAuthCallbackUrl(e.Uri, out oauthResult))
                return;

            if (oauthResult.IsSuccess)
            {
                NavigationService.Navigate(new Uri(string.Format(Constants.URI_MAIN_PAGE_FB_TOKEN, Uri.EscapeDataString(oauthResult.AccessToken)), UriKind.Relative));
            }
            else
            {
                MessageBox.Show(oauthResult.ErrorDescription, "Error", MessageBoxButton.OK);
                NavigationService.GoBack();
            }
        }
    }
}
