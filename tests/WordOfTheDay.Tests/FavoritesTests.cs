/*
 * Checks favourites. With a trial licence, both save and the favourites list show the full-version
 * offer, and no favorites.dat is written. With full: true, days can be saved, listed by word,
 * opened and deleted, and the file goes away when the last one is deleted. FavoriteModel.CompareTo
 * is also checked directly.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using SoldaVan.WordOfTheDay.Model;
using Xunit;

namespace WordOfTheDay.Tests
{
    public class FavoritesTests
    {
        /// <summary>
        /// Both the save and the favourites taps show this same offer text.
        /// </summary>
        private const string Offer = "[message] Trial: Saving words into favorites is only available in FULL version.";
        private static readonly DateTime Today = DateTime.Now.Date;

        [Fact]
        public void ATrialOffersTheFullVersionInsteadOfFavorites()
        {
            using (var phone = new PhoneSession())
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // "ok" accepts the offer and opens the marketplace detail page, whereas "cancel"
                // below opens nothing and leaves the list closed.
                string output = phone.Send("tap save", "ok");
                Assert.Contains(Offer, output);
                Assert.Contains("[marketplace] detail", output);

                output = phone.Send("tap favorites", "cancel");
                Assert.Contains(Offer, output);
                Assert.DoesNotContain("[marketplace]", output);
                Assert.DoesNotContain("== Favorites ==", output);
                Assert.False(store.FileExists("favorites.dat"));
            }
        }

        [Fact]
        public void FavoritesAreListedByWordOpenTheirDayAndCanBeDeleted()
        {
            using (var phone = new PhoneSession(full: true))
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Saving a day twice keeps one favourite for it.
                phone.Send("tap save", "tap previous", "tap save", "tap save");
                // The list is ordered by word, not by date: if yesterday's word were "abate" and
                // today's "candid", yesterday would be [0].
                DateTime[] days = new[] { Today, Today.AddDays(-1) }.OrderBy(day => Words.For(day).Word).ToArray();
                string output = phone.Send("tap favorites");
                Assert.Contains("== Favorites ==", output);
                Assert.Contains("[0] " + Words.For(days[0]).Word + " | " + days[0].ToString("d"), output);
                Assert.Contains("[1] " + Words.For(days[1]).Word + " | " + days[1].ToString("d"), output);
                Assert.DoesNotContain("[2]", output);

                PhoneSession.AssertShows(phone.Send("select 1"), days[1]);

                // Last keeps only the screen printed after the delete, so the list printed before
                // it cannot match the checks.
                output = PhoneSession.Last(phone.Send("tap favorites", "hold 0 delete"));
                Assert.Contains("[0] " + Words.For(days[1]).Word, output);
                Assert.DoesNotContain("[1]", output);
                // Closing and reopening reads the list again, which shows the deletion was kept.
                Assert.Contains("[0] " + Words.For(days[1]).Word, phone.Send("tap close", "tap favorites"));

                // Deleting the last one removes the file.
                phone.Send("hold 0 delete");
                Assert.False(store.FileExists("favorites.dat"));
                Assert.Contains("== MainPage ==", phone.Send("tap close"));
            }
        }

        [Fact]
        public void FavoritesCompareOnlyWithFavorites()
        {
            Assert.True(new FavoriteModel { Word = "abate" }.CompareTo(new FavoriteModel { Word = "candid" }) < 0);
            // Assert.Throws needs exactly Exception, not a subclass, when a favourite is compared
            // with something that is not a favourite.
            Assert.Throws<Exception>(() => new FavoriteModel().CompareTo("candid"));
        }
    }
}
