// Stands in for the Silverlight 2 runtime's XAML loader: builds a XAML file's elements onto its component.
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    static class Xaml
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // sets element e's attributes and content on o; each event attribute names a method of root
        internal static void Load(object o, XElement e, object root)
        {
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class" && a.Name != X + "Key"))
            {
                var n = a.Name.LocalName.Split('.');
                if (n.Length == 2)   // attached, as Canvas.Left
                {
                    var p = (DependencyProperty)Find(n[0]).GetField(n[1] + "Property").GetValue(null);
                    ((DependencyObject)o).SetValue(p, Value(a.Value, p.Default.GetType()));
                }
                else if (o.GetType().GetEvent(n[0]) is EventInfo ev)
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, a.Value));
                else
                {
                    var p = o.GetType().GetProperty(n[0]);
                    p.SetValue(o, Value(a.Value, p.PropertyType));
                }
            }
            foreach (var c in e.Elements())
            {
                var n = c.Name.LocalName.Split('.');
                if (n.Length == 2)   // property element, as Rectangle.Fill or Application.Resources
                {
                    var p = o.GetType().GetProperty(n[1]);
                    foreach (var v in c.Elements())
                        if (p.GetValue(o) is ResourceDictionary d) d[(string)v.Attribute(X + "Key")] = Create(v, root);
                        else p.SetValue(o, Create(v, root));
                }
                else if (o is Panel panel) panel.Children.Add((UIElement)Create(c, root));
                else (o.GetType().GetProperty("Content") ?? o.GetType().GetProperty("Child")).SetValue(o, Create(c, root));
            }
        }

        static object Create(XElement e, object root)
        {
            var o = Activator.CreateInstance(Find(e.Name.LocalName));
            Load(o, e, root);
            return o;
        }

        /// <summary>
        /// Types are found by bare name among this assembly's public types, ignoring the XAML
        /// namespaces that Silverlight maps to CLR namespaces.
        /// </summary>
        static Type Find(string name) => typeof(Xaml).Assembly.GetTypes().Single(t => t.IsPublic && t.Name == name);

        /// <summary>
        /// Brushes are read only as Colors property names, so a hex colour such as #FF0000, which
        /// Silverlight's parser accepts, fails here.
        /// </summary>
        static object Value(string v, Type t) =>
            t == typeof(Brush) ? new SolidColorBrush((Color)typeof(Colors).GetProperty(v).GetValue(null))
            : t == typeof(ImageSource) ? new BitmapImage(new Uri(v, UriKind.Relative))
            : t == typeof(Cursor) ? typeof(Cursors).GetProperty(v).GetValue(null)
            : t == typeof(Type) ? Find(v)
            : t.IsEnum ? Enum.Parse(t, v)
            : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }
}
