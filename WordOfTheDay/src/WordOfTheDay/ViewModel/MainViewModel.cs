using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;


using Newtonsoft.Json;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;

using SoldaVan.WordOfTheDay.Model;
using SoldaVan.WordOfTheDay.Logic;
using SoldaVan.WordOfTheDay.Common;

namespace WordOfTheDay.ViewModel
{
    /// <summary>
    /// View model for the main page. mWords caches words in memory by date key, and the local cache
    /// keeps them on disk between runs.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        // Delegate for when the progress bar's state changes
        public delegate void ProgressBarIndeterminateChanged(bool value);
        /// <summary>
        /// The setter of IsProgressBarIndeterminate calls this delegate without a null check, so a
        /// page must assign it before any loading starts.
        /// </summary>
        public ProgressBarIndeterminateChanged isProgressBarIndeterminateChanged;

        // Delegate for when the audio file is ready to be played
        public delegate void AudioReady(string filename);
        /// <summary>
        /// Set from the callback passed to PlayAudio and called with the isolated storage path once
        /// the audio file is on disk.
        /// </summary>
        public AudioReady audioReady;


        // Word data
        private string mWord = string.Empty;
        private string mPartOfSpeech = string.Empty;
        private string mPronunciation = string.Empty;
        private string mDefinitions = string.Empty;
        private string mExamples = string.Empty;

        // Contains the memory cache for the words
        private WordModel_old mCurrentWord;
        /// <summary>
        /// Keys come from Helpers.GetKeyForDate, and HttpJSONContentCompleted builds them as
        /// year*10000+month*100+day, for example 20240315 for 15 March 2024; the two must agree or
        /// cached words are missed.
        /// </summary>
        private Dictionary<string, WordModel_old> mWords;

        // Contains the currently displayed date
        private DateTime mCurrentDisplayDate = DateTime.Now;

        // Holds the current XML passed back from the WOTD
        private string mCurrentXML = string.Empty;

        // Holds whether the audio pronunciation button is available for use
        private bool mIsPlayAudioFileEnabled = false;

        // Holds whether the progress bar is indeterminate
        private bool mIsProgressBarIndeterminate = false;

        // Name of the property used to control whether the audio pronunciation button is enabled
        public const string IsPlayAudioFileEnabledPropertyName = "IsPlayAudioFileEnabled";

        // Name of the property used to control whether the progress bar is indeterminate, or not
        public const string IsProgressBarIndeterminatePropertyName = "IsProgressBarIndeterminate";


        // Constructor
        public MainViewModel()
        {
            mCurrentWord = new WordModel_old();
            mWords = new Dictionary<string, WordModel_old>();
            // mCurrentWord starts as an empty object rather than null, so IsWordDefined is true
            // before anything loads.
            mCurrentXML = string.Empty;

        }

        // Gets the currently displayed date or sets it
        public DateTime CurrentDisplayDate
        {
            get 
            { 
                return mCurrentDisplayDate; 
            }
            set 
            { 
                // No change notification is raised; only SaveStateData and LoadContent read this
                // value.
                mCurrentDisplayDate = value; 
            }
        }

        // Gets the audio file URL of the current word
        public string CurrentWordAudioFileURL
        {
            get
            {
                if (mCurrentWord == null)
                    return string.Empty;
                else
                    return mCurrentWord.AudioFileURL;
            }
        }

        // Gets or sets whether the audio pronunciation button is enabled
        public bool IsPlayAudioFileEnabled
        {
            get
            {
                return this.mIsPlayAudioFileEnabled;
            }

            set
            {
                if (this.mIsPlayAudioFileEnabled == value)
                {
                    return;
                }

                var oldValue = this.mIsPlayAudioFileEnabled;
                this.mIsPlayAudioFileEnabled = value;

                this.RaisePropertyChanged(IsPlayAudioFileEnabledPropertyName, oldValue, value, true);
            }
        }

        // Gets or sets whether the progress bar is indeterminate and
        // notifies the page of the change
        public bool IsProgressBarIndeterminate
        {
            get
            {
                return this.mIsProgressBarIndeterminate;
            }

            set
            {
                if (this.mIsProgressBarIndeterminate == value)
                {
                    return;
                }

                var oldValue = this.mIsProgressBarIndeterminate;
                this.mIsProgressBarIndeterminate = value;

                this.RaisePropertyChanged(IsProgressBarIndeterminatePropertyName, oldValue, value, true);

                // Called on every real change, including changes made in completion handlers.
                this.isProgressBarIndeterminateChanged(value);
            }
        }

