using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RALNOLIO.Multitouch;
using RALNOLIO.Multitouch.Controls;

namespace RALNOLIO.Multitouch.Example
{
    /// <summary>
    /// A window of touch: a card to move, scale and rotate, a button, a list, and a tap on the
    /// canvas, each reporting to one line of text, with the touches drawn over it all.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var app = new Application();
            var report = new TextBlock { Margin = new Thickness(8), Text = "Touch something." };

            var canvas = new Canvas { Background = Brushes.WhiteSmoke, ClipToBounds = true };
            var card = new Border { Width = 240, Height = 160, Background = Brushes.SteelBlue };
            Canvas.SetLeft(card, 120);
            Canvas.SetTop(card, 80);
            canvas.Children.Add(card);
            MultiTouch.EnableGesture(card, new MultiDragScaleRotate(), null);
            MultiTouch.EnableGesture(canvas, new SingleClickGesture(),
                new GestureHandler((sender, e) => report.Text = e.ToString()));

            var button = new TouchButton { Content = "Touch me", Margin = new Thickness(8), Padding = new Thickness(16, 8, 16, 8) };
            button.Click += (sender, e) => report.Text = "TouchButton clicked";

            var list = new TouchListBox { Margin = new Thickness(8) };
            foreach (string item in new[] { "Red", "Green", "Blue" })
            {
                list.Items.Add(item);
            }
            list.SelectionChanged += (sender, e) => report.Text = "Selected " + list.SelectedItem;

            var side = new StackPanel { Width = 180 };
            side.Children.Add(button);
            side.Children.Add(list);
            side.Children.Add(report);

            var layout = new DockPanel();
            DockPanel.SetDock(side, Dock.Left);
            layout.Children.Add(side);
            layout.Children.Add(canvas);

            // The overlay lies over the whole content and takes no input itself.
            var root = new Grid();
            root.Children.Add(layout);
            root.Children.Add(TouchViewer.Instance);

            // Touches are mapped to the window by its Left and Top, so it lies borderless at the
            // screen's top-left, as a table program's does.
            var window = new ITableWindow
            {
                Title = "RALNOLIO.Multitouch example",
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                Left = 0,
                Top = 0,
                Width = SystemParameters.PrimaryScreenWidth,
                Height = SystemParameters.PrimaryScreenHeight,
                Content = root
            };
            app.Run(window);
        }
    }
}
