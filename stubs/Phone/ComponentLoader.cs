// Stands in for Silverlight's XAML parser behind Application.LoadComponent: builds the elements of
// the app's own XAML, wires their events to the component and keeps their bindings up to date.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;

namespace Phone
{
    internal class XamlNotFoundException : FileNotFoundException
    {
        public XamlNotFoundException(string message) : base(message)
        {
        }
    }

    internal class ComponentLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private readonly object mComponent;
        private readonly Dictionary<string, object> mNames;

        private ComponentLoader(object component, Dictionary<string, object> names)
        {
            mComponent = component;
            mNames = names;
        }

        // The app's assembly: the one that holds the Application's class.
        internal static Assembly AppAssembly { get; set; }

        public static void Load(object component, Uri uri)
        {
            var names = new Dictionary<string, object>();
            if (component is FrameworkElement element)
                element.NameScope = names;
            new ComponentLoader(component, names).Fill(component, Read(uri));
        }

        // A new object of the class that the XAML's x:Class names; what its constructor throws
        // comes through as it is.
        public static object CreateClass(Uri uri)
        {
            string name = (string)Read(uri).Attribute(XName.Get("Class", Xaml));
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // "/Assembly;component/File.xaml" or "/File.xaml" in the app: the resource named File.xaml.
        public static XElement Read(Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/');
            Assembly assembly = AppAssembly;
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                string assemblyName = path.Substring(0, component);
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
                path = path.Substring(component + ";component/".Length);
            }
            // Only the file name of the URI is used to find the resource, so the folders in the
            // URI play no part here, whereas Silverlight resolves the whole path.
            Stream stream = assembly?.GetManifestResourceStream(Path.GetFileName(path));
            if (stream == null)
                throw new XamlNotFoundException("No XAML at " + uri.OriginalString);
            using (stream)
                return XDocument.Load(stream).Root;
        }

