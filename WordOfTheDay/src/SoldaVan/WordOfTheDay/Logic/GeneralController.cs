/*
 * Keeps words and favorites in the application's isolated storage as SilverlightSerializer byte
 * arrays. Each cached word lives in its own file in the cache folder, named by its date. Favorites
 * are one list in favorites.dat at the store's root, always read whole, changed in memory and
 * written back whole. The cache methods catch errors and show a message box, while the favorites
 * methods let storage errors reach the caller and recover only from data that fails to
 * deserialize, by deleting the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using SoldaVan.WordOfTheDay.Model;
using Serialization;

namespace SoldaVan.WordOfTheDay.Logic
{
    public static class GeneralController
    {
        /// <summary>
        /// Writes the word to its date's file. With overwrite false, an existing file for that date
        /// is kept and nothing is written; with true, that file is deleted first. Any failure,
        /// including a null word, is caught and reported in a message box rather than thrown.
        /// </summary>
        public static void SaveWordToLocalCache(WordModel_old wordToCache, bool overwrite = false)
        {
            try
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The directory must exist before a file inside it can be created.
                    if (!isolatedStorage.DirectoryExists("cache")) isolatedStorage.CreateDirectory("cache");

                    string cacheFileName = GetCacheFilename(wordToCache.Date);

                    if (isolatedStorage.FileExists(cacheFileName))
                    {
                        if (!overwrite) return; // exit if we don't want to overwrite
                        // Deleting before writing leaves no bytes from a longer old file, since
                        // OpenOrCreate does not truncate.
                        isolatedStorage.DeleteFile(cacheFileName);
                    }

                    byte[] byteArray = SilverlightSerializer.Serialize(wordToCache);
                    using (IsolatedStorageFileStream stream = isolatedStorage.OpenFile(cacheFileName, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        stream.Write(byteArray, 0, byteArray.Length);
                        stream.Close();
                    }
                }
            }
            catch
            {
                MessageBox.Show("An error occured while saving the word to the local cache.", "Error (127)", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Returns null when no file exists for the date, when the stored bytes are not a
        /// WordModel_old, or when an error is caught; a caught error also shows a message box.
        /// </summary>
        public static WordModel_old LoadWordFromLocalCache(DateTime date)
        {
            WordModel_old wordModel = null;
            try
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isolatedStorage.FileExists(GetCacheFilename(date)))
                    {
                        // create a filestream and open the file requested
                        byte[] byteArray = null;
                        using (IsolatedStorageFileStream stream = isolatedStorage.OpenFile(GetCacheFilename(date), FileMode.Open, FileAccess.Read))
                        {
                            byteArray = new byte[stream.Length];
                            stream.Read(byteArray, 0, byteArray.Length);
                            stream.Close();
                        }
                        if (byteArray != null)
                        {
                            try
                            {
                                wordModel = SilverlightSerializer.Deserialize(byteArray) as WordModel_old;
                            }
                            catch
                            {
                                // Bytes that fail to deserialize are deleted, so the next load
                                // finds no file and the word can be cached again.
                                wordModel = null;
                                isolatedStorage.DeleteFile(GetCacheFilename(date));
                            }
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("An error occured while loading the word from the local cache.", "Error (127)", MessageBoxButton.OK);
            }
            return wordModel;
        }

        /// <summary>
        /// Returns true only when the loaded word is non-null; word is set either way, and it is
        /// null when the result is false.
        /// </summary>
        public static bool TryLoadWordFromLocalCache(DateTime date, out WordModel_old word)
        {
            word = LoadWordFromLocalCache(date);
            if (word != null) return true;
            return false;
        }

        static string GetCacheFilename(DateTime date)
        {
            // One file per calendar day: the time of day is dropped, so two dates on the same day
            // map to the same file in the cache folder.
            return Path.Combine("cache", date.ToString("yyyyMMdd") + ".dat");
        }

        /// <summary>
        /// Gets the items in the favorites list
        /// </summary>
        /// <returns>The list of all items in favorites list</returns>
        static List<FavoriteModel> GetFavorites()
        {
            // Stays null when the file is missing or cannot be read back as a list, so callers
            // must handle null as well as an empty list.
            List<FavoriteModel> favorites = null;
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStorage.FileExists("favorites.dat"))
                {
                    // create a filestream and open the file requested
                    byte[] byteArray = null;
                    using (IsolatedStorageFileStream stream = isolatedStorage.OpenFile("favorites.dat", FileMode.Open, FileAccess.Read))
                    {
                        byteArray = new byte[stream.Length];
                        stream.Read(byteArray, 0, byteArray.Length);
                        stream.Close();
                    }
                    if (byteArray != null)
                    {
                        try
                        {
                            // A payload of another type also gives null through the as cast, but
                            // only a thrown error deletes the file.
                            favorites = SilverlightSerializer.Deserialize(byteArray) as List<FavoriteModel>;
                        }
                        catch
                        {
                            favorites = null;
                            isolatedStorage.DeleteFile("favorites.dat");
                        }
                    }
                }
            }
            return favorites;
        }

        /// <summary>
        /// Deletes the whole file
        /// </summary>
        static void DeleteAllFavorites()
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStorage.FileExists("favorites.dat"))
                {
                    isolatedStorage.DeleteFile("favorites.dat");
                }
            }
        }

        /// <summary>
        /// Save the given favorites
        /// </summary>
        /// <param name="favorites"></param>
        static void SaveFavorites(List<FavoriteModel> favorites)
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isolatedStorage.DirectoryExists("cache")) isolatedStorage.CreateDirectory("cache");
                // Deleting first means the write below starts from an empty file, so a shorter
                // list leaves no trailing bytes.
                if (isolatedStorage.FileExists("favorites.dat"))
                {
                    isolatedStorage.DeleteFile("favorites.dat");
                }
                byte[] byteArray = SilverlightSerializer.Serialize(favorites);
                using (IsolatedStorageFileStream stream = isolatedStorage.OpenFile("favorites.dat", FileMode.OpenOrCreate, FileAccess.Write))
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Adds the provided word to the list of favorites
        /// </summary>
        /// <param name="favorite">Word to add as favorite</param>
        public static void AddToFavorites(FavoriteModel favorite)
        {
            // Rebuilds the list without any favorite on the same calendar day as the new one, then
            // appends the new one, so each day holds at most one favorite. For example, adding a
            // second word for a day already saved drops the first word.
            List<FavoriteModel> favorites = GetFavorites();
            List<FavoriteModel> results = new List<FavoriteModel>();

            if (favorites != null && favorites.Count > 0)
            {
                foreach (var fav in favorites)
                {
                    if (fav.Date.Date != favorite.Date.Date)
                    {
                        results.Add(fav);
                    }
                }
            }
            results.Add(favorite);

            SaveFavorites(results);
        }

        /// <summary>
        /// Gets the list of words that are in the favorites
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<FavoriteModel> RetrieveFavorites()
        {
            // Always returns a new collection, empty when nothing is stored; items are sorted by
            // word through FavoriteModel.CompareTo, not by date.
            ObservableCollection<FavoriteModel> wordList = new ObservableCollection<FavoriteModel>();
            List<FavoriteModel> favorites = GetFavorites();
            if (favorites != null && favorites.Count > 0)
            {
                favorites.Sort();
                foreach (var item in favorites)
                {
                    wordList.Add(item);
                }
            }
            return wordList;
        }

        /// <summary>
        /// Deletes the given favorite from the list
        /// </summary>
        /// <param name="date">The date of the favorite to delete</param>
        public static void DeleteFavorite(DateTime date)
        {
            // Every favorite on the given calendar day is removed, which matches how
            // AddToFavorites keys its entries by day.
            List<FavoriteModel> favorites = GetFavorites();
            List<FavoriteModel> results = new List<FavoriteModel>(); 

            if (favorites != null && favorites.Count > 0)
            {
                foreach (var fav in favorites)
                {
                    if (fav.Date.Date != date.Date)
                    {
                        results.Add(fav);
                    }
                }
            }

            // An empty result removes the file instead of saving an empty list, so a later read
            // returns null and RetrieveFavorites gives an empty collection.
            if (results.Count > 0)
                SaveFavorites(results);
            else
                DeleteAllFavorites();
        }

        /// <summary>
        /// Deletes only the files directly inside the folder; subfolders and the folder itself
        /// remain, and a missing folder does nothing. Passing "cache" empties the word cache.
        /// </summary>
        public static void DeleteFilesInFolder(string folderName)
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStorage.DirectoryExists(folderName))
                {
                    string[] files = isolatedStorage.GetFileNames(folderName + "/*");
                    for (int i = 0; i < files.Length; i++)
                    {
                        isolatedStorage.DeleteFile(Path.Combine(folderName, files[i]));
                    }
                }
            }
        }
    }
}
