// Stand-in for the popup of the Tulpep.NotificationWindow library, which no registry here serves.
// It holds only what MainWindow.cs uses: a small borderless WinForms window at the bottom right.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tulpep.NotificationWindow
{
    /// <summary>
    /// A notification with a picture, a title and a text that closes by itself after Delay.
    /// </summary>
    public class PopupNotifier
    {
        public Image Image { get; set; }

        public Size ImageSize { get; set; }

        public string TitleText { get; set; }

        public Font TitleFont { get; set; }

        public string ContentText { get; set; }

        public Font ContentFont { get; set; }

        /// <summary>
        /// How long the window stays open, in milliseconds.
        /// </summary>
        public int Delay { get; set; }

        /// <summary>
        /// Kept for the callers; this window never shows a grip.
        /// </summary>
        public bool ShowGrip { get; set; }

        /// <summary>
        /// Raised when the window is clicked.
        /// </summary>
        public event EventHandler Click;

        /// <summary>
        /// Shows the window at the bottom right of the screen and closes it after Delay.
        /// </summary>
        public void Popup()
        {
            var form = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, TopMost = true, StartPosition = FormStartPosition.Manual, BackColor = Color.White, Padding = new Padding(8) };
            var content = new Label { Text = ContentText, Font = ContentFont, Dock = DockStyle.Fill };
            var title = new Label { Text = TitleText, Font = TitleFont, Dock = DockStyle.Top, AutoSize = true };
            var picture = new PictureBox { Image = Image, Size = ImageSize, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Left };
            form.Controls.AddRange(new Control[] { content, title, picture });
            form.Size = new Size(ImageSize.Width + 300, ImageSize.Height + 16);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.Right - form.Width - 8, area.Bottom - form.Height - 8);
            foreach (Control control in form.Controls)
            {
                control.Click += (sender, e) => Click?.Invoke(this, e);
            }
            form.Click += (sender, e) => Click?.Invoke(this, e);
            var timer = new Timer { Interval = Delay };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                form.Close();
            };
            form.Show();
            timer.Start();
        }
    }
}
