/*
 * Shows the word of a chosen day and keeps that day in the page's DisplayDate, which app bar
 * buttons, the date picker, horizontal swipes and shakes all change before calling LoadContent.
 * LoadContent hands the date to the shared main view model and stores the loaded date in the
 * application service state, and the constructor reads it back from there. The constructor also
 * resets the primary tile, reads or creates a device id in isolated storage, then finds or opens a
 * push channel whose URI is sent to a server, with a stored flag marking success. When the page is
 * loaded with a Facebook access token in its query string, it posts the current word to the user's
 * feed instead of loading content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Reflection;

using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

using Facebook;

using WordOfTheDay.ViewModel;
using SoldaVan.WordOfTheDay.Logic;
using SoldaVan.WordOfTheDay.Common;

namespace WordOfTheDay
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Filled from the "FB_access_token" query value each time the page loads; PostWOTDToWall
        /// builds its Facebook client from it.
        /// </summary>
        private String _accessToken;
        /// <summary>
        /// Kept in isolated storage by GetDeviceId so the same id is sent to the server on every
        /// run.
        /// </summary>
        private Guid _deviceId;
        /// <summary>
        /// Shown only when a trial user accepts the purchase prompt.
        /// </summary>
        private MarketplaceDetailTask _marketPlaceDetailTask = new MarketplaceDetailTask();
        /// <summary>
        /// Found by name or created in GetDevicePushChannel; both cases attach the URI handler.
        /// </summary>
        private HttpNotificationChannel _devicePushChannel;
        private VibrateController vibrate = VibrateController.Default;
        /// <summary>
        /// Started in the constructor and on each navigation to the page, stopped on navigation
        /// away.
        /// </summary>
        private ShakeDetector ShakeDetectorObject;
        /// <summary>
        /// Whole days between the API's earliest date and today; the exclusive upper bound for the
        /// random shake offset.
        /// </summary>
        private int NumberOfDaysAvailable;

        // Constructor
        public MainPage()
        {
            // SaveStateData writes this key after every load, so a page built again in the same
            // session reopens on the last day shown.
            if (PhoneApplicationService.Current.State.ContainsKey("WOTD_CurrentDate"))
            {
                this.DisplayDate = (DateTime)PhoneApplicationService.Current.State["WOTD_CurrentDate"];
            }
            else
            {
                this.DisplayDate = DateTime.Now;
            }
            
            InitializeComponent();
            ResetTile();
            // GetDeviceId must run before the push channel setup, because an already existing
            // channel is reported to the server at once and the request carries _deviceId.
            GetDeviceId();
            GetDevicePushChannel();
            
            // Assigned rather than added, so the view model calls back only this page when its
            // progress state changes.
            ViewModelLocator.MainStatic.isProgressBarIndeterminateChanged = new MainViewModel.ProgressBarIndeterminateChanged(UpdateButtons);

            // Both sides are at midnight, so the time of day does not matter; a minimum date 30
            // days before today gives 30.
            TimeSpan diff = DateTime.Now.Date - DateTime.ParseExact(Constants.API_MINIMUM_DATE, Constants.API_MINIMUM_DATE_FORMAT, CultureInfo.InvariantCulture);
            NumberOfDaysAvailable = diff.Days;

            ShakeDetectorObject = new ShakeDetector();
            ShakeDetectorObject.ShakeEvent += new EventHandler<EventArgs>(ShakeDetectorObject_ShakeEvent);
            ShakeDetectorObject.Start();
        }

        #region Properties

        /// <summary>
        /// The date to be displayed. 
        /// The default value is current day.
        /// Navigation allows forward and backward in time but not after current date
        /// </summary>
        public DateTime DisplayDate { get; set; }

        #endregion

        #region UI events

        // A page out of sight does not react to shakes: the detector runs only while it is shown.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            ShakeDetectorObject.Start();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            ShakeDetectorObject.Stop();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Called by the view model with its progress state. Every button is disabled during
        /// loading, and the buttons at positions 1 and 3 stay disabled while today is shown. Which
        /// command each position holds depends on the page's app bar markup.
        /// </summary>
        private void UpdateButtons(bool ongoingProgress)
        {
            (base.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = !ongoingProgress;
            (base.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = !ongoingProgress && DisplayDate.Date != DateTime.Now.Date;
            (base.ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = !ongoingProgress;
            (base.ApplicationBar.Buttons[3] as ApplicationBarIconButton).IsEnabled = !ongoingProgress && DisplayDate.Date != DateTime.Now.Date;

            // The play button needs both an idle view model and audio reported as available; when
            // disabled it is also hidden through its opacity.
            this.btnPlayAudio.IsEnabled = !ongoingProgress && ViewModelLocator.MainStatic.IsPlayAudioFileEnabled;
            this.btnPlayAudio.Opacity = this.btnPlayAudio.IsEnabled ? 100 : 0;
        }

        /// <summary>
        /// Ignored while content is loading. Next(0, N) returns 0 to N-1, so with N = 30 the new
        /// day lies between today and 29 days back; N = 0 always gives today.
        /// </summary>
        private void ShakeDetectorObject_ShakeEvent(object sender, EventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;
            
            Random r = new Random();
            int daysToSubtract = r.Next(0, NumberOfDaysAvailable);

            // Queued on the page dispatcher, so the date, picker and view model change on the UI
            // thread whichever thread raised the shake.
            this.Dispatcher.BeginInvoke(() =>
            {
                // Keeps the current time of day; only the date part matters to the navigation
                // checks.
                DisplayDate = DateTime.Now.AddDays(0 - daysToSubtract);
                IsWordPostedToFB = false;
                LoadContent();
            }
            );
        }

        // When page is loaded
        // Check FB session or input parameter
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
           
                // The helper removes the key from the query string, so a token acts only once per
                // navigation. With a token and no post recorded, the word is posted and content
                // loading is skipped, so the word posted is the one already in the view model.
                _accessToken = GetStringValueFromSession("FB_access_token");
                // To be posted to FB wall
                if (!String.IsNullOrEmpty(_accessToken) && !IsWordPostedToFB)
                {
                    PostWOTDToWall();
                    return;
                }

                // From Photos page
                string filename = GetStringValueFromSession("filename");
                // A name from the Photos page is read as an eight-digit year, month and day; a
                // name that does not parse falls back to today.
                if (!String.IsNullOrEmpty(filename))
                {
                    try
                    {
                        this.DisplayDate = DateTime.ParseExact(filename, "yyyyMMdd", CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        this.DisplayDate = DateTime.Now;
                    }
                }

                LoadContent();
                // Keeps a newly set source from starting by itself; PlaySound turns AutoPlay on
                // just before it plays.
                mediaSound.AutoPlay = false;
        }

        /// <summary>
        /// Unlike the forward moves, this step has no bound check.
        /// </summary>
        private void appbarPrevDayClick(object sender, EventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;

            //Vibrate
            vibrate.Start(TimeSpan.FromMilliseconds(Constants.VIBRATE_TIMESPAN));

            DisplayDate = DisplayDate.AddDays(-1);
            IsWordPostedToFB = false;
           
            LoadContent();          
        }

        /// <summary>
        /// Moves forward one day only if that does not pass today; with today shown, tomorrow is
        /// rejected and nothing happens.
        /// </summary>
        private void appbarNextDayClick(object sender, EventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;

            //Vibrate
            vibrate.Start(TimeSpan.FromMilliseconds(Constants.VIBRATE_TIMESPAN));

            DateTime nextDate = DisplayDate.AddDays(1);

            if (nextDate.Date <= DateTime.Now.Date)
            {
                // Gives the same value as nextDate.
                DisplayDate = DisplayDate.AddDays(1);
                IsWordPostedToFB = false;
                LoadContent();
            }
        }

        /// <summary>
        /// Jumps back to now, including the current time of day.
        /// </summary>
        private void appbarTodayDay_Click(object sender, EventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;

            //Vibrate
            vibrate.Start(TimeSpan.FromMilliseconds(Constants.VIBRATE_TIMESPAN));

            DisplayDate = DateTime.Now;
            IsWordPostedToFB = false;
            LoadContent();
        }

        private void DatePicker_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            // Dates after today are ignored, and so is the day shown, which LoadContent sets on
            // the picker itself. Another day is loaded like the other navigation does.
            if (e.NewDateTime.Value.Date <= DateTime.Now.Date && e.NewDateTime.Value.Date != DisplayDate.Date)
            {
                DisplayDate = e.NewDateTime.Value;
                IsWordPostedToFB = false;
                LoadContent();
            }
        }

        /// <summary>
        /// Trial users get a purchase prompt instead; OK opens the store page for the app.
        /// </summary>
        private void appbarSave_Click(object sender, EventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;

            //Vibrate
            vibrate.Start(TimeSpan.FromMilliseconds(Constants.VIBRATE_TIMESPAN));

            if (App.IsTrial)
            {
                var result = MessageBox.Show("Saving words into favorites is only available in FULL version.\nWould you like to buy it now?", "Trial", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.OK)
                    this._marketPlaceDetailTask.Show();
            }
            else
            {
                ViewModelLocator.MainStatic.SaveCurrentWord();
            }

        }

        /// <summary>
        /// Same trial gate as saving: favorites can be opened only in the full version.
        /// </summary>
        private void menuOpenSaved_Click(object sender, EventArgs e)
        {
            if (App.IsTrial)
            {
                var result = MessageBox.Show("Saving words into favorites is only available in FULL version.\nWould you like to buy it now?", "Trial", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.OK)
                    this._marketPlaceDetailTask.Show();
            }
            else
            {
                NavigationService.Navigate(new Uri("/WordOfTheDay;component/Favorites.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The cache is cleared only after the user confirms.
        /// </summary>
        private void menuClearCache_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("Are you sure you want to clear the local cache?", "Warning!", MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
                ViewModelLocator.MainStatic.ClearCache();
        }

        private void menuSettings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/WordOfTheDay;component/Settings.xaml", UriKind.Relative));
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/WordOfTheDay;component/About.xaml", UriKind.Relative));
        }

        private void menuPostToFB_Click(object sender, EventArgs e)
        {
            // Cleared before the login page so that, when this page loads again with a token,
            // PostWOTDToWall is not skipped.
            IsWordPostedToFB = false;
            NavigationService.Navigate(new Uri("/FacebookLogin.xaml", UriKind.Relative));
        }

        private void btnPlayAudio_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;

            // The view model decides which file to play and calls PlaySound with its name.
            ViewModelLocator.MainStatic.PlayAudio(PlaySound);
        }

        /// <summary>
        /// A missing file is skipped without a message; any exception while reading or playing
        /// shows an error box instead.
        /// </summary>
        private void PlaySound(string fileName)
        {
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isoStore.FileExists(fileName))
                    {
                        // The media element reads its source while it plays, after the file is
                        // closed, so it is given a copy in memory.
                        MemoryStream sound = new MemoryStream();
                        using (IsolatedStorageFileStream stream = isoStore.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                        {
                            stream.CopyTo(sound);
                            // Rewinds the copy after CopyTo has left it at its end, otherwise the
                            // media element would find no data to read.
                            sound.Position = 0;
                            mediaSound.AutoPlay = true;
                            // Stops any clip still playing before the new source replaces it.
                            mediaSound.Stop();
                            mediaSound.SetSource(sound);
                            mediaSound.Position = TimeSpan.FromSeconds(0);
                            mediaSound.Volume = 20;
                            mediaSound.Play();
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("An error occured while playing the audio stream.", "Error (107)", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// A horizontal drag longer than GESTURE_THRESHOLD changes the day. A positive X (finger
        /// moved right) goes back one day, a negative X goes forward; a forward move past today is
        /// dropped, as with the next-day button.
        /// </summary>
        private void PhoneApplicationPage_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (ViewModelLocator.MainStatic.IsProgressBarIndeterminate)
                return;

            var ix = e.TotalManipulation.Translation.X;
            if (Math.Abs(ix) > Constants.GESTURE_THRESHOLD)
            {

                var nextDate = DisplayDate.AddDays(ix > 0 ? -1 : 1);

                if (nextDate.Date <= DateTime.Now.Date)
                {
                    DisplayDate = nextDate;
                    IsWordPostedToFB = false;
                    LoadContent();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every navigation path sets DisplayDate first and then calls this. The view model loads
        /// the day, the picker is set to match (its handler ignores an unchanged day), the loaded
        /// date is saved to state, and the definitions scroll back to the top.
        /// </summary>
        private void LoadContent()
        {
            ViewModelLocator.MainStatic.LoadContent(DisplayDate);
            // Without this the picker would keep showing the previous day after a button, swipe or
            // shake move.
            dpkDisplayDate.Value = DisplayDate;

            // Saves the view model's CurrentDisplayDate, not DisplayDate, so state holds whatever
            // day the view model actually took.
            SaveStateData();

            //Reset content's scroll position
            this.scrDefinitions.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Returns the query value and removes it, or an empty string when the key is absent; each
        /// value is therefore consumed once per navigation.
        /// </summary>
        private string GetStringValueFromSession(string key)
        {
            string value = string.Empty;
            if (NavigationContext.QueryString.TryGetValue(key, out value))
            {
                NavigationContext.QueryString.Remove(key);
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds or overwrites the single "WOTD_CurrentDate" entry that the constructor reads.
        /// </summary>
        private void SaveStateData()
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            if (state.ContainsKey("WOTD_CurrentDate"))
            {
                state["WOTD_CurrentDate"] = ViewModelLocator.MainStatic.CurrentDisplayDate;
            }
            else
            {
                state.Add("WOTD_CurrentDate", ViewModelLocator.MainStatic.CurrentDisplayDate);
            }
        }

        private void ResetTile()
        {
            // The first active tile is the application's primary tile; a zero count removes the
            // number and the back side is emptied.
            ShellTile TileToFind = ShellTile.ActiveTiles.First();
            if (TileToFind != null)
            {
                StandardTileData NewTileData = new StandardTileData
                {
                    Title = "Word of the day",
                    Count = 0,
                    BackTitle = string.Empty,
                    BackContent = string.Empty
                };

                TileToFind.Update(NewTileData);
            }
        }

        /// <summary>
        /// Find reuses a channel kept across runs. A new channel gets its handler before Open, so
        /// the URI event raised by opening is caught. An existing channel already has a URI, so it
        /// is bound and reported at once. Any failure here shows a message and leaves the page
        /// usable.
        /// </summary>
        private void GetDevicePushChannel()
        {
            try
            {
                _devicePushChannel = HttpNotificationChannel.Find("WOTD_PushNotificationsChannel");
                if (_devicePushChannel == null)
                {
                    _devicePushChannel = new HttpNotificationChannel("WOTD_PushNotificationsChannel");
                    AttachNotificationHandlers();
                    _devicePushChannel.Open();
                }
                else
                {
                    AttachNotificationHandlers();
                    UpdateChannelAndBind();
                }
            }
            catch
            {
                MessageBox.Show("An error occured while initializing the Push Notification service.", "Error (108)", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Only URI updates are handled; each one leads to binding and reporting the channel.
        /// </summary>
        private void AttachNotificationHandlers()
        {
            _devicePushChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(DevicePushChannelUriUpdated);
        }


        /// <summary>
        /// Raised when the channel gets or changes its URI.
        /// </summary>
        private void DevicePushChannelUriUpdated(object sender, NotificationChannelUriEventArgs e)
        {
            if (e.ChannelUri == null)
                MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (181)", MessageBoxButton.OK);

            UpdateChannelAndBind();
        }

        /// <summary>
        /// Binds the channel to the tile if it is not yet bound, then clears the registered flag
        /// before reporting. The flag is set again only when the server request succeeds, so it
        /// always reflects the latest attempt.
        /// </summary>
        private void UpdateChannelAndBind()
        {            
            if (_devicePushChannel == null)
                MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (187)", MessageBoxButton.OK);
            try
            {
                if (!_devicePushChannel.IsShellTileBound)
                    _devicePushChannel.BindToShellTile();
                RemovePNRegistered();
                UpdatePushChannel();
            }
            catch
            {
                MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (185)", MessageBoxButton.OK);
            }
        }

        private void UpdatePushChannel()
        {
            if (_devicePushChannel != null)
            { 
                string clientVersion = string.Empty;
                try
                {
                    // Assembly full names look like "Name, Version=a.b.c.d, Culture=...":
                    // splitting on '=' and taking part 1 gives "a.b.c.d, Culture", and splitting
                    // that on ',' leaves "a.b.c.d". A name of another shape leaves the version
                    // empty.
                    string versionAndCulture = Assembly.GetExecutingAssembly().FullName.Split('=')[1];
                    clientVersion = versionAndCulture.Split(',')[0];
                }
                catch
                {
                }

                try
                {
                    WebClient w = new WebClient();
                    w.DownloadStringCompleted += new DownloadStringCompletedEventHandler(PushChannelUpdateCompleted);
                    // The time zone is sent as hours times 100 plus minutes: +05:30 gives 530, and
                    // -03:30 gives -300 + -30 = -330, since both parts of a negative offset are
                    // negative. The result arrives in PushChannelUpdateCompleted.
                    w.DownloadStringAsync(new Uri(string.Format(SettingsController.GetServerAddress() + "/subscribe.php?DeviceId={0}&ChannelURI={1}&Timezone={2}&AppVersion={3}", _deviceId, _devicePushChannel.ChannelUri.ToString(), TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours * 100 + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Minutes, clientVersion)));
                }
                catch
                {
                    // A request that cannot even be started counts as failed registration.
                    RemovePNRegistered();
                    MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (106)", MessageBoxButton.OK);
                }
            }
            else
            {
                RemovePNRegistered();
                MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (175)", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Success records the registration; an error clears it and tells the user.
        /// </summary>
        private void PushChannelUpdateCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                AddPNRegistered();
            }
            else
            {
                RemovePNRegistered();
                MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (199)", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The id is created once and reused on every later run; a stored value that is not a Guid
        /// is replaced by a new one.
        /// </summary>
        private void GetDeviceId()
        {
            try
            {
                // if there is an ID stored, use it, otherwise create new ID
                if (IsolatedStorageSettings.ApplicationSettings.Contains("WOTD_PN_DeviceID"))
                {
                    try
                    {
                        // If somehow not a valid Guid appears, catch the exception 
                        // and store a new Guid in IsolatedStorageSettings
                        _deviceId = (Guid)IsolatedStorageSettings.ApplicationSettings["WOTD_PN_DeviceID"];
                    }
                    catch
                    {
                        // Removing the corrupted data
                        IsolatedStorageSettings.ApplicationSettings.Remove("WOTD_PN_DeviceID");
                        // Creating a new GUID and save the data.
                        _deviceId = Guid.NewGuid();
                        IsolatedStorageSettings.ApplicationSettings["WOTD_PN_DeviceID"] = _deviceId;
                        IsolatedStorageSettings.ApplicationSettings.Save();
                    }
                }
                else
                {
                    _deviceId = Guid.NewGuid();
                    IsolatedStorageSettings.ApplicationSettings["WOTD_PN_DeviceID"] = _deviceId;
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
            }
            catch
            {
                MessageBox.Show("An error occured while subscribing to the Push Notification service.", "Error (56)", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Only the key's presence counts; its stored value is never read.
        /// </summary>
        private bool IsPNRegistered()
        {
            bool ret = false;
            if (IsolatedStorageSettings.ApplicationSettings.Contains("WOTD_PN_Registered"))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Stored in application settings, so it outlasts the page and the app's run. The key's
        /// presence means true; the setter writes and saves only when the state actually changes.
        /// Every day change sets it to false, so the new word can be posted, and a successful post
        /// sets it to true.
        /// </summary>
        private bool IsWordPostedToFB
        {
            get
            {
                return IsolatedStorageSettings.ApplicationSettings.Contains("IsWordPostedToFB");
            }
            set
            {
                if (value)
                {
                    if (!IsolatedStorageSettings.ApplicationSettings.Contains("IsWordPostedToFB"))
                    {
                        IsolatedStorageSettings.ApplicationSettings.Add("IsWordPostedToFB", "TRUE");
                        IsolatedStorageSettings.ApplicationSettings.Save();
                    }
                }
                else
                {
                    if (IsolatedStorageSettings.ApplicationSettings.Contains("IsWordPostedToFB"))
                    {
                        IsolatedStorageSettings.ApplicationSettings.Remove("IsWordPostedToFB");
                        IsolatedStorageSettings.ApplicationSettings.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the flag and saves only when it is absent, so repeated successes write nothing.
        /// </summary>
        private void AddPNRegistered()
        {
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("WOTD_PN_Registered"))
            {
                IsolatedStorageSettings.ApplicationSettings.Add("WOTD_PN_Registered", "PN");
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        /// <summary>
        /// Removes and saves only when the flag exists.
        /// </summary>
        private void RemovePNRegistered()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("WOTD_PN_Registered"))
            {
                IsolatedStorageSettings.ApplicationSettings.Remove("WOTD_PN_Registered");
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        #region FBOperations

        /// <summary>
        /// Posts nothing and warns when the view model has no word. Both outcomes of the
        /// asynchronous post go through the dispatcher, so the message box and the settings write
        /// for the posted flag happen on the UI thread.
        /// </summary>
        private void PostWOTDToWall()
        {
            if (!ViewModelLocator.MainStatic.IsWordDefined)
            {
                MessageBox.Show("There is not word to be posted.", "Warning (13)", MessageBoxButton.OK);
                return;
            }

            var fb = new FacebookClient(_accessToken);
            fb.PostCompleted += (o, args) =>
            {
                if (args.Error != null)
                {
                    Dispatcher.BeginInvoke(() => MessageBox.Show(args.Error.Message, "Error (458)", MessageBoxButton.OK));
                    return;
                }
                var result = (IDictionary<string, object>)args.GetResultData();
                Dispatcher.BeginInvoke(() => { IsWordPostedToFB = true; MessageBox.Show("Word posted successfully", "Confirmation", MessageBoxButton.OK); });
            };

            var parameters = new Dictionary<string, object>();

            // Built as the uppercase word, its pronunciation in parentheses and a colon, a blank
            // line, then the definitions; the email body uses the same layout.
            parameters["message"] = ViewModelLocator.MainStatic.Word.ToUpper() + " (" + ViewModelLocator.MainStatic.Pronunciation + "): " + Environment.NewLine + Environment.NewLine + ViewModelLocator.MainStatic.Definitions;
            parameters["description"] = "If you’re the type of person that’s always looking for something new and you have a passion for literacy, this app for Windows Phone 7 will satisfy your thirst for knowledge.";
            parameters["link"] = "http://www.windowsphone.com/en-IE/apps/6570be78-d678-4454-952f-9847e9ee4725";

            // "me/feed" is the Graph API path of the signed-in user's own feed.
            fb.PostAsync("me/feed", parameters);
        }

        #endregion

        /// <summary>
        /// Hands a ready subject and body to the phone's email composer; the user chooses the
        /// recipients and sends. Subject and body are built from the view model's current word,
        /// with the body ending in an invitation to get the app.
        /// </summary>
        private void menuSendViaEmail_Click(object sender, EventArgs e)
        {
            // Create an instance of the EmailComposeTask class to manage the email workflow.
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            // Set the fields for the email message.
            emailComposeTask.Subject = "Word of the day - " + ViewModelLocator.MainStatic.Word.ToUpper();
            emailComposeTask.Body = ViewModelLocator.MainStatic.Word.ToUpper() + " (" + ViewModelLocator.MainStatic.Pronunciation + "): " + Environment.NewLine + Environment.NewLine + ViewModelLocator.MainStatic.Definitions + "Get your own Word of the day app for WP7: http://www.windowsphone.com/en-IE/apps/6570be78-d678-4454-952f-9847e9ee4725";

            emailComposeTask.Show();
        }

        #endregion
    }
}
