// Stands in for Silverlight's System.Windows.Controls: the elements the app's XAML and code use,
// holding their values and raising their events; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            return Children.OfType<FrameworkElement>();
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class TextBox : Control
    {
        private string mText = string.Empty;

        public string Text
        {
            get { return mText; }
            set
            {
                mText = value;
                OnLocalPropertyChanged("Text");
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            if (Content is FrameworkElement element)
                yield return element;
        }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ScrollViewer : ContentControl
    {
        /// <summary>
        /// Does nothing in this stub; Silverlight's ScrollViewer moves its content to the offset.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
        }
    }

    public class UserControl : ContentControl
    {
    }

    // Holds the XAML inside it and builds it anew for each item.
    public class DataTemplate
    {
        internal Func<FrameworkElement, FrameworkElement> Build { get; set; }
    }

    public class ListBoxItem : ContentControl
    {
        internal FrameworkElement Visual { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            if (Visual != null)
                yield return Visual;
        }
    }

    public class ItemContainerGenerator
    {
        private readonly ListBox mOwner;

        internal ItemContainerGenerator(ListBox owner)
        {
            mOwner = owner;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            return mOwner.Containers.FirstOrDefault(container => Equals(container.Content, item));
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListBox : Control
    {
        private IEnumerable mItemsSource;
        private DataTemplate mItemTemplate;
        private object mSelectedItem;

        public ListBox()
        {
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        internal List<ListBoxItem> Containers { get; } = new List<ListBoxItem>();

        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return mItemsSource; }
            set
            {
                if (mItemsSource is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= ItemsChanged;
                mItemsSource = value;
                if (mItemsSource is INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += ItemsChanged;
                BuildItems();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return mItemTemplate; }
            set
            {
                mItemTemplate = value;
                BuildItems();
            }
        }

        // Only an item of the list can be selected; setting another leaves the selection as it is.
        public object SelectedItem
        {
            get { return mSelectedItem; }
            set
            {
                if (Equals(mSelectedItem, value) || (value != null && !Items().Contains(value)))
                    return;
                mSelectedItem = value;
                OnLocalPropertyChanged("SelectedItem");
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public int SelectedIndex
        {
            get { return Items().IndexOf(mSelectedItem); }
            set { SelectedItem = value < 0 ? null : Items()[value]; }
        }

        internal List<object> Items()
        {
            return Containers.Select(container => container.Content).ToList();
        }

        internal override IEnumerable<FrameworkElement> VisualChildren()
        {
            return Containers;
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildItems();
        }

        private void BuildItems()
        {
            Containers.Clear();
            foreach (object item in mItemsSource?.Cast<object>() ?? new object[0])
            {
                var container = new ListBoxItem { Content = item, Parent = this };
                container.DataContext = item;
                if (mItemTemplate != null)
                    container.Visual = mItemTemplate.Build(container);
                Containers.Add(container);
            }
            if (mSelectedItem != null && !Items().Contains(mSelectedItem))
                SelectedItem = null;
        }
    }

    public class MediaElement : FrameworkElement
    {
        private Stream mSource;

        public bool AutoPlay { get; set; } = true;
        public TimeSpan Position { get; set; }
        /// <summary>
        /// Starts at 0 in this stub; Silverlight's MediaElement starts at 0.5.
        /// </summary>
        public double Volume { get; set; }

        public void SetSource(Stream stream)
        {
            mSource = stream;
        }

        // As on the phone, the source is read after Play returns; a closed one fails to play.
        public void Play()
        {
            Stream source = mSource;
            Phone.Device.Current.Post(() =>
            {
                try
                {
                    var sound = new MemoryStream();
                    source.CopyTo(sound);
                    Phone.Device.Print("[sound] " + sound.Length + " bytes");
                }
                catch (ObjectDisposedException)
                {
                    Phone.Device.Print("[sound] failed: the source is closed");
                }
            });
        }

        /// <summary>
        /// Does nothing here, since Play keeps no playback that could be stopped.
        /// </summary>
        public void Stop()
        {
        }
    }
}
