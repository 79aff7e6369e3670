// Stands in for the Windows Phone SDK (Silverlight's System.Windows.Controls and System.Windows.Input): the controls
// that the app's pages use, with their state and events, and the keys. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        /// <summary>The page's focus moves here; a TextBox that loses it writes its text back.</summary>
        public bool Focus()
        {
            var page = Page;
            if (page == null)
                return false;

            var old = page.FocusedElement;
            page.FocusedElement = this;
            // This stub's Control has no GotFocus event, and only a TextBox raises LostFocus here.
            // In Silverlight, focus changes raise GotFocus and LostFocus on any UIElement.
            if (old != this)
                (old as TextBox)?.OnLostFocus();
            return true;
        }

        internal bool IsFocused() => Page?.FocusedElement == this;

        private PhoneApplicationPage Page
        {
            get
            {
                var root = (FrameworkElement)this;
                while (root.Parent != null)
                    root = root.Parent;
                return root as PhoneApplicationPage;
            }
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get => content;
            set
            {
                content = value;
                if (value is FrameworkElement element)
                    element.Parent = this;
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren => (content as FrameworkElement) == null
            ? Enumerable.Empty<FrameworkElement>()
            : new[] { (FrameworkElement)content };
    }

    public class Panel : FrameworkElement
    {
        /// <summary>
        /// Adding to this plain list doesn't set the child's Parent, unlike Silverlight's
        /// UIElementCollection, which makes the panel the parent. Here only the XAML loader sets
        /// it.
        /// </summary>
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        internal override IEnumerable<FrameworkElement> LogicalChildren => Children;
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

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class TextBox : Control
    {
        private string text = "";

        /// <summary>A TwoWay binding gets the text when the box loses focus, or at once when it is set without focus.</summary>
        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                Select(text.Length, 0);
                if (!IsFocused())
                    UpdateSource("Text");
            }
        }

        internal int SelectionStart { get; private set; }

        internal int SelectionLength { get; private set; }

        public event KeyEventHandler KeyDown;

        public event KeyEventHandler KeyUp;

        public event RoutedEventHandler LostFocus;

        public void Select(int start, int length)
        {
            SelectionStart = Math.Min(start, text.Length);
            SelectionLength = Math.Min(length, text.Length - SelectionStart);
        }

        public void SelectAll() => Select(0, text.Length);

        /// <summary>KeyDown, the character (or Back's deletion) unless a handler set Handled, then KeyUp.</summary>
        internal void Press(Key key, int platformKeyCode, char? character)
        {
            var down = new KeyEventArgs { Key = key, PlatformKeyCode = platformKeyCode };
            KeyDown?.Invoke(this, down);
            if (!down.Handled && character != null)
            {
                var caret = SelectionStart + 1;
                Text = text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, character.ToString());
                Select(caret, 0);
            }
            else if (!down.Handled && key == Key.Back && SelectionStart + SelectionLength > 0)
            {
                var start = SelectionLength > 0 ? SelectionStart : SelectionStart - 1;
                Text = text.Remove(start, SelectionStart + SelectionLength - start);
                Select(start, 0);
            }

            KeyUp?.Invoke(this, new KeyEventArgs { Key = key, PlatformKeyCode = platformKeyCode });
        }

        internal void OnLostFocus()
        {
            UpdateSource("Text");
            LostFocus?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ListBox : Control
    {
        private IEnumerable itemsSource;
        private object selectedItem;

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>One row per item, each a new instance of ItemTemplate with the item as its DataContext.</summary>
        internal List<FrameworkElement> Rows { get; private set; } = new List<FrameworkElement>();

        /// <summary>
        /// Each call returns a new list copied from ItemsSource, so adding to or removing from it
        /// changes nothing. Silverlight's Items is one ItemCollection that stays with the ListBox.
        /// </summary>
        public List<object> Items => itemsSource?.Cast<object>().ToList() ?? new List<object>();

        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (value == itemsSource)
                    return;
                if (itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= OnCollectionChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged now)
                    now.CollectionChanged += OnCollectionChanged;
                SelectedItem = null;
                CreateRows();
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(value, selectedItem))
                    return;
                var old = selectedItem;
                selectedItem = value;
                UpdateSource("SelectedItem");
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                    old == null ? new List<object>() : new List<object> { old },
                    value == null ? new List<object>() : new List<object> { value }));
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren => Rows;

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (selectedItem != null && !Items.Contains(selectedItem))
                SelectedItem = null;
            CreateRows();
        }

        private void CreateRows()
        {
            Rows = Items.Select(item =>
            {
                var row = ItemTemplate?.LoadContent() ?? new TextBlock { Text = item?.ToString() };
                row.Parent = this;
                row.DataContext = item;
                return row;
            }).ToList();
        }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }
}

namespace System.Windows.Input
{
    /// <summary>The keys that the phone's keyboards send; the number keyboard sends NumPad0 to NumPad9.</summary>
    public enum Key
    {
        /// <summary>
        /// Only a few of Silverlight's keys are defined here. A name like Tab or Escape fails
        /// Enum.TryParse in this stub, so the frame's key command rejects it.
        /// </summary>
        Back = 1,
        Enter = 3,
        Space = 9,
        A = 30, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 68, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Decimal = 88,
        Unknown = 255
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }

        public int PlatformKeyCode { get; internal set; }

        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }
}
