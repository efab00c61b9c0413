/*
 * Keeps the installer's settings in static members: some pass through to the generated user-scoped
 * Settings store, and others last only for the current run. The file-list paths are rebuilt on
 * each read from the install folder and fixed file names. Setters change Settings.Default in
 * memory only, so SaveSettings must run for changes to persist.
 */
using Jalvivex.AgeInstaller.Properties;
using Jalvivex.GenericLibrary;
using System;
using System.IO;
using System.Reflection;

namespace Jalvivex.AgeInstaller.Helpers;
public class AgeInstallerSettingsHelper : SettingsHelper {
    /// <summary>
    /// Counted in seconds: the splash view waits this long before it shows the welcome slide.
    /// </summary>
    public static int SPLASH_SCREEN_INTERVAL = 1;
    /// <summary>
    /// Milliseconds per snackbar message. The shell builds its message queue from this value, so
    /// the default of 5000 shows each message for five seconds.
    /// </summary>
    public static float MessageInterval = DEFAULT_MESSAGE_INTERVAL;
    private const float DEFAULT_MESSAGE_INTERVAL = 5000F;

    public static readonly string FILE_LIST_FILE_NAME = "age_files.dat";
    public static readonly string FILE_LIST_JSON_FILE_NAME = "age_files.json";
    public AgeInstallerSettingsHelper() {
        AppDisplayName = "Jalvivex Age 安裝小幫手";
        AppEntityID = "age-installer";
        // The inherited value, not the static one below, so the user's stored choice is kept.
        SettingsHelper.IsAutoUpdateCheckingEnabled = true;
    }
    /// <summary>
    /// 遊戲下載下來後的情報檔案檔案路徑 (位於安裝資料夾)
    /// </summary>
    public static string FileListFilePath { get { return Path.Combine(InstallFolderPath, FILE_LIST_FILE_NAME); } }
    /// <summary>
    /// 遊戲下載下來後的情報 JSON 檔案路徑 (位於安裝資料夾)
    /// </summary>
    public static string FileListJsonFilePath { get { return Path.Combine(InstallFolderPath, FILE_LIST_JSON_FILE_NAME); } }
    public static readonly string DEFAULT_AGE_ENTITY_ID = "age";

    private static string _ageEntityID = string.Empty;
    /// <summary>
    /// Null and empty both fall back to the default, so assigning either one restores it.
    /// </summary>
    public static string AgeEntityID {
        get {
            if (!string.IsNullOrEmpty(_ageEntityID))
                return _ageEntityID;
            else
                return DEFAULT_AGE_ENTITY_ID;
        }
        set {
            _ageEntityID = value;
        }
    }

    public static readonly string DEFAULT_INSTALL_FOLDER_PATH = "C:\\Program Files (x86)\\Gravity\\RagnarokOnline";
    /// <summary>
    /// Only null falls back to the default path; an empty stored string is returned as it is. The
    /// file-list paths above follow this value, e.g. a folder of D:\Games gives
    /// D:\Games\age_files.dat.
    /// </summary>
    public static string InstallFolderPath {
        get {
            return
                Settings.Default.InstallFolderPath == null ?
                DEFAULT_INSTALL_FOLDER_PATH :
                Settings.Default.InstallFolderPath;
        }

        set {
            Settings.Default.InstallFolderPath = value;
        }
    }
    public static bool ShowPrereleaseInEntitySelection {
        get {
            return Settings.Default.ShowPrereleaseInEntitySelection;
        }

        set {
            Settings.Default.ShowPrereleaseInEntitySelection = value;
        }
    }
    public static string AgeVersionToBeInstalled {
        get; set;
    }

    private static string _customUpdateChannel = string.Empty;
    public static readonly string DEFAULT_CUSTOM_UPDATE_CHANNEL = string.Empty;
    public static readonly string DEFAULT_UPDATE_CHANNEL = "Release";
    public static readonly string DEFAULT_BETAUPDATE_CHANNEL = "Beta";
    /// <summary>
    /// Held only in memory, so it is empty again on each start; every assignment is logged.
    /// </summary>
    public static string CustomUpdateChannel {
        get {
            return _customUpdateChannel;
        }

        set {
            _customUpdateChannel = value;
            Console.WriteLine("更新頻道設為 \"" + _customUpdateChannel + "\"。");
        }
    }

    public static readonly bool IS_PRERELEASE_INCLUDED = false;
    /// <summary>
    /// Hides the inherited static of the same name and goes straight to the stored setting, logging
    /// the new state on each set.
    /// </summary>
    public static new bool IsAutoUpdateCheckingEnabled {
        get {
            return Settings.Default.IsAutoUpdateCheckingEnabled;
        }

        set {
            Settings.Default.IsAutoUpdateCheckingEnabled = value;

            if (value) {
                Console.WriteLine("自動檢查更新已開啟。");
            } else {
                Console.WriteLine("自動檢查更新已停用。");
            }
        }
    }
    public static bool IsPrereleaseIncluded {
        get {
            return Settings.Default.IsPrereleaseIncluded;
        }

        set {
            Settings.Default.IsPrereleaseIncluded = value;
        }
    }
    public static bool AppHasNewVersion {
        get; set;
    }

    /// <summary>
    /// When true, the splash view skips its startup update check even if the stored setting allows
    /// it.
    /// </summary>
    public static bool FORCE_DISABLE_AUTO_UPDATE_CHECKING = false;
    public static Version AppNewVersion {
        get; set;
    }
    public static string AppNewVersionDownloadURL {
        get; set;
    }
    /// <summary>
    /// Writes the user-scoped values set through the properties above; without this call, their
    /// changes are not kept after the application exits.
    /// </summary>
    public static void SaveSettings() {
        Console.WriteLine("儲存設定。({0})", Assembly.GetExecutingAssembly().GetName().Name);
        Settings.Default.Save();
    }
    /// <summary>
    /// Returns the stored values to their declared defaults, e.g. the install folder goes back to
    /// the default path.
    /// </summary>
    public static void ResetSettings() {
        Console.WriteLine("重設所有設定。({0})", Assembly.GetExecutingAssembly().GetName().Name);
        Settings.Default.Reset();
    }

    public static string ContactURL = "https://forum.gamer.com.tw/B.php?bsn=04212";
    public static string OfficialURL = "https://www.installer-team.example";
    public static string EmailAddress = "info@installer-team.example";
}
