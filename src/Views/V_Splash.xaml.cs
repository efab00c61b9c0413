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

    private void v_Splash_Loaded(object sender, RoutedEventArgs e) {
    }

    public static readonly DependencyProperty HostProperty =
        DependencyProperty.Register("Host", typeof(Control), typeof(V_Splash));
}
