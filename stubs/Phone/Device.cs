// Stands in for the phone itself: it starts the app as the phone does, runs its UI thread, takes
// the person's input one command a line and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Shell;

namespace Phone
{
    public class Device : SynchronizationContext, IDisposable
    {
        private static TextWriter mOut = Console.Out;
        private readonly object mLock = new object();
        private readonly Queue<Action> mQueue = new Queue<Action>();
        private readonly AutoResetEvent mSignal = new AutoResetEvent(false);
        private int mOutstanding;
        private Application mApp;
        private PhoneApplicationService mService;
        private IEnumerator<string> mInput;
        private string mPushedBack;
        private bool mClosed;

        public Device(Assembly app, TextWriter output)
        {
            Current = this;
            mOut = output;
            ComponentLoader.AppAssembly = app;
        }

        internal static new Device Current { get; private set; }

        internal PhoneApplicationFrame Frame { get; set; }
        internal List<DispatcherTimer> Timers { get; } = new List<DispatcherTimer>();

        // What happens between screens, a line each: a line break prints as \n.
        internal static void Print(string line)
        {
            mOut.WriteLine(line.Replace("\r\n", "\n").Replace("\n", "\\n"));
        }

        // Starts the app, then runs each line of input as a command; at the end of input it closes.
        public void Run(IEnumerable<string> input)
        {
            Launch();
            Commands(input);
            Close();
        }

        // Each line a command; a line after one that shows an OK/Cancel box answers it.
        public void Commands(IEnumerable<string> input)
        {
            mInput = input.GetEnumerator();
            string line;
            while (!mClosed && (line = NextLine()) != null)
                Execute(line);
        }

        // The app's start: App created, its services started, Launching, then the first page.
        public void Launch()
        {
            OnUiThread(() =>
            {
                mApp = (Application)ComponentLoader.CreateClass(new Uri("/App.xaml", UriKind.Relative));
                foreach (IApplicationService service in mApp.ApplicationLifetimeObjects.OfType<IApplicationService>())
                    service.StartService(new ApplicationServiceContext());
                mService = mApp.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().Single();
                mService.RaiseLaunching();
                string page = ComponentLoader.Read(new Uri("/WMAppManifest.xml", UriKind.Relative)).Descendants()
                    .First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
                Frame.Show(new Uri("/" + page, UriKind.Relative));
            });
            PrintScreen();
        }

        private void Execute(string line)
        {
            mOut.WriteLine("> " + line);
            bool known = true;
            OnUiThread(() => known = Command(line));
            if (!known)
                mOut.WriteLine("? " + line);
            if (!mClosed)
                PrintScreen();
        }

        // The app closes: Closing, then its services stop.
        public void Close()
        {
            if (mClosed || mApp == null)
                return;
            mClosed = true;
            OnUiThread(() =>
            {
                mService.RaiseClosing();
                foreach (IApplicationService service in mApp.ApplicationLifetimeObjects.OfType<IApplicationService>())
                    service.StopService();
            });
        }

        public void Dispose()
        {
            Close();
        }

        // The answer to an OK/Cancel box: the next line, ok or cancel; another line is a command.
        internal bool Answer()
        {
            string line = NextLine();
            if (line == "ok" || line == "cancel")
            {
                mOut.WriteLine("> " + line);
                return line == "ok";
            }
            mPushedBack = line;
            return false;
        }

        // A new phone for a test: the app's store, settings and push channels wiped, a trial again.
        internal static void Reset()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
            IsolatedStorageSettings.Forget();
            HttpNotificationChannel.Opened.Clear();
            LicenseInformation.Trial = true;
            Facebook.FacebookClient.SignInDenied = false;
        }

