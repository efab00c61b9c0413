/*
 * Welcome view whose start button moves the hosting shell to the destination-selection slide. Host
 * is a dependency property, and when it is null or not a W_Shell the click does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views;

public partial class V_Welcome : UserControl {
    public V_Welcome() {
        InitializeComponent();
    }

    public Control Host {
        get => (Control)GetValue(HostProperty);
        set => SetValue(HostProperty, value);
    }

    private void buttonStartInstall_Click(object sender, RoutedEventArgs e) {
        if (Host != null) {
            W_Shell shell = Host as W_Shell;
            if (shell != null) {
                shell.ShowSlide(shell.s_SelectDestination);
            }
        }
    }

    public static readonly DependencyProperty HostProperty =
        DependencyProperty.Register("Host", typeof(Control), typeof(V_Welcome));
}
