using Jalvivex.AgeInstaller.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views;

public partial class V_Splash : UserControl {
    public V_Splash() {
        InitializeComponent();
    }

    /// <summary>
    /// Set from XAML by binding to the shell window; left null when the view is used elsewhere.
    /// </summary>
    public Control Host {
        get => (Control)GetValue(HostProperty);
        set => SetValue(HostProperty, value);
    }

    /// <summary>
    /// Starts fetching the AGE versions and, when allowed, the installer's update check, and shows
    /// s_Welcome after SPLASH_SCREEN_INTERVAL seconds.
    /// </summary>
    private async void v_Splash_Loaded(object sender, RoutedEventArgs e) {
        W_Shell shell = Host as W_Shell;
        if (shell == null) {
            return;
        }

        VersionChecker.CheckAgeLatestVersion();
        Task<bool> updateCheck = shell.IsAutoUpdateCheckingEnabled && !AgeInstallerSettingsHelper.FORCE_DISABLE_AUTO_UPDATE_CHECKING ?
            VersionChecker.CheckUpdate() :
            Task.FromResult(false);

        await Task.Delay(TimeSpan.FromSeconds(AgeInstallerSettingsHelper.SPLASH_SCREEN_INTERVAL));
        shell.ShowSlide(shell.s_Welcome);

        // A slow update check does not hold the splash; the notice comes when it returns.
        if (await updateCheck) {
            shell.NotifyNewVersion();
        }
    }

    public static readonly DependencyProperty HostProperty =
        DependencyProperty.Register("Host", typeof(Control), typeof(V_Splash));
}