        internal void Post(Action action)
        {
            lock (mLock)
                mQueue.Enqueue(action);
            mSignal.Set();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref mOutstanding);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref mOutstanding);
            mSignal.Set();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        private string NextLine()
        {
            if (mPushedBack != null)
            {
                string line = mPushedBack;
                mPushedBack = null;
                return line;
            }
            return mInput != null && mInput.MoveNext() ? mInput.Current : null;
        }

        // Runs the action on the UI thread, then the thread until nothing is queued and no web
        // request is outstanding.
        private void OnUiThread(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(this);
            try
            {
                Invoke(action);
                while (true)
                {
                    Action next = null;
                    bool idle;
                    lock (mLock)
                    {
                        if (mQueue.Count > 0)
                            next = mQueue.Dequeue();
                        idle = next == null && mOutstanding == 0;
                    }
                    if (next != null)
                        Invoke(next);
                    else if (idle)
                        break;
                    else
                    {
                        // Due timers tick only in this branch, that is, while a queued operation
                        // is still outstanding and the queue is empty; the 10 ms wait paces the
                        // checks. When nothing is outstanding the loop ends, so in this stub a
                        // DispatcherTimer doesn't tick between commands, unlike on the phone,
                        // where it ticks on its own schedule.
                        foreach (DispatcherTimer timer in Timers.Where(t => t.Due <= DateTime.UtcNow).ToArray())
                            Invoke(timer.RaiseTick);
                        mSignal.WaitOne(10);
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // An exception that the app's UnhandledException doesn't handle ends the app, as on the phone.
        private void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (mApp != null && mApp.RaiseUnhandledException(e))
            {
            }
        }

        private bool Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : string.Empty;
            var page = (PhoneApplicationPage)Frame.Content;
            List<FrameworkElement> elements = Elements(page).ToList();
            switch (words[0])
            {
                case "tap":
                    return Tap(page, elements, rest);
                case "type":
                    string[] field = rest.Split(new[] { ' ' }, 2);
                    if (!(page.FindName(field[0]) is TextBox box))
                        return false;
                    box.Text = field.Length > 1 ? field[1] : string.Empty;
                    return true;
                case "date":
                    DatePicker picker = elements.OfType<DatePicker>().FirstOrDefault();
                    if (picker == null || !DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                        return false;
                    picker.Value = date;
                    return true;
                case "select":
                    ListBox list = elements.OfType<ListBox>().FirstOrDefault();
                    if (list == null || !int.TryParse(rest, out int index) || index < 0 || index >= list.Containers.Count)
                        return false;
                    list.SelectedIndex = index;
                    return true;
                case "hold":
                    return Hold(elements, rest);
                case "swipe":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double dx))
                        return false;
                    // A swipe raises only ManipulationCompleted, with a horizontal translation and
                    // no velocities. On the phone, ManipulationStarted and ManipulationDelta
                    // events come before it.
                    page.RaiseManipulationCompleted(new ManipulationCompletedEventArgs { TotalManipulation = new ManipulationDelta { Translation = new Point(dx, 0) } });
                    return true;
                case "shake":
                    Accelerometer.Shake();
                    return true;
                case "back":
                    // The back key on the first page leaves the app.
                    if (Frame.CanGoBack)
                        Frame.Back();
                    else
                        Close();
                    return true;
                case "deactivate":
                    // The page is left, then the app; coming back builds the page anew.
                    page.OnNavigatedFrom(new NavigationEventArgs(null));
                    mService.RaiseDeactivated();
                    return true;
                case "activate":
                    mService.RaiseActivated();
                    Frame.Restore();
                    return true;
            }
            return false;
        }

        // The app bar button or menu item with that text, else the button with that name or content.
        private static bool Tap(PhoneApplicationPage page, List<FrameworkElement> elements, string label)
        {
            ApplicationBar bar = page.ApplicationBar;
            if (bar != null)
            {
                IEnumerable<object> items = bar.Buttons.Cast<object>();
                // Menu items can be tapped whenever the menu is enabled, without first opening the
                // menu as on the phone.
                if (bar.IsMenuEnabled)
                    items = items.Concat(bar.MenuItems.Cast<object>());
                ApplicationBarMenuItem item = items.OfType<ApplicationBarMenuItem>().FirstOrDefault(i => i.Text == label);
                if (item != null)
                {
                    if (item.IsEnabled)
                        item.RaiseClick();
                    return true;
                }
            }
            Button button = elements.OfType<Button>().FirstOrDefault(b => b.Name == label || Equals(b.Content, label));
            if (button == null)
                return false;
            if (button.IsEnabled)
                button.RaiseClick();
            return true;
        }

        // Item n's context menu, and in it the item with that header.
        private static bool Hold(List<FrameworkElement> elements, string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            ListBox list = elements.OfType<ListBox>().FirstOrDefault();
            if (list == null || words.Length < 2 || !int.TryParse(words[0], out int index) || index < 0 || index >= list.Containers.Count)
                return false;
            MenuItem item = Elements(list.Containers[index])
                .Select(e => ContextMenuService.GetContextMenu(e)).Where(m => m != null)
                .SelectMany(m => m.Items.OfType<MenuItem>()).FirstOrDefault(m => Equals(m.Header, words[1]));
            if (item == null)
                return false;
            // Unlike Tap, this checks no IsEnabled, so a disabled context menu item is clicked all
            // the same, whereas on the phone a disabled item can't be chosen.
            item.RaiseClick();
            return true;
        }

        private static IEnumerable<FrameworkElement> Elements(FrameworkElement root)
        {
            yield return root;
            foreach (FrameworkElement child in root.VisualChildren())
                foreach (FrameworkElement element in Elements(child))
                    yield return element;
        }

        private void PrintScreen()
        {
            if (!(Frame?.Content is PhoneApplicationPage page))
                return;
            mOut.WriteLine("== " + page.GetType().Name + " ==");
            PrintElement(page);
            ApplicationBar bar = page.ApplicationBar;
            if (bar == null || !bar.IsVisible)
                return;
            Func<object, string> label = o => ((ApplicationBarMenuItem)o).Text + (((ApplicationBarMenuItem)o).IsEnabled ? string.Empty : " (disabled)");
            mOut.WriteLine("[appbar] " + string.Join(", ", bar.Buttons.Cast<object>().Select(label)));
            if (bar.IsMenuEnabled && bar.MenuItems.Count > 0)
                mOut.WriteLine("[menu] " + string.Join(", ", bar.MenuItems.Cast<object>().Select(label)));
        }

        // Each element that shows text, in tree order; a list item as its texts joined.
        private static void PrintElement(FrameworkElement element)
        {
            if (element is ListBox list)
            {
                for (int i = 0; i < list.Containers.Count; i++)
                    Print("[" + i + "] " + string.Join(" | ", Elements(list.Containers[i]).Select(Text).Where(t => !string.IsNullOrEmpty(t))));
                return;
            }
            string text = Text(element);
            if (text != null && (text.Length > 0 || element is TextBox))
                Print((element.Name ?? element.GetType().Name) + ": " + text + (element is Button button && !button.IsEnabled ? " (disabled)" : string.Empty));
            foreach (FrameworkElement child in element.VisualChildren())
                PrintElement(child);
        }

        private static string Text(FrameworkElement element)
        {
            switch (element)
            {
                case TextBlock block:
                    return block.Text;
                case TextBox box:
                    return box.Text;
                case Button button:
                    return button.Content as string;
                case DatePicker picker:
                    return picker.Value?.ToString("yyyy-MM-dd");
            }
            return null;
        }
    }
}