        #region Properties accessed via data binding on the main page

        public string Word
        {
            get
            {
                // Both branches return mWord, so the status messages come back unchanged.
                if (string.Compare("Loading...", mWord) == 0 || string.Compare("Error! Content retrieval failed, please check internet connection.", mWord) == 0
                    || string.Compare("No words defined.", mWord) == 0)
                    return mWord;

                return mWord;
            }
            set
            {
                if (mWord == value)
                {
                    return;
                }

                var oldValue = mWord;
                mWord = value;

                // Update bindings, no broadcast
                this.RaisePropertyChanged(WordPropertyName, oldValue, value, true);
            }
        }

        public bool IsWordDefined
        {
            get
            {
                // True whenever a word object exists, even one without content.
                return (mCurrentWord == null ? false : true);
            }
        }

        public string PartOfSpeech
        {
            get
            {
                return mPartOfSpeech;
            }
            set
            {
                if (mPartOfSpeech == value)
                {
                    return;
                }

                var oldValue = mPartOfSpeech;
                mPartOfSpeech = value;


                // Update bindings, no broadcast
                this.RaisePropertyChanged(PartOfSpeechPropertyName, oldValue, value, true);
            }
        }

        public string Pronunciation
        {
            get
            {
                return mPronunciation;
            }
            set
            {
                if (mPronunciation == value)
                {
                    return;
                }

                var oldValue = mPronunciation;
                mPronunciation = value;

                // Update bindings, no broadcast
                this.RaisePropertyChanged(PronunciationPropertyName, oldValue, value, true);

            }
        }

        public string Definitions
        {
            get
            {
                return mDefinitions;
            }
            set
            {
                if (mDefinitions == value)
                {
                    return;
                }

                var oldValue = mDefinitions;
                mDefinitions = value;

                // Update bindings, no broadcast
                this.RaisePropertyChanged(DefinitionsPropertyName, oldValue, value, true);
            }
        }

        // Note - we don't use this because we just want to use Definitions as a catch all
        public string Examples
        {
            get
            {
                return mExamples;
            }
            set
            {
                if (mExamples == value)
                {
                    return;
                }

                var oldValue = mExamples;
                mExamples = value;


                // Update bindings, no broadcast
                this.RaisePropertyChanged(ExamplesPropertyName, oldValue, value, true);
            }
        }

        // The property names to be used in the view model
        public const string WordPropertyName = "Word";
        public const string PartOfSpeechPropertyName = "PartOfSpeech";
        public const string PronunciationPropertyName = "Pronunciation";
        public const string DefinitionsPropertyName = "Definitions";
        public const string ExamplesPropertyName = "Examples";


        #endregion

        #region Methods

        // Load either a new or fresh copy of the content from either the web or the isolated database
        public void LoadContent(DateTime date)
        {
            // Set the status of the progress bar
            IsProgressBarIndeterminate = true;
            
            // Save current date (cached for when user gets back from a previous display mode, i.e. browse, favorites)
            mCurrentDisplayDate = date;

            // Clear all the labels and message the user
            ClearCurrentInfo();

            // Check in-memory dictionary
            string key = Helpers.GetKeyForDate(mCurrentDisplayDate);

            // TryGetValue sets mCurrentWord to null on a miss, so the cache and download paths
            // below start from null.
            if (mWords.TryGetValue(key, out mCurrentWord))
            {
                // Update the content card
                UpdateContent();

                // Set the status of the progress bar
                IsProgressBarIndeterminate = false;
            }
            else
            {
                // Load from isolated storage file
                if (GeneralController.TryLoadWordFromLocalCache(mCurrentDisplayDate, out mCurrentWord))
                {
                    // Add to dictionary (if necessary)
                    if (!mWords.ContainsKey(key))
                        mWords.Add(key, mCurrentWord);

                    // Update the content card
                    UpdateContent();

                    // Set the status of the progress bar
                    IsProgressBarIndeterminate = false;
                }
                else
                {
                    // Loading data dialog
                    Word = "Loading...";

                    // Start loading process
                    GetContentAsync(mCurrentDisplayDate);
                }
            }
        }

