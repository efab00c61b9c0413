using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views;

public partial class V_Complete : UserControl {
    public V_Complete() {
        InitializeComponent();
    }

    /// <summary>
    /// Closes the window that holds the view; for the shell, its Window_Closed ends the program.
    /// </summary>
    private void buttonClose_Click(object sender, RoutedEventArgs e) {
        Window.GetWindow(this)?.Close();
    }
}
