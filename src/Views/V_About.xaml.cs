using Jalvivex.AgeInstaller.Helpers;
using Jalvivex.GenericLibrary;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Jalvivex.AgeInstaller.Views;

/// <summary>
/// Dialog content of the menu's 關於; the shell builds it once and shows it again on each click.
/// </summary>
public partial class V_About : UserControl {
    public V_About() {
        InitializeComponent();
    }

    /// <summary>
    /// Reads the values each time the dialog opens, since CheckUpdate may replace the links after
    /// the shell built this view.
    /// </summary>
    private void v_About_Loaded(object sender, RoutedEventArgs e) {
        textAppName.Text = SettingsHelper.AppDisplayName;
        textVersion.Text = "版本 v" + SettingsHelper.AppVersion;
        textOfficialURL.Text = AgeInstallerSettingsHelper.OfficialURL;
        linkOfficial.Tag = AgeInstallerSettingsHelper.OfficialURL;
        textContactURL.Text = AgeInstallerSettingsHelper.ContactURL;
        linkContact.Tag = AgeInstallerSettingsHelper.ContactURL;
        textEmailAddress.Text = AgeInstallerSettingsHelper.EmailAddress;
        linkEmail.Tag = "mailto:" + AgeInstallerSettingsHelper.EmailAddress;
    }

    private void hyperlink_Click(object sender, RoutedEventArgs e) {
        Process.Start(new ProcessStartInfo((string)((Hyperlink)sender).Tag) { UseShellExecute = true });
    }
}
