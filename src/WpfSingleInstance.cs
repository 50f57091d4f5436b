using System;
using System.Threading;
using System.Windows;

namespace ValreTor.WPF
{
    /// <summary>
    /// Keeps the program to one running copy.
    /// </summary>
    internal static class WpfSingleInstance
    {
        /// <summary>
        /// Held for the life of the first copy, so the named handle stays open.
        /// </summary>
        private static EventWaitHandle signal;

        /// <summary>
        /// The first start creates the named handle and waits on it in the background. A later start
        /// finds it, signals it and ends at once; the first one then brings its main window back.
        /// </summary>
        internal static void Make(string name, Application app)
        {
            signal = new EventWaitHandle(false, EventResetMode.AutoReset, name, out bool created);
            if (!created)
            {
                signal.Set();
                Environment.Exit(0);
            }
            ThreadPool.RegisterWaitForSingleObject(signal, (state, timedOut) => app.Dispatcher.BeginInvoke(new Action(() =>
            {
                app.MainWindow.Show();
                app.MainWindow.WindowState = WindowState.Normal;
                app.MainWindow.Activate();
            })), null, Timeout.Infinite, false);
        }
    }
}
