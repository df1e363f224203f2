// Stands in for the Silverlight 2 runtime (System.Windows.Controls, .Primitives, .Shapes): only what src/ and its XAML use.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush Foreground { get; set; } = new SolidColorBrush(Colors.Black);
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
    }

    public class Button : Control
    {
        public object Content { get; set; }
        public event RoutedEventHandler Click;
        /// <summary>
        /// Click is raised only when the host calls OnClick, with no enabled check; Silverlight's
        /// Button raises Click itself on a click and never while disabled.
        /// </summary>
        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
        internal override IEnumerable<FrameworkElement> Inside() => new[] { Content }.OfType<FrameworkElement>();
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public List<UIElement> Children { get; } = new List<UIElement>();
        internal override IEnumerable<FrameworkElement> Inside() => Children.OfType<FrameworkElement>();
    }

    public class Canvas : Panel
    {
        /// <summary>
        /// Left and Top are stored values that place nothing; in Silverlight they are attached
        /// properties that lay out the canvas's children.
        /// </summary>
        public static readonly DependencyProperty LeftProperty = new DependencyProperty { Default = 0.0 };
        public static readonly DependencyProperty TopProperty = new DependencyProperty { Default = 0.0 };
    }

    public class Border : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElement Child { get; set; }
        internal override IEnumerable<FrameworkElement> Inside() => new[] { Child }.OfType<FrameworkElement>();
    }

    public class MediaElement : FrameworkElement
    {
        public bool AutoPlay { get; set; }
        public bool IsMuted { get; set; }
        public TimeSpan Position { get; set; }
        public void Play() { }   // src/ gives it no Source: there is nothing to play
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        public UIElement Child { get; set; }
        public bool IsOpen { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        internal override IEnumerable<FrameworkElement> Inside() => new[] { Child }.OfType<FrameworkElement>();
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape { }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
