/*
 * Each test drives the app through a PhoneSession, which resets the phone unless told otherwise,
 * points the app at the local word server and launches it. The test then checks three things after
 * each command: the printed screen, the server's log and the isolated storage settings. Every
 * session sits in a using block, so Dispose closes the app before the next test starts. Tests that
 * must see settings left by an earlier launch pass fresh: false, and static switches such as
 * FacebookClient.SignInDenied and LicenseInformation.Trial are set before the command they should
 * affect.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using Facebook;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using SoldaVan.WordOfTheDay.Common;
using Xunit;

namespace WordOfTheDay.Tests
{
    // About, Facebook, push notifications and the app's lifecycle.
    public class AppTests
    {
        [Fact]
        public void AboutShowsTheVersionMailsUsOpensTheReviewAndCloses()
        {
            using (var phone = new PhoneSession())
            {
                string version = typeof(App).Assembly.GetName().Version.ToString(3);
                Assert.Contains("txblApplicationDetails: Word of the day - v" + version, phone.Send("tap about"));
                Assert.Contains("[email] to=contact@wordapp.example subject=Contact - Word of the day v" + version, phone.Send("tap email"));
                Assert.Contains("[marketplace] review", phone.Send("tap rate"));
                Assert.Contains("== MainPage ==", phone.Send("tap close"));
            }
        }

        [Fact]
        public void TheWordIsPostedToFacebookOnceAfterSigningIn()
        {
            using (var phone = new PhoneSession())
            {
                // The expected post is built from the same word the main page shows for today, and
                // its \\n pairs are matched as a literal backslash followed by n.
                var word = Words.For(DateTime.Now);
                string output = phone.Send("tap post to facebook");
                Assert.Contains("[facebook] me/feed: " + word.Word.ToUpper() + " (" + word.Pronunciation + "): \\n\\n1. " + word.Definitions[0], output);
                Assert.Contains("[message] Confirmation: Word posted successfully", output);
                // Switching away and back must not send the post a second time.
                Assert.DoesNotContain("[facebook]", phone.Send("deactivate", "activate"));
            }
        }

        [Fact]
        public void ARefusedSignInShowsTheErrorAndGoesBack()
        {
            using (var phone = new PhoneSession())
            {
                // Set after launch, so only the sign-in started by the next tap is refused.
                FacebookClient.SignInDenied = true;
                string output = phone.Send("tap post to facebook");
                Assert.Contains("[message] Error: The user denied the request.", output);
                Assert.DoesNotContain("[facebook]", output);
                // Going back means the last screen printed is the main page, still on today's
                // word.
                PhoneSession.AssertShows(output, DateTime.Now);
            }
        }

        [Fact]
        public void TheSubscriptionRegistersOneDeviceIdAndAFailureClearsTheFlag()
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            string subscription = "ChannelURI=http://push.example/channel/";
            // The offset is encoded as hours times 100 plus minutes: UTC+5:30 gives 530, and
            // UTC-3:30 gives -300 + -30 = -330.
            string rest = " Timezone=" + (offset.Hours * 100 + offset.Minutes) + " AppVersion=" + typeof(App).Assembly.GetName().Version;
            Guid deviceId;
            using (new PhoneSession())
            {
                deviceId = (Guid)IsolatedStorageSettings.ApplicationSettings[Constants.APP_SET_PN_DEVICE_ID];
                Assert.Contains("[subscribe] DeviceId=" + deviceId + " " + subscription, PhoneSession.ServerLog.ToString());
                Assert.Contains(rest, PhoneSession.ServerLog.ToString());
                Assert.True(IsolatedStorageSettings.ApplicationSettings.Contains(Constants.APP_SET_PN_REGISTERED));
            }
            // fresh: false keeps the stored device id, and the port 1 address, where the test
            // expects no server, makes the subscription fail, so the error is shown and the
            // registered flag is removed.
            using (var phone = new PhoneSession("http://127.0.0.1:1", fresh: false))
            {
                Assert.Equal(deviceId, IsolatedStorageSettings.ApplicationSettings[Constants.APP_SET_PN_DEVICE_ID]);
                Assert.Contains("[message] Error (199)", phone.Screen.ToString());
                Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains(Constants.APP_SET_PN_REGISTERED));
            }
        }

        [Fact]
        public void ACorruptDeviceIdIsReplaced()
        {
            // The reset comes first, so the bad value is the only device id stored, and Save makes
            // the next launch read it.
            Phone.Device.Reset();
            IsolatedStorageSettings.ApplicationSettings[Constants.APP_SET_PN_DEVICE_ID] = "not a guid";
            IsolatedStorageSettings.ApplicationSettings.Save();
            using (new PhoneSession(fresh: false))
            {
                object deviceId = IsolatedStorageSettings.ApplicationSettings[Constants.APP_SET_PN_DEVICE_ID];
                // The launch swapped the string for a new Guid and subscribed with that Guid.
                Assert.IsType<Guid>(deviceId);
                Assert.Contains("[subscribe] DeviceId=" + deviceId, PhoneSession.ServerLog.ToString());
            }
        }

        [Fact]
        public void SwitchingAwayAndBackKeepsTheDayAndChecksTheTrialAgain()
        {
            DateTime yesterday = DateTime.Now.AddDays(-1);
            using (var phone = new PhoneSession())
            {
                // The trial ends while the app is away, so the activation must check the licence
                // again; the save tap then shows no offer.
                phone.Send("tap previous", "deactivate");
                LicenseInformation.Trial = false;
                PhoneSession.AssertShows(phone.Send("activate"), yesterday);
                Assert.DoesNotContain("[message] Trial", phone.Send("tap save"));
            }
            // Closing saved the day shown.
            Assert.Equal(yesterday.Date, ((DateTime)PhoneApplicationService.Current.State["WOTD_CurrentDate"]).Date);
        }
    }
}