        public void PlayAudio(AudioReady audioReadyCallback)
        {
            // Without an audio URL nothing is downloaded and the progress bar is left as it is.
            if (mCurrentWord == null || string.IsNullOrEmpty(mCurrentWord.AudioFileURL))
                return;

            // Set the status of the progress bar
            IsProgressBarIndeterminate = true;


            // Download and read the streamed audio file in the background.
            try
            {
                // The callback is kept in a field because the download finishes later in
                // AudioReadCompleted.
                audioReady = audioReadyCallback;

                WebClient webClient = new WebClient();

                webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(AudioReadCompleted);
                // RelativeOrAbsolute accepts any URL string stored with the word. The URL goes with
                // the request, as the user may pick another day before it is answered.
                webClient.OpenReadAsync(new Uri(mCurrentWord.AudioFileURL, UriKind.RelativeOrAbsolute), mCurrentWord.AudioFileURL);
            }
            catch
            {
                // Only exceptions thrown while the request starts land here; download errors
                // arrive in e.Error.
                IsProgressBarIndeterminate = false;
                MessageBox.Show("An error occured while downloading the audio stream.", "Error (102)", MessageBoxButton.OK);
            }

        }

        void AudioReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    // The file keeps the name of the last URL segment, so two URLs ending in the
                    // same file name share one cached file.
                    string stream_path = Path.Combine("audio", Path.GetFileName((string)e.UserState));

                    using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (!file.DirectoryExists(@"audio"))
                            file.CreateDirectory(@"audio");

