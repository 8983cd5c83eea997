// Stands in for the Facebook SDK: the sign-in dialog signs in at once and hands out a token, and a
// post is printed instead of sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook
{
    public class FacebookOAuthResult
    {
        public bool IsSuccess { get; internal set; }
        public string AccessToken { get; internal set; }
        public string ErrorDescription { get; internal set; }
    }

    public class FacebookApiEventArgs : EventArgs
    {
        private readonly object mResult;

        public FacebookApiEventArgs(Exception error, object result)
        {
            Error = error;
            mResult = result;
        }

        public Exception Error { get; private set; }

        public object GetResultData()
        {
            return mResult;
        }
    }

    public class FacebookClient
    {
        private static int mPosts;

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }

        public event EventHandler<FacebookApiEventArgs> PostCompleted;

        // The user refuses the sign-in; only a test's own call sets it.
        internal static bool SignInDenied { get; set; }

        // The dialog signs the user in at once: the URL is already the redirect with the token.
        public Uri GetLoginUrl(object parameters)
        {
            string redirect = (string)((IDictionary<string, object>)parameters)["redirect_uri"];
            if (SignInDenied)
                return new Uri(redirect + "?error=access_denied&error_description=" + Uri.EscapeDataString("The user denied the request."));
            return new Uri(redirect + "#access_token=" + Guid.NewGuid().ToString("N") + "&expires_in=3600");
        }

        // True for the dialog's redirect; its fragment or query holds the token or the error.
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult result)
        {
            result = null;
            if (!url.AbsolutePath.EndsWith("/connect/login_success.html"))
                return false;
            Dictionary<string, string> values = (url.Fragment.TrimStart('#') + "&" + url.Query.TrimStart('?'))
                .Split('&').Where(pair => pair.Contains("="))
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
            result = new FacebookOAuthResult();
            result.IsSuccess = values.ContainsKey("access_token");
            result.AccessToken = result.IsSuccess ? values["access_token"] : null;
            result.ErrorDescription = values.ContainsKey("error_description") ? values["error_description"] : null;
            return true;
        }

        public void PostAsync(string path, object parameters)
        {
            var values = (IDictionary<string, object>)parameters;
            Phone.Device.Print("[facebook] " + path + ": " + values["message"]);
            FacebookApiEventArgs args = string.IsNullOrEmpty(AccessToken)
                ? new FacebookApiEventArgs(new InvalidOperationException("An active access token must be used."), null)
                : new FacebookApiEventArgs(null, new Dictionary<string, object> { { "id", "post_" + (++mPosts) } });
            Phone.Device.Current.Post(() => PostCompleted?.Invoke(this, args));
        }
    }
}
