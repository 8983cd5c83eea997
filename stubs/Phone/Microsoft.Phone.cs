// Stands in for the phone's Microsoft.Phone libraries and the phone toolkit: pages and frame,
// shell, tasks, push channel and store licence, printing what the phone would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; } = new NavigationContext();
        internal Uri Source { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> mBackStack = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame()
        {
            global::Phone.Device.Current.Frame = this;
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        internal bool CanGoBack
        {
            get { return mBackStack.Count > 0; }
        }

        // Builds the page that the URI's XAML names, fills its query string and shows it.
        internal void Show(Uri source)
        {
            string text = source.OriginalString;
            int query = text.IndexOf('?');
            PhoneApplicationPage page;
            try
            {
                page = (PhoneApplicationPage)global::Phone.ComponentLoader.CreateClass(new Uri(query < 0 ? text : text.Substring(0, query), UriKind.Relative));
            }
            catch (global::Phone.XamlNotFoundException)
            {
                global::Phone.Device.Print("[navigation failed] " + text);
                // The arguments carry nothing in this stub; on the phone,
                // NavigationFailedEventArgs also gives the failing Uri and the Exception.
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return;
            }

            if (query >= 0)
            {
                foreach (string pair in text.Substring(query + 1).Split('&'))
                {
                    string[] parts = pair.Split(new[] { '=' }, 2);
                    page.NavigationContext.QueryString[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
                }
            }
            page.Source = source;
            page.NavigationService = new NavigationService(this);
            if (Content is PhoneApplicationPage current)
                mBackStack.Push(current);
            Enter(page);
        }

        internal void Back()
        {
            if (mBackStack.Count > 0)
                Enter(mBackStack.Pop());
        }

        // Coming back from the background: the page on top is built again from its URI.
        internal void Restore()
        {
            var current = (PhoneApplicationPage)Content;
            Content = null;
            Show(current.Source);
        }

        private void Enter(PhoneApplicationPage page)
        {
            (Content as PhoneApplicationPage)?.OnNavigatedFrom(new NavigationEventArgs(page.Source));
            Content = page;
            Navigated?.Invoke(this, new NavigationEventArgs(page.Source));
            page.OnNavigatedTo(new NavigationEventArgs(page.Source));
            page.RaiseLoaded();
        }
    }

    public class WebBrowser : Control
    {
        public event EventHandler<NavigationEventArgs> Navigated;

        // Nothing is fetched: the browser arrives at the page at once.
        public void Navigate(Uri uri)
        {
            Navigated?.Invoke(this, new NavigationEventArgs(uri));
        }
    }

    public class DateTimeValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the new value is carried here; the toolkit's arguments also give OldDateTime.
        /// </summary>
        public DateTimeValueChangedEventArgs(DateTime? newDateTime)
        {
            NewDateTime = newDateTime;
        }

        public DateTime? NewDateTime { get; private set; }
    }

    public class DatePicker : Control
    {
        private DateTime? mValue = DateTime.Now.Date;

        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        public DateTime? Value
        {
            get { return mValue; }
            set
            {
                if (mValue == value)
                    return;
                mValue = value;
                ValueChanged?.Invoke(this, new DateTimeValueChangedEventArgs(value));
            }
        }
    }

    [ContentProperty("Items")]
    public class ContextMenu : FrameworkElement
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class MenuItem : FrameworkElement
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public static class ContextMenuService
    {
        private static readonly ConditionalWeakTable<DependencyObject, ContextMenu> mMenus = new ConditionalWeakTable<DependencyObject, ContextMenu>();

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            return mMenus.TryGetValue(element, out ContextMenu menu) ? menu : null;
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            mMenus.AddOrUpdate(element, value);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService : IApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Empty in this stub: the four lifecycle events come only from the Raise methods below,
        /// never from starting or stopping the service.
        /// </summary>
        void IApplicationService.StartService(ApplicationServiceContext context)
        {
        }

        void IApplicationService.StopService()
        {
        }

        internal void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void RaiseActivated() { Activated?.Invoke(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
    }

    public class ShellTile
    {
        // The app's primary tile, pinned to the start screen.
        public static IEnumerable<ShellTile> ActiveTiles { get; } = new[] { new ShellTile() };

        /// <summary>
        /// Only prints the new data; no tile on the start screen changes.
        /// </summary>
        public void Update(ShellTileData data)
        {
            var standard = data as StandardTileData;
            global::Phone.Device.Print("[tile] " + data.Title + ", count " + standard?.Count + ", back '" + standard?.BackTitle + "' '" + standard?.BackContent + "'");
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// Prints the message instead of opening the phone's mail composer.
        /// </summary>
        public void Show()
        {
            global::Phone.Device.Print("[email] to=" + To + " subject=" + Subject + " body=" + Body);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            global::Phone.Device.Print("[marketplace] review");
        }
    }

    public class MarketplaceDetailTask
    {
        public void Show()
        {
            global::Phone.Device.Print("[marketplace] detail");
        }
    }
}

namespace Microsoft.Phone.Notification
{
    public class NotificationChannelUriEventArgs : EventArgs
    {
        public NotificationChannelUriEventArgs(Uri channelUri)
        {
            ChannelUri = channelUri;
        }

        public Uri ChannelUri { get; private set; }
    }

    public class HttpNotificationChannel
    {
        // Channels the phone keeps open for the app, by name.
        internal static readonly Dictionary<string, HttpNotificationChannel> Opened = new Dictionary<string, HttpNotificationChannel>();

        public HttpNotificationChannel(string channelName)
        {
            ChannelName = channelName;
        }

        public string ChannelName { get; private set; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellTileBound { get; private set; }
        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;

        public static HttpNotificationChannel Find(string channelName)
        {
            return Opened.TryGetValue(channelName, out HttpNotificationChannel channel) ? channel : null;
        }

        // The push service hands out the channel's URI a moment later.
        public void Open()
        {
            Opened[ChannelName] = this;
            global::Phone.Device.Current.Post(() =>
            {
                // A made-up URI is handed out, a new one for each Open; no push service is asked.
                ChannelUri = new Uri("http://push.example/channel/" + Guid.NewGuid().ToString("N"));
                ChannelUriUpdated?.Invoke(this, new NotificationChannelUriEventArgs(ChannelUri));
            });
        }

        public void BindToShellTile()
        {
            IsShellTileBound = true;
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // The store answers trial; only a test's own call makes it answer full.
        internal static bool Trial { get; set; } = true;

        public bool IsTrial()
        {
            return Trial;
        }
    }
}
