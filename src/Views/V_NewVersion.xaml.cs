using Jalvivex.AgeInstaller.Helpers;
using Jalvivex.GenericLibrary;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views;

/// <summary>
/// Dialog content for W_Shell.NotifyNewVersion, made anew each time, after CheckUpdate stored the
/// new version.
/// </summary>
public partial class V_NewVersion : UserControl {
    public V_NewVersion() {
        InitializeComponent();
        textNewVersion.Text = $"{SettingsHelper.AppDisplayName} 有新版本 v{AgeInstallerSettingsHelper.AppNewVersion} 可供下載。";
    }

    private void buttonDownload_Click(object sender, RoutedEventArgs e) {
        Process.Start(new ProcessStartInfo(AgeInstallerSettingsHelper.AppNewVersionDownloadURL) { UseShellExecute = true });
    }
}
