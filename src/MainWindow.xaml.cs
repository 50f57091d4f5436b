/*
 * Declares the delegate type of the window's static ProcessArg field.
 */
using System.Windows;

namespace ValreTor.WPF
{
    public partial class MainWindow : Window
    {
        internal delegate void ProcessArgDelegate(string arg);
    }
}
