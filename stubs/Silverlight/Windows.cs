// Stands in for the Silverlight 2 runtime (System.Windows): only the types and members that src/ and its XAML use.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application() { Current = this; }

        // a content file beside the application's assembly
        public static StreamResourceInfo GetResourceStream(Uri uri) =>
            new StreamResourceInfo(File.OpenRead(Path.Combine(Path.GetDirectoryName(Current.GetType().Assembly.Location), uri.OriginalString)));

        // the markup step embeds each XAML file under its file name
        public static void LoadComponent(object component, Uri uri)
        {
            using var s = component.GetType().Assembly.GetManifestResourceStream(Path.GetFileName(uri.OriginalString));
            Xaml.Load(component, XDocument.Load(s).Root, component);
        }

        internal void OnStartup() => Startup?.Invoke(this, new StartupEventArgs());
        internal void OnExit() => Exit?.Invoke(this, EventArgs.Empty);
        internal bool OnUnhandledException(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class StartupEventArgs : EventArgs { }
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }
    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class Deployment
    {
        /// <summary>
        /// The host can replace Current with a fresh one; in Silverlight it is read-only.
        /// </summary>
        public static Deployment Current { get; internal set; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class ResourceDictionary : Dictionary<object, object> { }
    public class Style { public Type TargetType { get; set; } }
    public class FontWeight { }
    public static class FontWeights { public static FontWeight Bold { get; } = new FontWeight(); }
    public enum Visibility { Visible, Collapsed }
    public enum TextWrapping { NoWrap, Wrap }

    public class DependencyProperty { internal object Default; }
    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        /// <summary>
        /// Any value is stored without checking its type against the property, which Silverlight
        /// checks.
        /// </summary>
        public void SetValue(DependencyProperty property, object value) { values[property] = value; }
        public object GetValue(DependencyProperty property) => values.TryGetValue(property, out var v) ? v : property.Default;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseEventHandler MouseEnter, MouseLeave;
        /// <summary>
        /// Each mouse event is raised on this element alone; in Silverlight MouseLeftButtonDown
        /// bubbles up to the elements that contain it.
        /// </summary>
        internal void OnMouseLeftButtonDown() => MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
        internal void OnMouseEnter() => MouseEnter?.Invoke(this, new MouseEventArgs());
        internal void OnMouseLeave() => MouseLeave?.Invoke(this, new MouseEventArgs());
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Cursor Cursor { get; set; }
        public Style Style { get; set; }
        /// <summary>
        /// Searches this element's subtree and gives the first element with that name, or null;
        /// Silverlight looks names up in the XAML namescope.
        /// </summary>
        public object FindName(string name) => Tree(false).FirstOrDefault(e => e.Name == name);

        internal virtual IEnumerable<FrameworkElement> Inside() => Enumerable.Empty<FrameworkElement>();
        // this element and all inside it, in XAML order; shown: only what is on screen (not Collapsed, not in a closed Popup)
        internal IEnumerable<FrameworkElement> Tree(bool shown)
        {
            if (shown && (Visibility == Visibility.Collapsed || this is Popup { IsOpen: false }))
                return Enumerable.Empty<FrameworkElement>();
            return Inside().SelectMany(c => c.Tree(shown)).Prepend(this);
        }
    }
}

namespace System.Windows.Documents { class Unused { } }   // imported by src/, nothing in it used
namespace System.Windows.Ink { class Unused { } }
namespace System.Windows.Media.Animation { class Unused { } }