        private static Type TypeOf(XNamespace xmlns, string name)
        {
            // In this stub the presentation namespace maps only to these two CLR namespaces, so
            // elements that Silverlight finds through it in other namespaces, such as shapes or
            // media, reach the exception below instead.
            IEnumerable<string> namespaces = new[] { "System.Windows.Controls", "System.Windows" };
            // The assembly part of a clr-namespace is dropped and every loaded assembly is
            // searched for the type, where Silverlight looks only in the assembly the namespace
            // names.
            if (xmlns.NamespaceName.StartsWith("clr-namespace:"))
                namespaces = new[] { xmlns.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            else if (xmlns.NamespaceName != Presentation)
                throw new InvalidOperationException("Unknown xmlns " + xmlns);
            Type type = namespaces
                .SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name)))
                .FirstOrDefault(t => t != null);
            if (type == null)
                throw new InvalidOperationException("No type for " + xmlns + " " + name);
            return type;
        }

        private object Create(XElement xml, object parent)
        {
            Type type = TypeOf(xml.Name.Namespace, xml.Name.LocalName);
            if (type == typeof(DataTemplate))
            {
                XElement content = xml.Elements().Single();
                var loader = new ComponentLoader(mComponent, new Dictionary<string, object>());
                return new DataTemplate { Build = owner => (FrameworkElement)loader.Create(content, owner) };
            }

            object item = Activator.CreateInstance(type);
            // Built inside its parent, so its bindings find the data context at once.
            if (item is FrameworkElement element && parent is FrameworkElement parentElement)
                element.Parent = parentElement;
            Fill(item, xml);
            return item;
        }

        private void Fill(object target, XElement xml)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                if (attribute.Name.Namespace == Xaml)
                {
                    if (attribute.Name.LocalName == "Name")
                    {
                        mNames[attribute.Value] = target;
                        if (target is FrameworkElement named)
                            named.Name = attribute.Value;
                    }
                    continue;
                }
                // Attached properties such as Grid.Row lay out or style: nothing is drawn here.
                if (attribute.Name.Namespace != XNamespace.None || attribute.Name.LocalName.Contains('.'))
                    continue;

                EventInfo handledEvent = type.GetEvent(attribute.Name.LocalName);
                if (handledEvent != null)
                {
                    MethodInfo method = mComponent.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    // A missing handler throws InvalidOperationException here; Silverlight's
                    // parser reports it as a XamlParseException.
                    if (method == null)
                        throw new InvalidOperationException(mComponent.GetType().Name + " has no handler " + attribute.Value);
                    handledEvent.AddEventHandler(target, Delegate.CreateDelegate(handledEvent.EventHandlerType, mComponent, method));
                    continue;
                }

                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                // An attribute with no writable property of that name is passed over silently in
                // this stub, while Silverlight's parser throws a XamlParseException for it.
                if (property != null && property.CanWrite)
                    SetValue(target, property, attribute.Value);
            }

            foreach (XElement child in xml.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 1)
                {
                    AddContent(target, child, Create(child, target));
                    continue;
                }

                Type owner = TypeOf(child.Name.Namespace, parts[0]);
                if (!owner.IsAssignableFrom(type))
                {
                    // An attached property set through its owner's static setter.
                    MethodInfo setter = owner.GetMethod("Set" + parts[1]);
                    setter.Invoke(null, new[] { target, Create(child.Elements().Single(), target) });
                    continue;
                }

                PropertyInfo property = type.GetProperty(parts[1]);
                if (property == null)
                    continue;
                foreach (XElement value in child.Elements())
                    Assign(target, property, value, Create(value, target));
            }
        }

        private void AddContent(object target, XElement xml, object value)
        {
            var attribute = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (attribute == null)
                throw new InvalidOperationException(target.GetType().Name + " takes no content");
            Assign(target, target.GetType().GetProperty(attribute.Name), xml, value);
        }

        // A collection property is filled, a dictionary under the value's x:Key; another is set.
        private static void Assign(object target, PropertyInfo property, XElement xml, object value)
        {
            object current = property.GetValue(target);
            if (current is IDictionary dictionary)
                dictionary[(string)xml.Attribute(XName.Get("Key", Xaml))] = value;
            else if (current is IList list && !property.PropertyType.IsInstanceOfType(value))
                list.Add(value);
            else
                property.SetValue(target, value);
        }

        private void SetValue(object target, PropertyInfo property, string text)
        {
            if (text.StartsWith("{"))
            {
                Markup markup = Markup.Parse(text);
                if (markup.Kind == "Binding")
                {
                    var binding = new BindingExpression((FrameworkElement)target, property, markup);
                    ((FrameworkElement)target).Bindings.Add(binding);
                    binding.Refresh();
                    return;
                }
                // Every markup extension other than Binding is treated as a StaticResource lookup
                // of its argument, whatever its kind, whereas Silverlight gives each kind of
                // extension its own meaning.
                if (StaticResource(markup.Argument, out object resource))
                    property.SetValue(target, resource);
                return;
            }
            property.SetValue(target, Convert(text, property.PropertyType));
        }

        // A missing key is an error, but for the phone theme's own resources, which are not here.
        internal static bool StaticResource(string key, out object resource)
        {
            if (Application.Current.Resources.TryGetValue(key, out resource))
                return true;
            if (key.StartsWith("Phone"))
                return false;
            throw new InvalidOperationException("No resource " + key);
        }

        internal static object Convert(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            string text = value.ToString();
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            // Only nullables, enums, Uri and the types ChangeType handles are converted. No type
            // converters are consulted, so text for a type such as a Thickness or a Brush goes to
            // ChangeType, where Silverlight would use that type's converter.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    // A markup extension: {Kind Argument, Name=Value, ...}, values quoted with '' or nested in {}.
    internal class Markup
    {
        public string Kind;
        public string Argument;
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        public static Markup Parse(string text)
        {
            var markup = new Markup();
            text = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            int space = text.IndexOf(' ');
            markup.Kind = space < 0 ? text : text.Substring(0, space);
            var parts = new List<string>();
            int depth = 0, start = space < 0 ? text.Length : space + 1;
            bool quoted = false;
            for (int i = start; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0 && !quoted))
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (text[i] == '\'')
                    quoted = !quoted;
                else if (text[i] == '{')
                    depth++;
                else if (text[i] == '}')
                    depth--;
            }
            foreach (string part in parts.Where(p => p.Length > 0))
            {
                int equals = part.IndexOf('=');
                if (equals < 0 || part.StartsWith("{"))
                    markup.Argument = part;
                else
                    markup.Values[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim().Trim('\'');
            }
            return markup;
        }
    }

    // {Binding Path[, Source=..][, Mode=TwoWay][, StringFormat=..]} on one element's property.
    internal class BindingExpression
    {
        private readonly FrameworkElement mTarget;
        private readonly PropertyInfo mProperty;
        private readonly string mPath;
        private readonly object mSource;
        private readonly bool mHasSource;
        private readonly bool mTwoWay;
        private readonly string mFormat;
        private object mCurrent;
        private bool mUpdating;

        public BindingExpression(FrameworkElement target, PropertyInfo property, Markup markup)
        {
            mTarget = target;
            mProperty = property;
            mPath = markup.Argument;
            if (markup.Values.TryGetValue("Source", out string source))
            {
                mHasSource = true;
                ComponentLoader.StaticResource(Markup.Parse(source).Argument, out mSource);
            }
            // Any mode other than TwoWay acts as one-way here, so OneTime still follows the
            // source's change notifications, unlike Silverlight.
            mTwoWay = markup.Values.TryGetValue("Mode", out string mode) && mode == "TwoWay";
            markup.Values.TryGetValue("StringFormat", out mFormat);
            if (mTwoWay)
                target.LocalPropertyChanged += TargetChanged;
        }

        // Every binding in and below the element, after its data context changed.
        public static void RefreshTree(FrameworkElement element)
        {
            foreach (BindingExpression binding in element.Bindings.ToArray())
                binding.Refresh();
            foreach (FrameworkElement child in element.VisualChildren().ToArray())
                RefreshTree(child);
        }

        public void Refresh()
        {
            object source = mHasSource ? mSource
                : mProperty.Name == "DataContext" ? mTarget.Parent?.DataContext : mTarget.DataContext;
            if (source != mCurrent)
            {
                if (mCurrent is INotifyPropertyChanged old)
                    old.PropertyChanged -= SourceChanged;
                mCurrent = source;
                if (mCurrent is INotifyPropertyChanged current)
                    current.PropertyChanged += SourceChanged;
            }
            UpdateTarget();
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == mPath)
                UpdateTarget();
        }

        private void UpdateTarget()
        {
            object value = mCurrent;
            if (mCurrent != null && !string.IsNullOrEmpty(mPath))
                value = mCurrent.GetType().GetProperty(mPath).GetValue(mCurrent);
            if (mFormat != null && value != null)
                value = string.Format(CultureInfo.CurrentCulture, "{0:" + mFormat + "}", value);
            mUpdating = true;
            try
            {
                mProperty.SetValue(mTarget, ComponentLoader.Convert(value, mProperty.PropertyType));
            }
            finally
            {
                mUpdating = false;
            }
        }

        private void TargetChanged(string name)
        {
            if (mUpdating || name != mProperty.Name || mCurrent == null)
                return;
            PropertyInfo property = mCurrent.GetType().GetProperty(mPath);
            property.SetValue(mCurrent, ComponentLoader.Convert(mProperty.GetValue(mTarget), property.PropertyType));
        }
    }
}
