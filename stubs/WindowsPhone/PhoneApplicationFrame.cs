// Stands in for the Windows Phone SDK's runtime and frame: it starts the app, shows its pages in a terminal after
// each command and turns typed commands into taps, selections, keys and Back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame
    {
        public NavigationService NavigationService { get; } = new NavigationService();

        private PhoneApplicationPage Page => NavigationService.Content;

        /// <summary>Launching, the start page, one command a line until Back leaves the first page or the input ends, Closing.</summary>
        public void Run(Application app, Uri startPage)
        {
            // The real PhoneApplicationFrame has no Run. On the phone, the runtime raises
            // Launching and Closing and opens the start page that the manifest names. This stub's
            // Run does all three itself and reads the user's taps as typed lines.
            var services = app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().ToList();
            services.ForEach(s => s.OnLaunching());
            NavigationService.Navigate(startPage);
            Print();

            string line;
            // The phone keeps the app until the user leaves it. Here the end of input also ends
            // the run, and Closing is still raised after the loop.
            while (Page != null && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                Execute(line.Trim());
                if (Page != null)
                    Print();
            }

            services.ForEach(s => s.OnClosing());
        }

        private void Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words.FirstOrDefault();
            var rest = line.Substring(Math.Min(line.Length, (command ?? "").Length)).Trim();
            var number = words.Length == 3 && int.TryParse(words[2], out var n) ? n : -1;
            var target = words.Length > 1 ? Page.FindName(words[1]) : null;

            if (command == "back")
            {
                // Back first closes the keyboard: the focused box loses the focus and writes its text back.
                if (Page.FocusedElement is TextBox focused)
                {
                    Page.FocusedElement = null;
                    focused.OnLostFocus();
                }

                var e = new CancelEventArgs();
                Page.OnBackKeyPress(e);
                if (!e.Cancel)
                    NavigationService.GoBack();
            }
            else if (command == "tap" && target is ListBox rows && number > 0 && number <= rows.Rows.Count)
                Tap(Shown(rows.Rows[number - 1]).OfType<Button>().FirstOrDefault());
            else if (command == "tap")
                Tap(Page.FindName(rest) ?? (object)Shown(Page).FirstOrDefault(e => Is(e is Button b ? b.Content : (e as TextBox)?.Text, rest))
                    ?? Page.ApplicationBar?.Buttons.Concat(Page.ApplicationBar.MenuItems).Cast<ApplicationBarMenuItem>().FirstOrDefault(i => Is(i.Text, rest)));
            else if (command == "select" && target is ListBox list && number >= 0 && number <= list.Items.Count)
                list.SelectedItem = number == 0 ? null : list.Items[number - 1];
            else if (command == "select" && target is Pivot pivot && number > 0 && number <= pivot.Items.Count)
                pivot.SelectedIndex = number - 1;
            else if (command == "type" && target is TextBox box)
            {
                box.Focus();
                box.SelectAll();
                foreach (var c in words.Length == 3 ? words[2] : "")
                    box.Press(KeyOf(c), c == '.' ? 0xBE : c == ',' ? 0xBC : 0, c);
            }
            else if (command == "key" && target is TextBox keyed && Enum.TryParse<Key>(words.Length == 3 ? words[2] : "", true, out var key))
            {
                keyed.Focus();
                keyed.Press(key, 0, key == Key.Space ? ' ' : (char?)null);
            }
            else
                Console.WriteLine("commands: tap NAME | tap LIST N | select LIST N (0 clears) | type NAME TEXT | key NAME KEY | back");
        }

        private static Key KeyOf(char c) =>
            char.IsDigit(c) ? Key.NumPad0 + (c - '0')
            : c == ' ' ? Key.Space
            : c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' ? Key.A + (char.ToUpperInvariant(c) - 'A')
            : Key.Unknown;

        private static bool Is(object text, string name) => string.Equals(text as string, name, StringComparison.OrdinalIgnoreCase);

        /// <summary>A Button or TextBox takes the focus; app bar items don't.</summary>
        private static void Tap(object target)
        {
            switch (target)
            {
                case ApplicationBarMenuItem item:
                    item.OnClick();
                    break;
                case Button button:
                    button.Focus();
                    button.OnClick();
                    break;
                case TextBox box:
                    box.Focus();
                    break;
                default:
                    Console.WriteLine("nothing to tap there");
                    break;
            }
        }

        /// <summary>The visible elements; of a pivot only the page shown.</summary>
        private static IEnumerable<FrameworkElement> Shown(FrameworkElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
                return Enumerable.Empty<FrameworkElement>();
            var children = element is Pivot pivot ? new[] { (FrameworkElement)pivot.SelectedItem } : element.LogicalChildren;
            return new[] { element }.Concat(children.Where(c => c != null).SelectMany(Shown));
        }

        private void Print()
        {
            Console.WriteLine("==================== " + Page.GetType().Name);
            Print(Page);
            if (Page.ApplicationBar == null)
                return;
            Console.WriteLine("app bar: " + Bar(Page.ApplicationBar.Buttons));
            Console.WriteLine("menu: " + Bar(Page.ApplicationBar.MenuItems));
        }

        private static string Bar(List<object> items) =>
            string.Join(" | ", items.Cast<ApplicationBarMenuItem>().Select(i => i.IsEnabled ? i.Text : i.Text + " (disabled)"));

        private static void Print(FrameworkElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
                return;
            switch (element)
            {
                case TextBlock text:
                    if (!string.IsNullOrEmpty(text.Text))
                        Console.WriteLine(text.Text);
                    return;
                case TextBox box:
                    Console.WriteLine($"{box.Name}: [{box.Text}]{(box.IsFocused() ? " (focused)" : "")}");
                    return;
                case Button button when !(button.Content is FrameworkElement):
                    Console.WriteLine($"<{button.Content}>");
                    return;
                case ListBox list:
                    Console.WriteLine(list.Name + ":");
                    for (int i = 0; i < list.Rows.Count; i++)
                    {
                        var texts = Shown(list.Rows[i]).Select(e => e is TextBlock t ? t.Text : (e as Button)?.Content as string);
                        Console.WriteLine($"{(Equals(list.Rows[i].DataContext, list.SelectedItem) ? ">" : " ")}{i + 1}. "
                            + string.Join("  ", texts.Where(t => !string.IsNullOrEmpty(t))));
                    }

                    return;
                case Pivot pivot:
                    Console.WriteLine(pivot.Title);
                    Console.WriteLine(string.Join(" | ", pivot.Items.Select(i => i == pivot.SelectedItem ? $"[{i.Header}]" : $"{i.Header}")));
                    if (pivot.SelectedItem is PivotItem shown)
                        Print(shown);
                    return;
            }

            foreach (var child in element.LogicalChildren)
                Print(child);
        }
    }
}
