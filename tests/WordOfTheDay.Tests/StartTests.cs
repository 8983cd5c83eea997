/*
 * Checks the first screen after launch, with no command sent: the main page on today's date, today
 * and next disabled in the app bar, the tile at count 0, and today's word shown.
 */
using System;
using Xunit;

namespace WordOfTheDay.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsMainPageOnTodaysWord()
        {
            using (var phone = new PhoneSession())
            {
                string screen = phone.Screen.ToString();
                Assert.Contains("== MainPage ==", screen);
                Assert.Contains("dpkDisplayDate: " + DateTime.Now.ToString("yyyy-MM-dd"), screen);
                Assert.Contains("[appbar] previous, today (disabled), save, next (disabled)", screen);
                Assert.Contains("[tile] Word of the day, count 0", screen);
                PhoneSession.AssertShows(screen, DateTime.Now);
            }
        }
    }
}
