// Stands in for the Silverlight 2 runtime (System.Windows.Media, .Imaging, .Input, .Threading, .Resources, .Browser): only what src/ and its XAML use.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media
{
    public record struct Color(byte A, byte R, byte G, byte B);

    /// <summary>
    /// Only five colours exist here, where Silverlight's Colors also has others such as Green; a
    /// colour name in XAML that is missing here fails to load.
    /// </summary>
    public static class Colors
    {
        public static Color Black => new Color(255, 0, 0, 0);
        public static Color Blue => new Color(255, 0, 0, 255);
        public static Color LightGray => new Color(255, 211, 211, 211);
        public static Color Red => new Color(255, 255, 0, 0);
        public static Color White => new Color(255, 255, 255, 255);
    }

    public class Brush { }
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; }
    }
    public class ImageBrush : Brush { public ImageSource ImageSource { get; set; } }
    public class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public class Cursor { }
    public static class Cursors { public static Cursor Hand { get; } = new Cursor(); }
}

namespace System.Windows.Threading
{
    // the plug-in's UI thread: work queued by BeginInvoke and the running timers, on the host's clock
    public class Dispatcher
    {
        internal readonly List<Action> Queue = new List<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal TimeSpan Now;
        public void BeginInvoke(Action a) { Queue.Add(a); }
    }

    public class DispatcherTimer
    {
        internal TimeSpan Due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            var d = Deployment.Current.Dispatcher;
            if (d.Timers.Contains(this)) return;
            Due = d.Now + Interval;
            d.Timers.Add(this);
        }
        public void Stop() { Deployment.Current.Dispatcher.Timers.Remove(this); }
        internal void OnTick() => Tick?.Invoke(this, EventArgs.Empty);
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage { public static HtmlWindow Window { get; } = new HtmlWindow(); }

    // the browser's window: the host prints each script it is given to run
    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.WriteLine("script: " + code);
            // Nothing is run and null always comes back; Silverlight's Eval runs the script in the
            // page and returns its result.
            return null;
        }
    }
}
