// Stands in for the Windows Phone SDK's XAML reader and data binding (System.Windows.Data). It builds the app's
// elements from their XAML; what only lays out or styles has no property here and is skipped, since nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] ContentProperties = { "Children", "Items", "Content", "Buttons" };

        internal static void Load(object root, XElement element)
        {
            var names = new Dictionary<string, object>();
            if (root is FrameworkElement page)
                page.Names = names;
            Apply(root, element, root, names);
        }

        /// <summary>Creates the element; names == null inside a template, whose names get no field.</summary>
        internal static object Build(XElement element, object root, Dictionary<string, object> names)
        {
            if (element.Name == Presentation + "DataTemplate")
                return new DataTemplate(element.Elements().First(), root);

            var obj = Activator.CreateInstance(TypeOf(element.Name));
            Apply(obj, element, root, names);
            return obj;
        }

        private static Type TypeOf(XName name)
        {
            var namespaces = name.Namespace == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            var type = namespaces.SelectMany(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n + "." + name.LocalName)))
                .FirstOrDefault(t => t != null);
            return type ?? throw new InvalidOperationException("XAML: no type " + name);
        }

        private static void Apply(object obj, XElement element, object root, Dictionary<string, object> names)
        {
            var type = obj.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && !a.Name.LocalName.Contains('.')))
            {
                if (attribute.Name == X + "Name")
                {
                    if (names != null)
                        names[attribute.Value] = obj;
                    if (obj is FrameworkElement named)
                        named.Name = attribute.Value;
                    continue;
                }

                if (attribute.Name.Namespace != XNamespace.None)
                    continue;

                var ev = type.GetEvent(attribute.Name.LocalName);
                if (ev != null)
                {
                    var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, handler));
                    continue;
                }

                var property = type.GetProperty(attribute.Name.LocalName);
                // An attribute that names no writable property is dropped without error, where
                // Silverlight's XAML parser rejects an unknown attribute.
                if (property == null || !property.CanWrite)
                    continue;

                var text = attribute.Value;
                if (text.StartsWith("{Binding"))
                    ((FrameworkElement)obj).SetBinding(property, ParseBinding(text, root));
                else if (text.StartsWith("{StaticResource"))
                {
                    // A key found in neither dictionary leaves the property unset here, where
                    // Silverlight's parser fails the load on a missing StaticResource.
                    var resource = FindResource(text, root);
                    if (resource != null)
                        property.SetValue(obj, resource);
                }
                else
                    property.SetValue(obj, property.PropertyType == typeof(string) || property.PropertyType == typeof(object)
                        ? text
                        : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text));
            }

            foreach (var child in element.Elements())
            {
                var local = child.Name.LocalName;
                if (local.Contains('.'))
                {
                    var property = type.GetProperty(local.Substring(local.IndexOf('.') + 1));
                    if (property == null)
                        continue;
                    foreach (var item in child.Elements())
                        AddTo(obj, property, Build(item, root, names), (string)item.Attribute(X + "Key"));
                }
                else
                    AddTo(obj, ContentProperties.Select(type.GetProperty).First(p => p != null), Build(child, root, names), null);
            }
        }

        private static void AddTo(object owner, PropertyInfo property, object value, string key)
        {
            if (value is FrameworkElement element && owner is FrameworkElement parent)
                element.Parent = parent;

            var current = property.GetValue(owner);
            if (current is IDictionary dictionary)
                dictionary[key] = value;
            else if (current is IList list)
                list.Add(value);
            else
                property.SetValue(owner, value);
        }

        /// <summary>{StaticResource K} from the page's or the app's resources; a phone theme key is not there.</summary>
        private static object FindResource(string markup, object root)
        {
            var key = markup.Trim('{', '}').Substring("StaticResource".Length).Trim();
            if (root is FrameworkElement page && page.Resources.TryGetValue(key, out var found))
                return found;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out found) ? found : null;
        }

        private static Binding ParseBinding(string markup, object root)
        {
            var binding = new Binding();
            foreach (var part in markup.Substring("{Binding".Length, markup.Length - "{Binding".Length - 1).Split(','))
            {
                var pair = part.Split(new[] { '=' }, 2);
                var value = pair.Last().Trim();
                // Only Path, Mode and Converter are read, and other keys such as
                // ConverterParameter, ElementName, Source or StringFormat are ignored. So
                // converters here always get a null parameter.
                switch (pair.Length == 1 ? "Path" : pair[0].Trim())
                {
                    case "Path": binding.Path = value; break;
                    // This stub's BindingMode has no OneTime, so Mode=OneTime throws from
                    // Enum.Parse, while Silverlight accepts it.
                    case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value); break;
                    case "Converter": binding.Converter = (IValueConverter)FindResource(value, root); break;
                }
            }

            return binding;
        }
    }

    /// <summary>One binding of one element's property: re-read when a step of its path changes.</summary>
    internal class BindingExpression
    {
        private readonly FrameworkElement target;
        private readonly Binding binding;
        private readonly List<Action> unsubscribe = new List<Action>();
        private object source;
        private PropertyInfo sourceProperty;
        private bool updatingTarget;

        internal BindingExpression(FrameworkElement target, PropertyInfo property, Binding binding)
        {
            this.target = target;
            Property = property;
            this.binding = binding;
        }

        internal PropertyInfo Property { get; }

        internal void Refresh()
        {
            unsubscribe.ForEach(u => u());
            unsubscribe.Clear();
            source = null;
            sourceProperty = null;

            var value = target.DataContext;
            if (value == null)
                return;

            // Steps are split only on dots. A step like Items[0] finds no property and the binding
            // yields null, while Silverlight paths accept indexers.
            foreach (var step in (binding.Path ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                {
                    sourceProperty = null;
                    break;
                }

                if (value is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == step)
                            Refresh();
                    };
                    notifier.PropertyChanged += handler;
                    unsubscribe.Add(() => notifier.PropertyChanged -= handler);
                }

                source = value;
                sourceProperty = value.GetType().GetProperty(step);
                value = sourceProperty?.GetValue(value);
            }

            if (binding.Converter != null)
                value = binding.Converter.Convert(value, Property.PropertyType, null, CultureInfo.CurrentCulture);
            if (value == null && Property.PropertyType.IsValueType)
                return;

            updatingTarget = true;
            try
            {
                Property.SetValue(target, Property.PropertyType == typeof(string) ? value?.ToString() : value);
            }
            finally
            {
                updatingTarget = false;
            }
        }

        internal void UpdateSource()
        {
            if (updatingTarget || binding.Mode != BindingMode.TwoWay || sourceProperty == null)
                return;
            // As on the phone, an exception that the converter throws isn't caught; UnsetValue leaves the source alone.
            var value = Property.GetValue(target);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, sourceProperty.PropertyType, null, CultureInfo.CurrentCulture);
            if (value == DependencyProperty.UnsetValue)
                return;
            try
            {
                if (value != null && !sourceProperty.PropertyType.IsInstanceOfType(value))
                    value = Convert.ChangeType(value, sourceProperty.PropertyType, CultureInfo.CurrentCulture);
                sourceProperty.SetValue(source, value);
            }
            catch (Exception)
            {
                // As on the phone, a value that can't be converted or set leaves the source as it was.
            }
        }
    }
}

namespace System.Windows.Data
{
    public enum BindingMode
    {
        OneWay,
        TwoWay
    }

    public class Binding
    {
        public string Path { get; set; }

        public BindingMode Mode { get; set; }

        public IValueConverter Converter { get; set; }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
