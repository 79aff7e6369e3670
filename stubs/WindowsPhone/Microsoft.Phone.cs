// Stands in for the Windows Phone SDK (Microsoft.Phone, Microsoft.Devices, XNA's Guide and Silverlight's
// navigation): pages, the pivot, the application bar, the app's lifetime events, navigation, the mail task, the
// vibrator and the Guide's message box. The mail and the message boxes are printed to the terminal.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; internal set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        internal Control FocusedElement { get; set; }

        internal void OnBackKeyPress(CancelEventArgs e) => BackKeyPress?.Invoke(this, e);
    }

    public class Pivot : Control
    {
        private int selectedIndex;

        public object Title { get; set; }

        public List<PivotItem> Items { get; } = new List<PivotItem>();

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value == selectedIndex)
                    return;
                var old = SelectedItem;
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new List<object> { old }, new List<object> { SelectedItem }));
            }
        }

        public object SelectedItem => Items.ElementAtOrDefault(selectedIndex);

        internal override IEnumerable<FrameworkElement> LogicalChildren => Items;
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public List<object> Buttons { get; } = new List<object>();

        public List<object> MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        /// <summary>A disabled item doesn't react.</summary>
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void OnClick()
        {
            if (IsEnabled)
                Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }

    public class PhoneApplicationService
    {
        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());

        internal void OnClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        /// <summary>The page shown; null once Back has left the first page.</summary>
        public PhoneApplicationPage Content { get; private set; }

        /// <summary>Creates the page whose XAML is that file (its x:Class); the page left waits on the back stack.</summary>
        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            XElement root;
            using (var stream = assembly.GetManifestResourceStream(source.OriginalString.TrimStart('/')))
            {
                root = XDocument.Load(stream).Root;
            }

            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType((string)root.Attribute(XamlLoader.X + "Class")));
            if (Content != null)
                backStack.Push(Content);
            Show(page);
            return true;
        }

        /// <summary>Shows the previous page again, the same object.</summary>
        public void GoBack() => Show(backStack.Count > 0 ? backStack.Pop() : null);

        private void Show(PhoneApplicationPage page)
        {
            Content = page;
            if (page == null)
                return;
            page.NavigationService = this;
            page.OnLoaded();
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

        /// <summary>Prints the mail as the mail app opens it, for the user to address and send.</summary>
        public void Show()
        {
            Console.WriteLine($"---- mail ----\nTo: {To}\nSubject: {Subject}\n{Body}---- end of mail ----");
        }
    }
}

namespace Microsoft.Devices
{
    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        /// <summary>A device: it shows nothing.</summary>
        public void Start(TimeSpan duration)
        {
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Warning,
        Alert
    }

    public static class Guide
    {
        /// <summary>Prints the box; the next input line picks a button by number or text, back or the end dismisses it.</summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            var labels = buttons.ToList();
            Console.WriteLine($"[{title}] {text}");
            for (int i = 0; i < labels.Count; i++)
                Console.WriteLine($"  {i + 1}. {labels[i]}");

            int? pressed = null;
            string line;
            while (pressed == null && (line = Console.ReadLine()?.Trim()) != null && line != "back")
            {
                var index = int.TryParse(line, out var number) ? number - 1 : labels.FindIndex(l => string.Equals(l, line, StringComparison.OrdinalIgnoreCase));
                if (index >= 0 && index < labels.Count)
                    pressed = index;
                else
                    Console.WriteLine("pick a button by its number or text, or back");
            }

            var result = Task.FromResult(pressed);
            callback?.Invoke(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result) => ((Task<int?>)result).Result;
    }
}
