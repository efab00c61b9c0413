/*
 * Page where the user chooses the install folder and starts the install. Setting
 * InstallFolderPath, whether from the folder picker, the default-path button or a binding, writes
 * the path to AgeInstallerSettingsHelper and reruns CheckIfOldVersionExist. That check reads any
 * file list found there and describes what installing will replace. It also runs each time the
 * page becomes visible. The install button opens V_Install in the shell's dialog host and moves to
 * the completion slide only when that dialog closes with true. Host must be a W_Shell for the
 * install dialog or the missing-folder notice to appear.
 */
using Jalvivex.AgeInstaller.Helpers;
using MaterialDesignThemes.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;
using System;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views
{
    /// <summary>
    /// V_SelectDestination.xaml 的互動邏輯
    /// </summary>
    public partial class V_SelectDestination : UserControl
    {
        /// <summary>
        /// Host is disabled while the folder picker is open. It is also cast to W_Shell to show
        /// dialogs and notices; any other control only gets the enable toggling.
        /// </summary>
        public static readonly DependencyProperty HostProperty = DependencyProperty.Register(
            nameof(Host),
            typeof(Control),
            typeof(V_SelectDestination),
                new PropertyMetadata(null));

        public Control Host
        {
            get => (Control)GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        public static readonly DependencyProperty HasOldVersionProperty = DependencyProperty.Register(
            nameof(HasOldVersion),
            typeof(bool),
            typeof(V_SelectDestination),
                new PropertyMetadata(false));

        public bool HasOldVersion
        {
            get => (bool)GetValue(HasOldVersionProperty);
            set => SetValue(HasOldVersionProperty, value);
        }

        public static readonly DependencyProperty IsInstallFolderSelectedProperty = DependencyProperty.Register(
            nameof(IsInstallFolderSelected),
            typeof(bool),
            typeof(V_SelectDestination),
                new PropertyMetadata(false));

        public bool IsInstallFolderSelected
        {
            get => (bool)GetValue(IsInstallFolderSelectedProperty);
            set => SetValue(IsInstallFolderSelectedProperty, value);
        }

        /// <summary>
        /// The default is read from the settings helper once, when the type is initialised. Because
        /// the change callback does not fire for that default, the visibility handler covers the
        /// first check.
        /// </summary>
        public static readonly DependencyProperty InstallFolderPathProperty = DependencyProperty.Register(
            nameof(InstallFolderPath),
            typeof(string),
            typeof(V_SelectDestination),
                new PropertyMetadata(AgeInstallerSettingsHelper.InstallFolderPath, installFolderPathChanged));

        public string InstallFolderPath
        {
            get => (string)GetValue(InstallFolderPathProperty);
            set => SetValue(InstallFolderPathProperty, value);
        }

        private static void installFolderPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The setting is written before the check because CheckIfOldVersionExist finds the
            // list files only through AgeInstallerSettingsHelper. A non-string value is stored as
            // null.
            AgeInstallerSettingsHelper.InstallFolderPath = e.NewValue as string;
            (d as V_SelectDestination)?.CheckIfOldVersionExist();
        }

        /// <summary>
        /// There is no change callback, so setting this property alone does not change
        /// AgeInstallerSettingsHelper.IsPrereleaseIncluded, which the version check and the install
        /// read.
        /// </summary>
        public static readonly DependencyProperty IsPrereleaseIncludedProperty = DependencyProperty.Register(
            nameof(IsPrereleaseIncluded),
            typeof(bool),
            typeof(V_SelectDestination),
                new PropertyMetadata(AgeInstallerSettingsHelper.IS_PRERELEASE_INCLUDED));

        public bool IsPrereleaseIncluded
        {
            get => (bool)GetValue(IsPrereleaseIncludedProperty);
            set => SetValue(IsPrereleaseIncludedProperty, value);
        }

        /// <summary>
        /// One picker instance is created in the constructor and reused for every browse.
        /// </summary>
        private CommonOpenFileDialog _destinationFolderDialog;

        public V_SelectDestination()
        {
            InitializeComponent();

            _destinationFolderDialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                Title = "瀏覽 Ragnarok Online 資料夾",
            };
        }

        /// <summary>
        /// ShowDialog blocks until the picker closes. Cancelling keeps the current path, unless
        /// none is set yet; then the default path is applied, so a first browse that is cancelled
        /// still leaves a path.
        /// </summary>
        private void selectFolder()
        {
            if (Host != null)
            {
                Host.IsEnabled = false;
            }

            if (_destinationFolderDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                InstallFolderPath = _destinationFolderDialog.FileName;
            }
            else if (string.IsNullOrEmpty(AgeInstallerSettingsHelper.InstallFolderPath))
            {
                InstallFolderPath = AgeInstallerSettingsHelper.DEFAULT_INSTALL_FOLDER_PATH;
            }

            if (Host != null)
            {
                Host.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sets HasOldVersion from whether either list file exists, then fills textCurrentVersion.
        /// The JSON list wins when both exist and supplies the installed version. That version is
        /// compared as text with the newest beta or release VersionNumberString, depending on the
        /// prerelease setting. For example, installed 1.2.0 against a newest 1.3.0 reads as
        /// replacing v1.2.0 with v1.3.0. The plain-text list holds no version, so only the newest
        /// version is named, or none when it is unknown.
        /// </summary>
        public void CheckIfOldVersionExist()
        {
            if (File.Exists(AgeInstallerSettingsHelper.FileListFilePath) || File.Exists(AgeInstallerSettingsHelper.FileListJsonFilePath))
            {
                HasOldVersion = true;

                try
                {
                    if (File.Exists(AgeInstallerSettingsHelper.FileListJsonFilePath))
                    {
                        string readText = File.ReadAllText(AgeInstallerSettingsHelper.FileListJsonFilePath);
                        AgeFiles ageFiles = JsonSerializer.Deserialize<AgeFiles>(readText);

                        if (AgeInstallerSettingsHelper.IsPrereleaseIncluded)
                        {
                            if (VersionChecker.AgeLatestBetaVersionInfo != null)
                            {
                                if (ageFiles.InstalledVersion == VersionChecker.AgeLatestBetaVersionInfo.VersionNumberString)
                                {
                                    textCurrentVersion.Text = "已是最新版本 v" + ageFiles.InstalledVersion;
                                }
                                else
                                {
                                    textCurrentVersion.Text = "將以 v" + VersionChecker.AgeLatestBetaVersionInfo.VersionNumberString + " 覆蓋 v" + ageFiles.InstalledVersion;
                                }
                            }
                            else
                            {
                                textCurrentVersion.Text = "已安裝 v" + ageFiles.InstalledVersion;
                            }
                        }
                        else
                        {
                            if (VersionChecker.AgeLatestReleaseVersionInfo != null)
                            {
                                if (ageFiles.InstalledVersion == VersionChecker.AgeLatestReleaseVersionInfo.VersionNumberString)
                                {
                                    textCurrentVersion.Text = "已是最新版本 v" + ageFiles.InstalledVersion;
                                }
                                else
                                {
                                    textCurrentVersion.Text = "將以 v" + VersionChecker.AgeLatestReleaseVersionInfo.VersionNumberString + " 覆蓋 v" + ageFiles.InstalledVersion;
                                }
                            }
                            else
                            {
                                textCurrentVersion.Text = "已安裝 v" + ageFiles.InstalledVersion;
                            }
                        }
                    }
                    else if (File.Exists(AgeInstallerSettingsHelper.FileListFilePath))
                    {
                        if (AgeInstallerSettingsHelper.IsPrereleaseIncluded)
                        {
                            if (VersionChecker.AgeLatestBetaVersionInfo != null)
                            {
                                textCurrentVersion.Text = "將以 v" + VersionChecker.AgeLatestBetaVersionInfo.VersionNumberString + " 覆蓋現有版本";
                            }
                            else
                            {
                                textCurrentVersion.Text = "將複蓋現有版本";
                            }
                        }
                        else
                        {
                            if (VersionChecker.AgeLatestReleaseVersionInfo != null)
                            {
                                textCurrentVersion.Text = "將以 v" + VersionChecker.AgeLatestReleaseVersionInfo.VersionNumberString + " 覆蓋現有版本";
                            }
                            else
                            {
                                textCurrentVersion.Text = "將複蓋現有版本";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // No version text from a folder chosen before stays on show.
                    textCurrentVersion.Text = string.Empty;
                    Console.WriteLine($"讀取 {AgeInstallerSettingsHelper.FileListJsonFilePath} 時發生問題: {ex}");
                }
            }
            else
            {
                // Only the flag changes here; textCurrentVersion keeps whatever text it last
                // showed.
                HasOldVersion = false;
            }
        }

        private void buttonBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            selectFolder();
        }

        private void buttonDefaultInstallPath_Click(object sender, RoutedEventArgs e)
        {
            InstallFolderPath = AgeInstallerSettingsHelper.DEFAULT_INSTALL_FOLDER_PATH;
        }

        private async void buttonInstall_Click(object sender, RoutedEventArgs e)
        {
            // shell is null whenever Host is not a W_Shell.
            var shell = Host as W_Shell;

            // Only checks that the folder exists; V_Install does the writing inside it.
            if (Directory.Exists(InstallFolderPath))
            {
                bool succeeded = false;

                if (shell != null)
                {
                    // Convert.ToBoolean turns a null result, such as a dialog closed without a
                    // parameter, into false, so only an explicit true counts as success.
                    succeeded = Convert.ToBoolean(await DialogHostEx.ShowDialog(
                        shell.dialogHost,
                        new V_Install()));
                }

                if (succeeded && shell != null)
                {
                    shell.ShowSlide(shell.s_Complete);
                }
            }
            else
            {
                if (shell != null)
                {
                    shell.Notify("安裝資料夾不存在，請檢查資料夾路徑是否正確。");
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checking on each show covers the first view, where the default path never triggered
            // the change callback, and also picks up list files that changed while the page was
            // hidden.
            if ((bool)e.NewValue)
            {
                CheckIfOldVersionExist();
            }
        }
    }
}
