using System.Windows;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for App.xaml: starts MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
