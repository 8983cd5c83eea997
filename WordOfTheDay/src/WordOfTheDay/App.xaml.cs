using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

using WordOfTheDay.ViewModel;

namespace WordOfTheDay
{
    public partial class App : Application
    {
        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Provides easy access to the root frame of the Phone Application
        public PhoneApplicationFrame RootFrame { get; private set; }

        // Gets whether the application runs as a trial
        public static bool IsTrial { get; private set; }

        // Constructor
        public App()
        {
            // Global handler for uncaught exceptions
            UnhandledException += Application_UnhandledException;

            // InitializeComponent must run before InitializePhoneApplication so the application
            // resources are loaded before the frame is built.
            InitializeComponent();

            // The frame is created here but only becomes RootVisual after its first navigation,
            // keeping the splash screen up until then.
            InitializePhoneApplication();
        }

        // Executes when the application is launching
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // IsTrial is static and read elsewhere, so it is set on both launch and activation; a
            // fresh launch never raises Activated.
            DetermineIsTrail();
        }

        // Executes when the application is activated (brought to foreground)
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // After the app returns from the background the licence is checked again, so a
            // purchase made while away is picked up.
            DetermineIsTrail();
        }

        // Executes when the application is deactivated (sent to background)
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Deactivation may end in the process being killed without a Closing event, so the
            // displayed date is stored here as well.
            SaveStateData();
        }

        // Executes when the application is closing
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            SaveStateData();
            // Cleanup runs after SaveStateData because saving reads MainStatic.CurrentDisplayDate.
            ViewModelLocator.Cleanup();
        }

        // Executes if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        // Executes on unhandled exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        // Stores the currently displayed date in the application state
        private void SaveStateData()
        {
            // This dictionary lives only while the app is tombstoned; values put here must be
            // serializable, and DateTime is.
            IDictionary<string, object> state = PhoneApplicationService.Current.State;

            // Add would throw on a duplicate key, which happens on the second deactivation within
            // one session, so an existing entry is overwritten.
            if (state.ContainsKey("WOTD_CurrentDate"))
            {
                state["WOTD_CurrentDate"] = ViewModelLocator.MainStatic.CurrentDisplayDate;
                return;
            }

            state.Add("WOTD_CurrentDate", ViewModelLocator.MainStatic.CurrentDisplayDate);
        }

        // Removes all data from the application state
        private void ClearStateData()
        {
            PhoneApplicationService.Current.State.Clear();
        }

        // Determines whether the application runs as a trial
        private void DetermineIsTrail()
        {
            // A new LicenseInformation is built on each call, so the result reflects the licence
            // at that moment.
            LicenseInformation license = new LicenseInformation();
            IsTrial = license.IsTrial();
        }

        #region Phone application initialization

        private void InitializePhoneApplication()
        {
            // Guards against building a second frame and wiring its handlers twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // The handler removes itself after the first navigation, so RootVisual is assigned
            // only once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        /// <summary>
        /// Runs on the first completed navigation and switches the display from the splash screen
        /// to the frame.
        /// </summary>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
