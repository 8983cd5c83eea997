/*
 * Tests that drive a phone session with text commands and check its output. They cover how
 * definitions and examples are formatted, with the expected text built from the Words list. They
 * also cover reading from the disk cache and deleting unreadable cache files, and reusing a word
 * held in memory once the server address no longer answers. The last two cover shake detection
 * from simulated accelerometer readings and the memory cache key format. Sessions share the app's
 * isolated storage and settings, so files written in one test are seen by later sessions.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Devices.Sensors;
using SoldaVan.WordOfTheDay.Common;
using SoldaVan.WordOfTheDay.Model;
using Xunit;

namespace WordOfTheDay.Tests
{
    // The rules that the word of the day jobs rest on.
    public class WordRulesTests
    {
        /// <summary>
        /// Used as the server address wherever a test expects every fetch to end in "Content
        /// retrieval failed".
        /// </summary>
        private const string DeadServer = "http://127.0.0.1:1";
        /// <summary>
        /// Read once when the class loads, so every test means this same moment by "today".
        /// </summary>
        private static readonly DateTime Today = DateTime.Now;

        [Fact]
        public void DefinitionsAreNumberedWithExamplesUnderTheirOwnHeading()
        {
            using (var phone = new PhoneSession())
            {
                foreach (DateTime day in new[] { new DateTime(1999, 5, 3), new DateTime(1999, 5, 7) })
                {
                    // For counts days from 1999-05-03 modulo the list length, so these two dates
                    // pick entries 0 and 4 (modulo the count).
                    WordModel word = Words.For(day);
                    var parts = word.Definitions.Select((text, i) => (i + 1) + ". " + text).ToList();
                    // The heading appears only when there are examples, and example numbering
                    // restarts at 1.
                    if (word.Examples.Count > 0)
                        parts.Add("Examples:");
                    parts.AddRange(word.Examples.Select((text, i) => (i + 1) + ". " + text));
                    string output = phone.Send("date " + day.ToString("yyyy-MM-dd"));
                    // "\\n\\n" is a literal backslash-n pair, so parts are separated by escaped
                    // newlines and the line ends with a real newline.
                    Assert.Contains("txblDefinitions: " + string.Join("\\n\\n", parts) + Environment.NewLine, output);
                }
            }
        }

        [Fact]
        public void AWordIsReadBackFromTheDiskCacheAndAnUnreadableFileIsDeleted()
        {
            using (new PhoneSession())
            {
            }
            // For example, with today as 1999-05-03 this is cache/19990502.dat.
            string yesterdayFile = "cache/" + Today.AddDays(-1).ToString("yyyyMMdd") + ".dat";
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var writer = new StreamWriter(store.OpenFile(yesterdayFile, FileMode.Create)))
                    writer.Write("not a word");

                // With fresh set to false the written file stays, and the unreachable server means
                // yesterday can only come from disk.
                using (var phone = new PhoneSession(DeadServer, fresh: false))
                {
                    PhoneSession.AssertShows(phone.Screen.ToString(), Today);
                    Assert.Contains("txblWord: Error! Content retrieval failed", phone.Send("tap previous"));
                    Assert.False(store.FileExists(yesterdayFile));
                }
            }
        }

        [Fact]
        public void AWordShownOnceComesFromMemory()
        {
            using (var phone = new PhoneSession())
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    store.DeleteFile("cache/" + Today.ToString("yyyyMMdd") + ".dat");
                // Once today's file is gone and the server is unreachable, only the session's
                // memory can satisfy "tap today".
                IsolatedStorageSettings.ApplicationSettings[Constants.APP_SET_SERVER_ADDRESS] = DeadServer;
                Assert.Contains("txblWord: Error! Content retrieval failed", phone.Send("tap previous"));
                PhoneSession.AssertShows(phone.Send("tap today"), Today);
            }
        }

        [Fact]
        public void OnlyQuickRepeatedJoltsMakeAShake()
        {
            var detector = new ShakeDetector();
            int shakes = 0;
            detector.ShakeEvent += (sender, e) => shakes++;
            detector.Start();
            DateTimeOffset time = DateTimeOffset.Now;

            // Tilted slowly on its side, then one jolt and back.
            for (int i = 0; i <= 10; i++)
                Accelerometer.Read(i / 10.0, 0, i / 10.0 - 1, time.AddMilliseconds(20 * i));
            Accelerometer.Read(1, 0, 0, time.AddMilliseconds(400));
            Accelerometer.Read(-1, 0, 0, time.AddMilliseconds(420));
            Accelerometer.Read(1, 0, 0, time.AddMilliseconds(440));
            // Three quick readings are not enough for a shake.
            Assert.Equal(0, shakes);

            // Jolts spread out are no shake; a burst of them is one.
            for (int i = 0; i < 4; i++)
                Accelerometer.Read(i % 2 == 0 ? -1 : 1, 0, 0, time.AddMilliseconds(1000 + 300 * i));
            // Four jolts 300 ms apart still make no shake.
            Assert.Equal(0, shakes);
            for (int i = 0; i < 10; i++)
                Accelerometer.Read(i % 2 == 0 ? -1 : 1, 0, 0, time.AddMilliseconds(3000 + 20 * i));
            // Ten alternating readings 20 ms apart raise exactly one event.
            Assert.Equal(1, shakes);
        }

        [Fact]
        public void TheMemoryCacheKeyIsTheDateAsYearMonthDay()
        {
            // Time of day is ignored, so 23:59 still maps to 19990503.
            Assert.Equal("19990503", Helpers.GetKeyForDate(new DateTime(1999, 5, 3, 23, 59, 0)));
        }
    }
}