                        // An existing file is reused and not downloaded again.
                        if (!file.FileExists(stream_path))
                        {
                            using (IsolatedStorageFileStream audio_file_stream = new IsolatedStorageFileStream(stream_path, FileMode.Create, file))
                            {
                                // A streamed response need not know its length, so it is copied
                                // through until it ends.
                                e.Result.CopyTo(audio_file_stream);
                                audio_file_stream.Flush();
                            }
                        }
                    }

                    // Called even when the file already existed, so a cached pronunciation still
                    // plays.
                    audioReady(stream_path);
                }
                catch
                {
                    MessageBox.Show("An error occured while downloading the audio stream.", "Error (101)", MessageBoxButton.OK);
                }
            }

            // Set the status of the progress bar
            IsProgressBarIndeterminate = false;
            
        }

        // Save the currently displayed word to favorites
        public void SaveCurrentWord()
        {
            // With no current word nothing is saved and favourites stay the same.
            if (mCurrentWord != null)
            {
                // Save the word to isolated storage
                GeneralController.SaveWordToLocalCache(mCurrentWord, false);

                // Add to the favorites list
                var favoritesModel = new FavoriteModel
                {
                    Date = this.mCurrentWord.Date.Date,
                    Word = this.mCurrentWord.Word,
                };

                GeneralController.AddToFavorites(favoritesModel);
            }
        }

        
        // Clear the data on the main card
        private void ClearCurrentInfo()
        {
            Word = string.Empty;
            PartOfSpeech = string.Empty;
            Pronunciation = string.Empty;
            Definitions = string.Empty;
            Examples = string.Empty;

            // Runs before mCurrentWord is replaced, so the enabled state still follows the
            // previous word until UpdateContent runs.
            IsPlayAudioFileEnabled = (mCurrentWord == null) ? false : string.IsNullOrEmpty(mCurrentWord.AudioFileURL) ? false : true; 
        }

        // Updates the content card on the main page
        private void UpdateContent()
        {
            if (mCurrentWord != null)
            {
                Word = mCurrentWord.Word;
                PartOfSpeech = mCurrentWord.PartOfSpeech;
                Pronunciation = mCurrentWord.Pronunciation;
                Definitions = mCurrentWord.Definitions;
                Examples = mCurrentWord.Examples;

                // The null check here repeats the outer one, which already excludes null.
                IsPlayAudioFileEnabled = (mCurrentWord == null) ? false : string.IsNullOrEmpty(mCurrentWord.AudioFileURL) ? false : true;                  
            }
            else
            {
                // A null word means a lookup failed; the status message is shown in the Word
                // field.
                Word = "Error! Content retrieval failed, please check internet connection.";
            }
        }

        // Loads the specific date's content
        private void GetContentAsync(DateTime displayDate)
        {
            try
            {
                // Prepare URI
                string uri = string.Format(SettingsController.GetServerAddress() + "/caching.php?year={0}&month={1}&day={2}",
                    displayDate.Year, displayDate.Month, displayDate.Day);

                // Start loading process
                WebClient webClient = new WebClient();
                webClient.DownloadStringCompleted += HttpJSONContentCompleted;
                // The result arrives in HttpJSONContentCompleted, which turns the progress bar off
                // in every branch. The date goes with the request, as the user may pick another
                // day before it is answered.
                webClient.DownloadStringAsync(new Uri(uri), displayDate);
            }
            catch
            {
                Word = "Error! Content retrieval failed, please check internet connection.";
                IsProgressBarIndeterminate = false;

                MessageBox.Show("An error occured while downloading data from the server.", "Error (103)", MessageBoxButton.OK);
            }
        }

        // Event handler to process deserializing the json string to the object
        private void HttpJSONContentCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    string result = e.Result;

                    if (string.IsNullOrEmpty(result))
                    {
                        Word = "Error! Content retrieval failed, please check internet connection.";
                        // The final reset is skipped by this return, so the progress bar is turned
                        // off here.
                        IsProgressBarIndeterminate = false;
                        return;
                    }

                    // Deserialize
                    WordModel wordModel = JsonConvert.DeserializeObject<WordModel>(result);

                    // Save to dictionary (if it's not found)
                    DateTime requestedDate = (DateTime)e.UserState;
                    string key = (requestedDate.Year * 10000 + requestedDate.Month * 100 + requestedDate.Day).ToString();

                    mCurrentWord = new WordModel_old();
                    mCurrentWord.Date = requestedDate;
                    mCurrentWord.Word = wordModel.Word;
                    mCurrentWord.Pronunciation = wordModel.Pronunciation;
                    mCurrentWord.PartOfSpeech = wordModel.PartOfSpeech;
                    mCurrentWord.AudioFileURL = wordModel.AudioFileURL;

                    int index = 1;
                    foreach (string definition in wordModel.Definitions)
                    {
                        // Definitions are numbered from 1, each followed by a blank line, for
                        // example "1. first\r\n\r\n2. second\r\n\r\n".
                        mCurrentWord.Definitions += index + ". " + definition + "\r\n\r\n";
                        index++;
                    }

                    if (wordModel.Examples.Count > 0)
                    {
                        // Examples are added to Definitions under their own heading, numbered
                        // again from 1, so the page shows one combined text.
                        mCurrentWord.Definitions += "Examples:\r\n\r\n";
                        index = 1;

                        foreach (string example in wordModel.Examples)
                        {
                            mCurrentWord.Definitions += index + ". " + example + "\r\n\r\n";
                            index++;
                        }
                    }

                    // Remove the trailing newlines
                    mCurrentWord.Definitions = mCurrentWord.Definitions.TrimEnd("\r\n\r\n".ToCharArray());

                    // Save to in-memory cache
                    if (!mWords.ContainsKey(key))
                        mWords.Add(key, mCurrentWord);

                    // Save each page to local isolated cache
                    GeneralController.SaveWordToLocalCache(mCurrentWord, false);
                    
                    // Update the content card, unless the user has moved to another day: that
                    // day's word stays current (none yet while it still loads).
                    if (requestedDate.Date == mCurrentDisplayDate.Date)
                        UpdateContent();
                    else
                        mWords.TryGetValue(Helpers.GetKeyForDate(mCurrentDisplayDate), out mCurrentWord);
                }
                catch
                {
                    Word = "Error! Content retrieval failed, please check internet connection.";

                    MessageBox.Show("An error occured while downloading data from the server.", "Error (104)", MessageBoxButton.OK);
                }
            }
            else
            {
                Word = "Error! Content retrieval failed, please check internet connection.";
                MessageBox.Show("An error occured while downloading data from the server.", "Error (105)", MessageBoxButton.OK);
            }

            // Set the status of the progress bar
            IsProgressBarIndeterminate = false;
        }
        
        // Clear the cache of the words (in-memory and on disk)
        public void ClearCache()
        {
            // Set the status of the progress bar
            IsProgressBarIndeterminate = true;


            // Clear the in-memory cache
            try
            {
                // Each of the three steps has its own try block, so a failure in one still lets
                // the others run.
                if (mWords != null && mWords.Count > 0)
                    mWords.Clear();
            }
            catch
            {
                MessageBox.Show("An error occured while clearing the in-memory cache.", "Error", MessageBoxButton.OK);
            }

            // Clears the audio files
            try
            {
                // Folder names match the ones AudioReadCompleted and the local cache write to.
                GeneralController.DeleteFilesInFolder("audio");
            }
            catch
            {
                MessageBox.Show("An error occured while deleting the audio files.", "Error", MessageBoxButton.OK);
            }

            // Clears the data files
            try
            {
                GeneralController.DeleteFilesInFolder("cache");
            }
            catch
            {
                MessageBox.Show("An error occured while deleting the data files.", "Error", MessageBoxButton.OK);
            }

            // Set the status of the progress bar
            IsProgressBarIndeterminate = false;
        }

        #endregion
    }
}
