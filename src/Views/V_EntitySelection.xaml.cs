using Jalvivex.AgeInstaller.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views
{
    /// <summary>
    /// Lists every AGE version that VersionChecker fetched; the menu's 檢視所有版本 opens it.
    /// </summary>
    public partial class V_EntitySelection : UserControl
    {
        /// <summary>
        /// Bound to the shell window in XAML; the back button needs it to be a W_Shell.
        /// </summary>
        public static readonly DependencyProperty HostProperty = DependencyProperty.Register(
            nameof(Host),
            typeof(Control),
            typeof(V_EntitySelection),
                new PropertyMetadata(null));

        public Control Host
        {
            get => (Control)GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        /// <summary>
        /// The default comes from the saved setting; each change writes it back and refreshes the list.
        /// </summary>
        public static readonly DependencyProperty ShowPrereleaseInEntitySelectionProperty = DependencyProperty.Register(
            nameof(ShowPrereleaseInEntitySelection),
            typeof(bool),
            typeof(V_EntitySelection),
                new PropertyMetadata(AgeInstallerSettingsHelper.ShowPrereleaseInEntitySelection, showPrereleaseInEntitySelectionChanged));

        public bool ShowPrereleaseInEntitySelection
        {
            get => (bool)GetValue(ShowPrereleaseInEntitySelectionProperty);
            set => SetValue(ShowPrereleaseInEntitySelectionProperty, value);
        }

        private static void showPrereleaseInEntitySelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AgeInstallerSettingsHelper.ShowPrereleaseInEntitySelection = (bool)e.NewValue;
            (d as V_EntitySelection)?.refreshList();
        }

        public V_EntitySelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Without pre-releases only the release channel is listed.
        /// </summary>
        private void refreshList()
        {
            listVersions.ItemsSource = VersionChecker.AgeVersionInfoList
                .Where(i => AgeInstallerSettingsHelper.ShowPrereleaseInEntitySelection ||
                            string.Equals(i.Channel?.Trim(), AgeInstallerSettingsHelper.DEFAULT_UPDATE_CHANNEL, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            if (Host is W_Shell shell)
            {
                shell.ShowSlide(shell.s_Welcome);
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The list is fetched in the background, so it is read again each time the view shows.
            if ((bool)e.NewValue)
            {
                refreshList();
            }
        }
    }
}
