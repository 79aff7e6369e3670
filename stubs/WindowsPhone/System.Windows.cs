// Stands in for the Windows Phone SDK (Silverlight's System.Windows): the application, the elements' common base
// with DataContext, bindings and names, and the message box, which prints to the terminal. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Resources;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        /// <summary>The app's file at a relative path, or null when the app holds none there.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var stream = Current.GetType().Assembly.GetManifestResourceStream(uriResource.OriginalString.TrimStart('/'));
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        /// <summary>Builds the XAML at "/Assembly;component/path" onto the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var location = resourceLocator.OriginalString;
            var path = location.Substring(location.IndexOf(";component/") + ";component/".Length);
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path))
            {
                XamlLoader.Load(component, XDocument.Load(stream).Root);
            }
        }
    }

    public class DependencyProperty
    {
        /// <summary>What a converter returns when it has no value to give.</summary>
        public static readonly object UnsetValue = new object();
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class FrameworkElement
    {
        private readonly List<BindingExpression> bindings = new List<BindingExpression>();
        private object dataContext;
        private bool hasDataContext;

        /// <summary>The names that x:Name registered, held by the root of a XAML file.</summary>
        internal Dictionary<string, object> Names;

        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public Visibility Visibility { get; set; }

        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;

        /// <summary>The app wires it to empty handlers; taps here go to buttons, so nothing raises it.</summary>
        public event MouseButtonEventHandler MouseLeftButtonDown;

        /// <summary>Inherited from the parent unless set here.</summary>
        public object DataContext
        {
            get => hasDataContext ? dataContext : Parent?.DataContext;
            set
            {
                dataContext = value;
                hasDataContext = true;
                OnDataContextChanged();
            }
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren => Enumerable.Empty<FrameworkElement>();

        public object FindName(string name)
        {
            for (var element = this; element != null; element = element.Parent)
            {
                if (element.Names != null)
                    return element.Names.TryGetValue(name, out var found) ? found : null;
            }

            return null;
        }

        /// <summary>Nothing is drawn, so there is no layout to update.</summary>
        public void UpdateLayout()
        {
        }

        internal void OnDataContextChanged()
        {
            bindings.ForEach(b => b.Refresh());
            foreach (var child in LogicalChildren.Where(c => !c.hasDataContext))
                child.OnDataContextChanged();
        }

        internal void SetBinding(PropertyInfo property, Binding binding)
        {
            var expression = new BindingExpression(this, property, binding);
            bindings.Add(expression);
            expression.Refresh();
        }

        /// <summary>Writes a TwoWay-bound property back to its source.</summary>
        internal void UpdateSource(string property)
        {
            bindings.Where(b => b.Property.Name == property).ToList().ForEach(b => b.UpdateSource());
        }

        internal void OnLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());
    }

    public class DataTemplate
    {
        private readonly XElement content;
        private readonly object root;

        internal DataTemplate(XElement content, object root)
        {
            this.content = content;
            this.root = root;
        }

        /// <summary>A new instance of the template's element; its events go to the page that holds the template.</summary>
        public FrameworkElement LoadContent() => (FrameworkElement)XamlLoader.Build(content, root, null);
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public static class MessageBox
    {
        /// <summary>Prints the caption and the text; with only OK there is nothing to wait for.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine($"[{caption}] {messageBoxText}");
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        internal StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }
}
