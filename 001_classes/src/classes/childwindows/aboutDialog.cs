using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Linq;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for aboutDialog.xaml
    /// </summary>
    public partial class aboutDialog : Window
    {
        public aboutDialog()
        {
            InitializeComponent();

            tb_copyright.Text = "©" + DateTime.Now.Year + " Contoso Labs, Inc.";

            // Settings are matched by name after ToLower, so "SupportWebUrl" and "supportweburl"
            // both match, and FirstOrDefault takes the first match.
            sessionInstance session = sessionInstance.sessionData;
            models.settingItem supportWebURLSetting = session.settingsData.settings.FirstOrDefault(x => x.name.ToLower() == "supportweburl");
            // When the value is blank, the text block keeps its existing inlines; otherwise its
            // contents are replaced with a label and the link.
            if (!string.IsNullOrWhiteSpace(supportWebURLSetting.value))
            {
                Hyperlink supportWebUrllink = new Hyperlink { NavigateUri = new Uri("http://" + supportWebURLSetting.value) };
                supportWebUrllink.Inlines.Add("http://" + supportWebURLSetting.value);
                supportWebUrllink.RequestNavigate += Hyperlink_RequestNavigate;

                tb_websiteURL.Inlines.Clear();
                tb_websiteURL.Inlines.Add("Website : ");
                tb_websiteURL.Inlines.Add(supportWebUrllink);
            }

            models.settingItem supportEmailSetting = session.settingsData.settings.FirstOrDefault(x => x.name.ToLower() == "supportemail");
            if (!string.IsNullOrWhiteSpace(supportEmailSetting.value))
            {
                // The mailto: scheme lets the shell open the default mail client, while the link
                // text shows only the bare address.
                Hyperlink supportEmailLink = new Hyperlink { NavigateUri = new Uri("mailto:" + supportEmailSetting.value) };
                supportEmailLink.Inlines.Add(supportEmailSetting.value);
                supportEmailLink.RequestNavigate += Hyperlink_RequestNavigate;

                tb_email.Inlines.Clear();
                tb_email.Inlines.Add("Email : ");
                tb_email.Inlines.Add(supportEmailLink);
            }
        }

        private void btn_viewEULADialog_Click(object sender, RoutedEventArgs e)
        {
            eulaDialog eulaDld = new eulaDialog()
                                        { Owner = this };
                        eulaDld.ShowDialog();
        }

        private void btn_aboutDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and false tells the
            // caller nothing was chosen.
            DialogResult = false;
            return;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute = true makes the shell open the URI with its registered handler,
            // such as a browser or mail client, rather than treating it as an executable path.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
