/*
 * Gives the main window class-wide static handles to the shared application and session objects,
 * read from appInstance.appData and sessionInstance.sessionData.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region member variables
        //--------------------------------------------------------------------
        //  class-level variables:
        //--------------------------------------------------------------------
        private static appInstance app = appInstance.appData;
        /// <summary>
        /// Static, so every MainWindow instance shares this reference; it is set once at type
        /// initialization, after the app field, following textual order.
        /// </summary>
        private static sessionInstance session = sessionInstance.sessionData;
        #endregion member variables
    }
}
