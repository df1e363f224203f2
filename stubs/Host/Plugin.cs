// Stands in for the Silverlight 2 browser plug-in: creates syrilia.App, raises Startup and shows the RootVisual,
// then plays the mouse and the clock from commands read one a line, printing what is on screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Host
{
    public class Plugin
    {
        public readonly Application App;

        public Plugin()
        {
            Deployment.Current = new Deployment();
            App = new syrilia.App();
            Run(App.OnStartup);
            Work();
        }

        static void Main()
        {
            var plugin = new Plugin();
            Console.WriteLine(plugin.Screen());
            for (string line; (line = Console.ReadLine()) != null; )
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(plugin.Do(line));
            }
            plugin.Run(plugin.App.OnExit);
        }

        FrameworkElement Root => (FrameworkElement)App.RootVisual;

        // each element by its x:Name, else by its type and order among the unnamed ones of that type (Button1 to Button25)
        public Dictionary<string, FrameworkElement> Names()
        {
            var names = new Dictionary<string, FrameworkElement>();
            var count = new Dictionary<string, int>();
            foreach (var e in Root.Tree(false))
            {
                var type = e.GetType().Name;
                names[e.Name ?? type + (count[type] = count.GetValueOrDefault(type) + 1)] = e;
            }
            return names;
        }

        // one command: click, enter or leave NAME, or wait SECONDS; answers with what is wrong or with the screen
        public string Do(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 2 && w[0] == "wait" && double.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                Wait(TimeSpan.FromSeconds(seconds));
            else if (w.Length != 2 || !new[] { "click", "enter", "leave" }.Contains(w[0]))
                return "unknown command: " + line;
            else if (!Names().TryGetValue(w[1], out var e))
                return "no element named " + w[1];
            else if (!Root.Tree(true).Contains(e) || e is Control { IsEnabled: false })
                return w[1] + " can't be reached: hidden or disabled";
            else
                Run(w[0] == "enter" ? e.OnMouseEnter : w[0] == "leave" ? e.OnMouseLeave : e is Button b ? b.OnClick : e.OnMouseLeftButtonDown);
            Work();
            return Screen();
        }

        // time passes: each running timer ticks at its Interval, and what it queues runs after it
        void Wait(TimeSpan span)
        {
            var d = Deployment.Current.Dispatcher;
            var end = d.Now + span;
            for (DispatcherTimer t; (t = d.Timers.Where(x => x.Due <= end).MinBy(x => x.Due)) != null; )
            {
                d.Now = t.Due;
                t.Due += t.Interval;
                Run(t.OnTick);
                Work();
            }
            d.Now = end;
        }

        // the work queued with Dispatcher.BeginInvoke
        void Work()
        {
            var queue = Deployment.Current.Dispatcher.Queue;
            while (queue.Count > 0)
            {
                var a = queue[0];
                queue.RemoveAt(0);
                Run(a);
            }
        }

        // an exception from the app's code goes to Application.UnhandledException; left unhandled, it stops the plug-in
        void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { if (!App.OnUnhandledException(e)) throw; }
        }

        string Screen()
        {
            var shown = Root.Tree(true).ToList();
            var cells = shown.OfType<Button>()
                .OrderBy(b => (double)b.GetValue(Canvas.TopProperty)).ThenBy(b => (double)b.GetValue(Canvas.LeftProperty))
                .Select(b => (b.Content as string is { Length: > 0 } s ? s : "_") + " " + ColorName(b.Foreground) + (b.IsEnabled ? " on" : " off"))
                .Chunk(5).Select(row => "  " + string.Join(" | ", row));
            var lines = shown.OfType<Line>().Where(l => l.X1 != l.X2 || l.Y1 != l.Y2)
                .Select(l => string.Create(CultureInfo.InvariantCulture, $"{l.X1},{l.Y1}-{l.X2},{l.Y2}"));
            var images = shown.OfType<Rectangle>().Where(r => r.Fill is ImageBrush)
                .Select(r => r.Name + " " + ((BitmapImage)((ImageBrush)r.Fill).ImageSource).UriSource);
            return string.Join("\n", new[] {
                "popups: " + string.Join(", ", shown.OfType<Popup>().Select(p => p.Name)),
                "texts: " + string.Join(" | ", shown.OfType<TextBlock>().Select(t => t.Text)),
                "cells:" }.Concat(cells).Append(
                "lines: " + string.Join(" ", lines)).Append(
                "images: " + string.Join(", ", images)));
        }

        static string ColorName(Brush b) => typeof(Colors).GetProperties().First(p => p.GetValue(null).Equals(((SolidColorBrush)b).Color)).Name;
    }
}
