using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SoldaVan.WordOfTheDay.Model;

namespace WordOfTheDay.Tests
{
    // The replacement server's word list, to tell which word a day should show.
    public static class Words
    {
        private static readonly List<WordModel> mWords = JsonConvert.DeserializeObject<List<WordModel>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "words.json")));

        public static WordModel For(DateTime date)
        {
            return mWords[(date.Date - new DateTime(1999, 5, 3)).Days % mWords.Count];
        }

    }
}
