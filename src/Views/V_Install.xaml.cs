/*
 * Runs the install as a chain that begins when the control loads. startInstallation picks the
 * newest version info for the selected channel, and download fetches the package into the install
 * folder while reporting progress. removePreviousInstall then deletes the paths named by an
 * earlier file list, generateFileList records the new archive's entries as JSON, and extractFiles
 * unpacks the archive and closes the enclosing DialogHost with true. Each step reports through
 * Title, Status and IsBusy. A failing step stops the chain and leaves its message in Status
 * instead of closing the dialog. AgeInstallerSettingsHelper carries the shared state between the
 * steps.
 */
using Jalvivex.AgeInstaller.Helpers;
using Jalvivex.ContentDelivery;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views
{
    /// <summary>
    /// V_Install.xaml 的互動邏輯
    /// </summary>
    public partial class V_Install : UserControl
    {
        /// <summary>
        /// Set by download to the downloaded file's path inside the install folder.
        /// generateFileList and extractFiles both open this file, and extractFiles deletes it once
        /// extraction succeeds.
        /// </summary>
        public string ZipFilePath { get; set; }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(V_Install),
                new PropertyMetadata(string.Empty));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
            nameof(Status),
            typeof(string),
            typeof(V_Install),
                new PropertyMetadata(string.Empty));

        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy),
            typeof(bool),
            typeof(V_Install),
                new PropertyMetadata(false));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// Holds the version chosen by startInstallation; download and the later steps read its
        /// FilePath, FileName and version fields.
        /// </summary>
        public static readonly DependencyProperty LatestVersionInfoProperty = DependencyProperty.Register(
            nameof(LatestVersionInfo),
            typeof(VersionInfo),
            typeof(V_Install),
                new PropertyMetadata(null));

        public VersionInfo LatestVersionInfo
        {
            get => (VersionInfo)GetValue(LatestVersionInfoProperty);
            set => SetValue(LatestVersionInfoProperty, value);
        }

        public static readonly DependencyProperty VersionInfoProperty = DependencyProperty.Register(
            nameof(VersionInfo),
            typeof(VersionInfo),
            typeof(V_Install),
                new PropertyMetadata(null));

        public VersionInfo VersionInfo
        {
            get => (VersionInfo)GetValue(VersionInfoProperty);
            set => SetValue(VersionInfoProperty, value);
        }

        /// <summary>
        /// Reset to false at each start, and set true only after extraction succeeds, just before
        /// the dialog closes.
        /// </summary>
        public static readonly DependencyProperty IsInstallSuccessfulProperty = DependencyProperty.Register(
            nameof(IsInstallSuccessful),
            typeof(bool),
            typeof(V_Install),
                new PropertyMetadata(false));

        public bool IsInstallSuccessful
        {
            get => (bool)GetValue(IsInstallSuccessfulProperty);
            set => SetValue(IsInstallSuccessfulProperty, value);
        }

        public V_Install()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing is awaited here, so the method runs synchronously until download reaches its
        /// first await. The catch below therefore sees only errors raised while picking the
        /// version, and download handles its own failures.
        /// </summary>
        private async void startInstallation()
        {
            IsBusy = true;
            IsInstallSuccessful = false;

            Title = "正在安裝...";
            Status = "正在檢查版本資訊...";

            try
            {
                // Any custom update channel forces the beta version info and ignores the
                // prerelease setting. Without one, the prerelease setting chooses between beta and
                // release. generateFileList repeats this same priority when it writes Channel.
                if (!string.IsNullOrEmpty(AgeInstallerSettingsHelper.CustomUpdateChannel))
                {
                    LatestVersionInfo = VersionChecker.AgeLatestBetaVersionInfo;
                }
                else
                {
                    LatestVersionInfo = AgeInstallerSettingsHelper.IsPrereleaseIncluded ? VersionChecker.AgeLatestBetaVersionInfo : VersionChecker.AgeLatestReleaseVersionInfo;
                }

                if (LatestVersionInfo != null)
                {
                    Title = $"正在安裝 Jalvivex Age v{LatestVersionInfo.VersionNumber}...";
                    Status = $"最新版本：v{LatestVersionInfo.VersionNumber}";

                    // Stored as text so generateFileList can write it as InstalledVersion. The
                    // destination page later compares that text with VersionNumberString.
                    AgeInstallerSettingsHelper.AgeVersionToBeInstalled = LatestVersionInfo.VersionNumber.ToString();

                    // An empty FilePath gives nothing to download, so it is reported through
                    // Status like any other failure.
                    if (!string.IsNullOrEmpty(LatestVersionInfo.FilePath))
                    {
                        download();
                        return;
                    }
                    else
                    {
                        throw new Exception("檔案下載路徑異常。");
                    }
                }
                else
                {
                    throw new Exception("沒有可用的版本。");
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Status = ex.Message;
            }
        }

        private async void download()
        {
            IsBusy = true;
            Status = $"正在下載 {LatestVersionInfo.DisplayName} v{LatestVersionInfo.VersionNumber}...";

            // A Progress<int> created on the UI thread posts each report back to that thread, so
            // the lambda may set progressBar and Status directly. For example, a report of 42
            // moves the bar to 42 and shows 42%.
            var progress = new Progress<int>((value) =>
            {
                progressBar.Value = value;
                // The first report switches the bar from its indeterminate spinner to a real
                // percentage.
                progressBar.IsIndeterminate = false;
                Status = $"下載進度: {value}%";
            });

            try
            {
                // The helper reports success as a bool. A false result becomes an exception, so
                // both kinds of failure end in the same catch.
                if (!await StorageHelper.DownloadFileAsync(LatestVersionInfo.FilePath, AgeInstallerSettingsHelper.InstallFolderPath, progress))
                {
                    throw new Exception("下載失敗。");
                }
                else
                {
                    IsBusy = false;
                    Status = "下載完成。";
                    // The path is built from FileName, so it must match the name under which the
                    // download saved the file in the install folder.
                    ZipFilePath = Path.Combine(AgeInstallerSettingsHelper.InstallFolderPath, LatestVersionInfo.FileName);

                    // The extension check ignores case, so ".ZIP" is extracted too. Any other file
                    // stays in the install folder as downloaded, and the dialog closes with true,
                    // which the caller treats as success.
                    if (!string.Equals(Path.GetExtension(ZipFilePath), ".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        IsBusy = false;
                        Console.WriteLine("下載檔案類型非壓縮檔。");
                        DialogHost.CloseDialogCommand.Execute(true, null);
                        return;
                    }

                    // The order matters. The old list must be read and its paths deleted before
                    // generateFileList overwrites the JSON list with the new entries. Extraction
                    // runs only if both steps return true; otherwise their error stays in Status
                    // and the dialog stays open.
                    if (await removePreviousInstall())
                    {
                        if (await generateFileList())
                        {
                            extractFiles();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Status = $"下載檔案時發生問題: {ex.Message}";
                Console.WriteLine(Status);
            }
        }

        /// <summary>
        /// The archive scan and the file write run on a worker thread. Only the Status and IsBusy
        /// updates before and after touch dependency properties, because those must stay on the UI
        /// thread. Any failure, including a path outside the folder, returns false.
        /// </summary>
        private async Task<bool> generateFileList()
        {
            try
            {
                IsBusy = true;
                Status = $"正在產生檔案列表至 \"{AgeInstallerSettingsHelper.InstallFolderPath}\"...";
                Console.WriteLine("正在產生檔案列表 \"{0}\"...", AgeInstallerSettingsHelper.FileListJsonFilePath);

                var fileList = new List<string>();

                await Task.Run(() =>
                {
                    // Normalised to exactly one trailing separator, so the prefix test checks a
                    // folder and not a name. For example, without it C:\RO would also match
                    // C:\RO2\x.
                    string installFullPath = Path.GetFullPath(AgeInstallerSettingsHelper.InstallFolderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    using (ZipArchive archive = ZipFile.OpenRead(ZipFilePath))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            // An entry that resolves outside the install folder stops the install
                            // before it is listed, so a later removal stays inside the folder.
                            if (!Path.GetFullPath(Path.Combine(installFullPath, entry.FullName)).StartsWith(installFullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new IOException($"壓縮檔項目 \"{entry.FullName}\" 的路徑超出安裝資料夾。");
                            }

                            // Entries whose names end in Skin/, such as a Skin folder entry, are
                            // left out of the list, so removePreviousInstall never deletes them.
                            // Files inside that folder are still listed.
                            if (!entry.FullName.EndsWith("Skin/"))
                            {
                                // Zip names use '/'. They are stored with '\' so that Path.Combine
                                // builds Windows paths later, e.g. data/a.txt becomes data\a.txt.
                                fileList.Add(entry.FullName.Replace("/", "\\"));
                            }
                        }
                    }

                    var data = new AgeFiles()
                    {
                        Channel = !string.IsNullOrEmpty(AgeInstallerSettingsHelper.CustomUpdateChannel) ? AgeInstallerSettingsHelper.CustomUpdateChannel : AgeInstallerSettingsHelper.IsPrereleaseIncluded ? AgeInstallerSettingsHelper.DEFAULT_BETAUPDATE_CHANNEL : AgeInstallerSettingsHelper.DEFAULT_UPDATE_CHANNEL,
                        InstalledVersion = AgeInstallerSettingsHelper.AgeVersionToBeInstalled,
                        InstallDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm"),
                        FileList = fileList
                    };

                    string json = JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });

                    // StreamWriter creates or overwrites the file, so the previous install's JSON
                    // list is replaced here.
                    using (StreamWriter outputFile = new StreamWriter(AgeInstallerSettingsHelper.FileListJsonFilePath))
                    {
                        outputFile.WriteLine(json);
                    }
                });
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Status = $"產生檔案列表時發生問題: {ex.Message}";
                Console.WriteLine(Status);
                return false;
            }

            IsBusy = false;
            return true;
        }

        /// <summary>
        /// Returns true when no list exists or when every listed path was removed, and false after
        /// reporting an error. If both lists exist, the plain-text list is used and then deleted.
        /// In the JSON branch the list file stays in place until generateFileList overwrites it.
        /// </summary>
        private async Task<bool> removePreviousInstall()
        {
            if (File.Exists(AgeInstallerSettingsHelper.FileListFilePath) || File.Exists(AgeInstallerSettingsHelper.FileListJsonFilePath))
            {
                IsBusy = true;
                Status = "正在移除先前版本...";
                Console.WriteLine(Status);

                if (File.Exists(AgeInstallerSettingsHelper.FileListFilePath))
                {
                    try
                    {
                        string[] fileList = File.ReadAllLines(AgeInstallerSettingsHelper.FileListFilePath);

                        await Task.Run(() =>
                        {
                            foreach (var line in fileList)
                            {
                                // Each line is a path relative to the install folder. A file at
                                // that path is deleted. A directory is deleted with all its
                                // contents, unless its path ends in Skin\, so a listed Skin folder
                                // survives.
                                var fullPath = Path.Combine(AgeInstallerSettingsHelper.InstallFolderPath, line);

                                if (File.Exists(fullPath))
                                {
                                    File.Delete(fullPath);
                                }

                                if (Directory.Exists(fullPath) && !fullPath.EndsWith("Skin\\"))
                                {
                                    Directory.Delete(fullPath, true);
                                }
                            }
                        });

                        File.Delete(AgeInstallerSettingsHelper.FileListFilePath);
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        Status = $"移除先前版本時發生問題: {ex.Message}";
                        Console.WriteLine("移除先前版本時發生問題: {0}", ex.Message);
                        return false;
                    }
                }
                else if (File.Exists(AgeInstallerSettingsHelper.FileListJsonFilePath))
                {
                    try
                    {
                        string readText = File.ReadAllText(AgeInstallerSettingsHelper.FileListJsonFilePath);
                        // If the JSON fails to parse, or parses without a FileList, the error
                        // lands in the catch below and stops the install.
                        AgeFiles ageFiles = JsonSerializer.Deserialize<AgeFiles>(readText);

                        await Task.Run(() =>
                        {
                            foreach (var line in ageFiles.FileList)
                            {
                                var fullPath = Path.Combine(AgeInstallerSettingsHelper.InstallFolderPath, line);

                                if (File.Exists(fullPath))
                                {
                                    File.Delete(fullPath);
                                }

                                if (Directory.Exists(fullPath) && !fullPath.EndsWith("Skin\\"))
                                {
                                    Directory.Delete(fullPath, true);
                                }
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        Status = $"移除先前版本時發生問題: {ex.Message}";
                        Console.WriteLine("移除先前版本時發生問題: {0}", ex.Message);
                        return false;
                    }
                }

                IsBusy = false;
                Status = "已移除先前版本。";
                Console.WriteLine(Status);
                return true;
            }
            else
            {
                Console.WriteLine("未偵測到其他版本。");
                return true;
            }
        }

        /// <summary>
        /// Resets attributes such as read-only before deleting each file, recurses into subfolders,
        /// and then removes the folder itself non-recursively once it is empty.
        /// </summary>
        private static void deleteDirectory(string targetDirectory)
        {
            string[] files = Directory.GetFiles(targetDirectory);
            string[] directories = Directory.GetDirectories(targetDirectory);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string directory in directories)
            {
                deleteDirectory(directory);
            }

            Directory.Delete(targetDirectory, false);
        }

        /// <summary>
        /// The archive stays open across the awaited Task.Run and is disposed before the zip file
        /// is deleted, because an open file cannot be deleted.
        /// </summary>
        private async void extractFiles()
        {
            try
            {
                IsBusy = true;
                Status = $"正在解壓縮檔案至 \"{AgeInstallerSettingsHelper.InstallFolderPath}\"...";
                Console.WriteLine(Status);

                using (var zipFile = ZipFile.OpenRead(ZipFilePath))
                {
                    await Task.Run(() =>
                    {
                        ExtractToDirectory(zipFile, AgeInstallerSettingsHelper.InstallFolderPath, true);
                    });
                }

                File.Delete(ZipFilePath);

                IsBusy = false;
                Status = "安裝完成。";
                Console.WriteLine(Status);
                IsInstallSuccessful = true;

                // Runs the close on the UI thread. With a null target, the routed command starts
                // at the element that has keyboard focus. The true parameter becomes the dialog
                // result that V_SelectDestination reads as success.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogHost.CloseDialogCommand.Execute(true, null);
                });
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Status = $"安裝時發生問題: {ex.Message}";
                Console.WriteLine(Status);
            }
        }

        /// <summary>
        /// With overwrite false, it defers to the library's ExtractToDirectory, which throws when a
        /// target file already exists. With overwrite true, each entry is checked against the
        /// destination root. A folder entry (empty Name, e.g. data/) only creates its folder, and a
        /// file entry is written over any existing copy.
        /// </summary>
        public void ExtractToDirectory(ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            // An empty destination means the current directory. The added trailing separator makes
            // the StartsWith check below a test of folder containment.
            string destinationFullPath = Path.GetFullPath(string.IsNullOrEmpty(destinationDirectoryName) ? "." : destinationDirectoryName);
            if (!destinationFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                destinationFullPath += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.GetFullPath(Path.Combine(destinationFullPath, file.FullName));
                if (!completeFileName.StartsWith(destinationFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException($"壓縮檔項目 \"{file.FullName}\" 的路徑超出安裝資料夾。");
                }

                if (file.Name == "")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                    continue;
                }

                // An archive need not hold an entry for each folder, so the file's folder is made
                // first.
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                file.ExtractToFile(completeFileName, true);
            }
        }

        /// <summary>
        /// Loading the control is what starts the install; nothing else in this class calls
        /// startInstallation.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            startInstallation();
        }
    }
}
