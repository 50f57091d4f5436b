// Stand-in for the tray icon control of the Hardcodet.NotifyIcon.Wpf library, which no registry here
// serves. It holds only what MainWindow.xaml uses and hands the tray work to WinForms' NotifyIcon.
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// An icon in the notification area while the program runs: a double-click raises
    /// TrayMouseDoubleClick and a right-click opens the ContextMenu.
    /// </summary>
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly RoutedEvent TrayMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "TrayMouseDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        private readonly System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();
        private ImageSource iconSource;

        public TaskbarIcon()
        {
            notifyIcon.DoubleClick += (sender, e) => RaiseEvent(new RoutedEventArgs(TrayMouseDoubleClickEvent));
            notifyIcon.MouseUp += (sender, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
            // The icon leaves the notification area when the program ends.
            Dispatcher.ShutdownStarted += (sender, e) => notifyIcon.Dispose();
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// Raised when the tray icon is double-clicked.
        /// </summary>
        public event RoutedEventHandler TrayMouseDoubleClick
        {
            add { AddHandler(TrayMouseDoubleClickEvent, value); }
            remove { RemoveHandler(TrayMouseDoubleClickEvent, value); }
        }

        /// <summary>
        /// The picture shown in the notification area.
        /// </summary>
        public ImageSource IconSource
        {
            get { return iconSource; }
            set
            {
                iconSource = value;
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)value));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    using (var bitmap = new System.Drawing.Bitmap(stream))
                    {
                        notifyIcon.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                    }
                }
            }
        }

        /// <summary>
        /// The text shown when the mouse rests on the icon.
        /// </summary>
        public string ToolTipText
        {
            get { return notifyIcon.Text; }
            set { notifyIcon.Text = value; }
        }
    }
}
