// Stands in for Silverlight's System.Windows, Threading, Input, Markup and Navigation types that the
// app calls: headless, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Phone.ComponentLoader.Load(component, resourceLocator);
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    public static class MessageBox
    {
        // Prints the box; an OK/Cancel box takes the phone's answer, the next line of input.
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Phone.Device.Print("[message] " + caption + ": " + messageBoxText);
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            return Phone.Device.Current.Answer() ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class DependencyObject
    {
        /// <summary>
        /// Each object gets a Dispatcher of its own here, though all of them post to the same
        /// device queue; Silverlight hands out the one dispatcher of the UI thread.
        /// </summary>
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class UIElement : DependencyObject
    {
        public double Opacity { get; set; } = 1;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal void RaiseManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            ManipulationCompleted?.Invoke(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        private object mDataContext;
        private bool mHasDataContext;

        public string Name { get; set; }

        // The element it was built inside; the data context and names are looked up through it.
        internal FrameworkElement Parent { get; set; }
        internal Dictionary<string, object> NameScope { get; set; }
        internal List<Phone.BindingExpression> Bindings { get; } = new List<Phone.BindingExpression>();
        internal event Action<string> LocalPropertyChanged;

        public object DataContext
        {
            get { return mHasDataContext ? mDataContext : Parent?.DataContext; }
            set
            {
                if (mHasDataContext && Equals(mDataContext, value))
                    return;
                mDataContext = value;
                mHasDataContext = true;
                Phone.BindingExpression.RefreshTree(this);
            }
        }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.Parent)
            {
                if (element.NameScope != null)
                    return element.NameScope.TryGetValue(name, out object found) ? found : null;
            }
            return null;
        }

        // The elements inside this one, in the order they show.
        internal virtual IEnumerable<FrameworkElement> VisualChildren()
        {
            yield break;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        protected void OnLocalPropertyChanged(string name)
        {
            LocalPropertyChanged?.Invoke(name);
        }
    }
}

namespace System.Windows.Markup
{
    // Names the property that the elements written inside an element go to.
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        // Runs the action on the UI thread, after what is queued there already.
        public void BeginInvoke(Action a)
        {
            Phone.Device.Current.Post(a);
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        internal DateTime Due { get; set; }

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            Phone.Device.Current.Timers.Add(this);
        }

        public void Stop()
        {
            Phone.Device.Current.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            Due = DateTime.UtcNow + Interval;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows.Input
{
    public class ManipulationDelta
    {
        public Point Translation { get; set; }
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public ManipulationDelta TotalManipulation { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame mFrame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            mFrame = frame;
        }

        // As on the phone, the page changes after the current event has run.
        public bool Navigate(Uri source)
        {
            Phone.Device.Current.Post(() => mFrame.Show(source));
            return true;
        }

        public void GoBack()
        {
            // With an empty back stack, Back does nothing in this stub; the phone's
            // NavigationService.GoBack throws an InvalidOperationException instead.
            Phone.Device.Current.Post(mFrame.Back);
        }
    }
}
