/*
 * Runs each word-of-the-day feature from a fresh launch against the local server and checks the
 * printed screens and isolated storage. The features are day navigation by buttons, swipes, picker
 * and shake; loading failures; pronunciation audio; the cache; and mail. PickWhileLoading queues a
 * second pick that runs right after the next command. This lets a test change the day while the
 * first day's word or sound is still on its way, and then check that each answer lands under its
 * own day.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using SoldaVan.WordOfTheDay.Model;
using WordOfTheDay.ViewModel;
using Xunit;

namespace WordOfTheDay.Tests
{
    // The word of the day jobs, each from the app's start against the replacement server.
    public class WordOfTheDayTests
    {
        /// <summary>
        /// Taken once for the class; AssertShows compares only the yyyy-MM-dd form, so its time
        /// part does not count.
        /// </summary>
        private static readonly DateTime Today = DateTime.Now;

        [Fact]
        public void SettingsShowTheAddressKeepItAndPointTheAppAtIt()
        {
            // serverAddress: null leaves the stored address alone, so after the reset the app uses
            // its default address, where the test expects no word to load.
            using (var phone = new PhoneSession(serverAddress: null))
            {
                Assert.Contains("txblWord: Error! Content retrieval failed", phone.Screen.ToString());
                Assert.Contains("tbxServerAddress: http://wotd.example", phone.Send("tap settings"));
                string output = phone.Send("type tbxServerAddress " + PhoneSession.ServerAddress, "tap save");
                PhoneSession.AssertShows(output, Today);
            }
            // A second launch without a reset shows the address typed in the first one, so it was
            // stored.
            using (var phone = new PhoneSession(serverAddress: null, fresh: false))
            {
                Assert.Contains("tbxServerAddress: " + PhoneSession.ServerAddress, phone.Send("tap settings"));
            }
        }

        [Fact]
        public void PreviousNextAndTodayNeverGoPastToday()
        {
            using (var phone = new PhoneSession())
            {
                PhoneSession.AssertShows(phone.Send("tap previous", "tap previous"), Today.AddDays(-2));
                PhoneSession.AssertShows(phone.Send("tap next"), Today.AddDays(-1));
                PhoneSession.AssertShows(phone.Send("tap today"), Today);
                // Next on today stays on today, and both today and next stay disabled.
                string output = phone.Send("tap next");
                PhoneSession.AssertShows(output, Today);
                Assert.Contains("[appbar] previous, today (disabled), save, next (disabled)", output);
            }
        }

        [Fact]
        public void SwipesOfMoreThan150PixelsChangeTheDay()
        {
            using (var phone = new PhoneSession())
            {
                // A positive swipe of 200 goes back a day, one of 100 is too short to count, and
                // -200 goes forward, except from today, where it stays.
                PhoneSession.AssertShows(phone.Send("swipe 200"), Today.AddDays(-1));
                PhoneSession.AssertShows(phone.Send("swipe 100"), Today.AddDays(-1));
                PhoneSession.AssertShows(phone.Send("swipe -200"), Today);
                PhoneSession.AssertShows(phone.Send("swipe -200"), Today);
            }
        }

        [Fact]
        public void APickedDayLoadsAndAFutureOneIsIgnored()
        {
            using (var phone = new PhoneSession())
            {
                DateTime leapDay = new DateTime(2020, 2, 29);
                // The leap day is a date that exists only in leap years.
                PhoneSession.AssertShows(phone.Send("date 2020-02-29"), leapDay);
                // A day three days ahead is ignored, and the leap day's word stays on screen.
                string output = phone.Send("date " + Today.AddDays(3).ToString("yyyy-MM-dd"));
                Assert.Contains("txblWord: " + Words.For(leapDay).Word, output);

                // A second day picked before the first one's word arrives: each word keeps its day.
                phone.PickWhileLoading(new DateTime(2021, 3, 2));
                // The queued pick wins: the first day's word arrives later but does not replace
                // the second day's, and both days then load their own words when picked again.
                PhoneSession.AssertShows(phone.Send("date 2021-03-01"), new DateTime(2021, 3, 2));
                PhoneSession.AssertShows(phone.Send("date 2021-03-01"), new DateTime(2021, 3, 1));
                PhoneSession.AssertShows(phone.Send("date 2021-03-02"), new DateTime(2021, 3, 2));
            }
        }

        [Fact]
        public void ADayWithNoWordShowsTheErrorAndTheButtonsComeBack()
        {
            using (var phone = new PhoneSession())
            {
                // This is one day before the earliest day the shake test accepts, so no word comes
                // back; the error is shown and all four buttons are enabled again.
                string output = phone.Send("date 1999-05-02");
                Assert.Contains("txblWord: Error! Content retrieval failed", output);
                Assert.Contains("[appbar] previous, today, save, next", output);
                PhoneSession.AssertShows(phone.Send("tap today"), Today);
            }
        }

        [Fact]
        public void AShakeShowsARandomDaySinceTheFirstWord()
        {
            using (var phone = new PhoneSession())
            {
                string output = phone.Send("shake");
                // The last date printed is the one the shake landed on.
                DateTime day = DateTime.ParseExact(Regex.Matches(output, @"dpkDisplayDate: (\S+)").Last().Groups[1].Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                Assert.InRange(day, new DateTime(1999, 5, 3), Today.Date);
                PhoneSession.AssertShows(output, day);
            }
        }

        [Fact]
        public void PlayDownloadsThePronunciationIntoAudioAndPlaysIt()
        {
            using (var phone = new PhoneSession())
            {
                // The sound is played from the 64 bytes downloaded and saved under audio/, with
                // the file name taken from the word's audio URL.
                Assert.Contains("[sound] 64 bytes", phone.Send("tap play"));
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (Stream file = store.OpenFile("audio/" + Path.GetFileName(ViewModelLocator.MainStatic.CurrentWordAudioFileURL), FileMode.Open))
                    Assert.Equal(64, file.Length);

                // Another day picked while it downloads: the sound is still kept under its own name.
                string audio = "audio/" + Words.For(Today.AddDays(-1)).Word + ".mp3";
                phone.Send("tap previous");
                phone.PickWhileLoading(Today.AddDays(-2).Date);
                Assert.Contains("[sound] 64 bytes", phone.Send("tap play"));
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    Assert.True(store.FileExists(audio));
            }
        }

        [Fact]
        public void ClearingTheCacheAsksFirstThenEmptiesMemoryAudioAndWordFiles()
        {
            using (var phone = new PhoneSession())
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Today's word file is named by its date as eight digits, year then month then
                // day.
                string todayFile = "cache/" + Today.ToString("yyyyMMdd") + ".dat";
                // Cancelling the warning leaves the word file in place.
                phone.Send("tap play", "tap clear cache", "cancel");
                Assert.True(store.FileExists(todayFile));

                Assert.Contains("[message] Warning!: Are you sure you want to clear the local cache?", phone.Send("tap clear cache", "ok"));
                Assert.Empty(store.GetFileNames("cache/*"));
                Assert.Empty(store.GetFileNames("audio/*"));

                // Not in memory nor on disk: today's word is downloaded and saved again.
                PhoneSession.AssertShows(phone.Send("tap previous", "tap next"), Today);
                Assert.True(store.FileExists(todayFile));
            }
        }

        [Fact]
        public void SendViaEmailComposesTheWordPronunciationAndDefinitions()
        {
            using (var phone = new PhoneSession())
            {
                WordModel word = Words.For(Today);
                string output = phone.Send("tap send via email");
                // The mail has no recipient; the word appears in upper case in the subject and the
                // body, followed by its pronunciation and then its numbered definitions.
                Assert.Contains("[email] to= subject=Word of the day - " + word.Word.ToUpper()
                    + " body=" + word.Word.ToUpper() + " (" + word.Pronunciation + "): \\n\\n1. " + word.Definitions[0], output);
            }
        }
    }
}
