/*
 * Declares the application's routed commands as static fields, so XAML and code-behind refer to
 * the same instances. Each command pairs display text with a name and uses appCommands as its
 * owner type. WPF routes a command up the element tree to whichever CommandBinding handles it.
 */
using System.Windows.Input;

namespace DorveDor
{
    /// <summary>
    /// The commands that MainWindow binds to its *_Executed / *_CanExecute handlers.
    /// </summary>
    public static class appCommands
    {
        public static readonly RoutedUICommand NewRecordSet = new RoutedUICommand("New", "NewRecordSet", typeof(appCommands));
        public static readonly RoutedUICommand OpenRecordSet = new RoutedUICommand("Open", "OpenRecordSet", typeof(appCommands));
        public static readonly RoutedUICommand SaveAll = new RoutedUICommand("Save All", "SaveAll", typeof(appCommands));
        public static readonly RoutedUICommand Export = new RoutedUICommand("Export", "Export", typeof(appCommands));
        public static readonly RoutedUICommand OpenFolder = new RoutedUICommand("Open Folder", "OpenFolder", typeof(appCommands));
        public static readonly RoutedUICommand HelpDialog = new RoutedUICommand("Help", "HelpDialog", typeof(appCommands));
        public static readonly RoutedUICommand AboutDialog = new RoutedUICommand("About", "AboutDialog", typeof(appCommands));
        public static readonly RoutedUICommand Settings = new RoutedUICommand("Settings", "Settings", typeof(appCommands));
        /// <summary>
        /// Only NextTab and PreviousTab get default key gestures, Ctrl+PageDown and Ctrl+PageUp, so
        /// they fire from the keyboard wherever a binding for them is in scope; the other commands
        /// need a menu item, button or explicit input binding to be invoked.
        /// </summary>
        public static readonly RoutedUICommand NextTab = new RoutedUICommand("Next Tab", "NextTab", typeof(appCommands),
            new InputGestureCollection { new KeyGesture(Key.PageDown, ModifierKeys.Control) });
        public static readonly RoutedUICommand PreviousTab = new RoutedUICommand("Previous Tab", "PreviousTab", typeof(appCommands),
            new InputGestureCollection { new KeyGesture(Key.PageUp, ModifierKeys.Control) });
    }
}
