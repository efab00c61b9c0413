/*
 * Asks a version service whether the installer has a newer build and which AGE builds are newest
 * on each channel, and keeps the answers in shared static state. CheckUpdate picks one channel,
 * copies any contact and official links into the installer settings, and sets the new-version
 * flag, number and download link when a newer build exists. CheckAgeLatestVersion fetches the full
 * AGE list, caches it, and asks FindLatestVersion for the newest entry per channel. Errors in
 * either check are caught and written to the console, so callers read results from these
 * properties and settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.ContentDelivery;
using Jalvivex.GenericLibrary;

namespace Jalvivex.AgeInstaller.Helpers
{
    public static class VersionChecker
    {
        /// <summary>
        /// Both stay null until CheckAgeLatestVersion finds a matching entry; with a custom channel
        /// they hold the same entry.
        /// </summary>
        private static VersionInfo _ageLatestReleaseVersionInfo;
        private static VersionInfo _ageLatestBetaVersionInfo;
        /// <summary>
        /// Starts empty and is replaced by each fetched list.
        /// </summary>
        private static List<VersionInfo> _ageVersionInfoList = new List<VersionInfo>();

        /// <summary>
        /// 用於緩存 AGE 程式的最新正式版本資訊的屬性。
        /// </summary>
        public static VersionInfo AgeLatestReleaseVersionInfo
        {
            get => _ageLatestReleaseVersionInfo;
            set => _ageLatestReleaseVersionInfo = value;
        }

        /// <summary>
        /// 用於緩存 AGE 程式的最新測試版本資訊的屬性。
        /// </summary>
        public static VersionInfo AgeLatestBetaVersionInfo
        {
            get => _ageLatestBetaVersionInfo;
            set => _ageLatestBetaVersionInfo = value;
        }

        /// <summary>
        /// 用於緩存 AGE 程式的版本資訊列表的屬性。
        /// </summary>
        public static List<VersionInfo> AgeVersionInfoList
        {
            get => _ageVersionInfoList;
            set => _ageVersionInfoList = value;
        }

        /// <summary>
        /// 檢查安裝程式是否有新版本並回傳是否有更新；由呼叫端通知使用者。
        /// </summary>
        /// <returns>是否有新版本。</returns>
        public static async Task<bool> CheckUpdate()
        {
            try
            {
                // A non-empty custom channel wins; otherwise the prerelease setting chooses
                // between the beta and release defaults, e.g. custom empty and prerelease on gives
                // the beta default.
                var versionInfo = await VersionInfoHelper.GetLatestVersionInfoByEntityID(
                                      entityID: SettingsHelper.AppEntityID,
                                      channel: ! string.IsNullOrEmpty(AgeInstallerSettingsHelper.CustomUpdateChannel) ? AgeInstallerSettingsHelper.CustomUpdateChannel :
                                          AgeInstallerSettingsHelper.IsPrereleaseIncluded ? AgeInstallerSettingsHelper.DEFAULT_BETAUPDATE_CHANNEL : AgeInstallerSettingsHelper.DEFAULT_UPDATE_CHANNEL
                                  );
                if (versionInfo is not null)
                {
                    // Links are copied only when non-empty, so a blank reply keeps the current
                    // setting.
                    if (!string.IsNullOrEmpty(versionInfo.ContactURL))
                    {
                        AgeInstallerSettingsHelper.ContactURL = versionInfo.ContactURL;
                    }
                    if (!string.IsNullOrEmpty(versionInfo.OfficialURL))
                    {
                        AgeInstallerSettingsHelper.OfficialURL = versionInfo.OfficialURL;
                    }
                    // The version must be strictly greater, so an equal version with a download
                    // link is not an update.
                    if (!string.IsNullOrEmpty(versionInfo.FileURL) &&
                        versionInfo.VersionNumber > SettingsHelper.AppVersion)
                    {
                        AgeInstallerSettingsHelper.AppHasNewVersion = true;
                        AgeInstallerSettingsHelper.AppNewVersion = versionInfo.VersionNumber;
                        AgeInstallerSettingsHelper.AppNewVersionDownloadURL = versionInfo.FileURL;
                        Console.WriteLine($"發現 \"{SettingsHelper.AppEntityID}\" 的新版本: {AgeInstallerSettingsHelper.AppNewVersion}");
                        return true;
                    }
                }
                // Reached when no info came back, the link is missing or the version is not newer.
                Console.WriteLine($"沒有 \"{SettingsHelper.AppEntityID}\" 的新版本。");
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine($"檢查更新時發生問題: {e.Message}");
            }

            // A failed check reads as no update.
            return false;
        }

        /// <summary>
        /// 檢查 AGE 程式是否有新版本。
        /// </summary>
        public static async void CheckAgeLatestVersion()
        {
            // The method returns void, so callers cannot await it and see results only through the
            // properties once the fetch ends; every exception is caught here.
            try
            {
                var versionInfoList = await VersionInfoHelper.GetVersionInfoListByEntityID(AgeInstallerSettingsHelper.AgeEntityID, null, false);
                // The list is cached before the count check, so an empty reply clears the cached
                // list but keeps the previous latest entries.
                AgeVersionInfoList = versionInfoList;
                if (versionInfoList.Count > 0)
                {
                    if (string.IsNullOrEmpty(AgeInstallerSettingsHelper.CustomUpdateChannel))
                    {
                        AgeLatestReleaseVersionInfo = FindLatestVersion(AgeVersionInfoList, AgeInstallerSettingsHelper.DEFAULT_UPDATE_CHANNEL);
                        AgeLatestBetaVersionInfo = FindLatestVersion(AgeVersionInfoList, AgeInstallerSettingsHelper.DEFAULT_BETAUPDATE_CHANNEL);
                    }
                    else
                    {
                        var latestVersionInfo = FindLatestVersion(AgeVersionInfoList, AgeInstallerSettingsHelper.CustomUpdateChannel);
                        AgeLatestBetaVersionInfo = latestVersionInfo;
                        AgeLatestReleaseVersionInfo = latestVersionInfo;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"檢查更新時發生問題: {e.Message}");
            }
        }

        /// <summary>
        /// 在指定列表搜尋指定更新頻道中的最新版本。
        /// </summary>
        /// <param name="versionList">指定版本資訊列表。</param>
        /// <param name="channel">指定更新頻道。</param>
        /// <returns>搜尋到的最新版本。</returns>
        private static VersionInfo FindLatestVersion(List<VersionInfo> versionList, string channel)
        {
            var channelFilteredList = versionList.Where(i =>
            {
                // Entry channels are lowercased and trimmed and the requested channel only
                // lowercased, so " Beta " matches "beta".
                return i.Channel.ToLower().Trim() == channel.ToLower();
            }).ToList();
            Console.WriteLine($"檢索 \"{AgeInstallerSettingsHelper.AgeEntityID}\" 的版本資訊；頻道: \"{channel}\"");
            Console.WriteLine($"  可用項目：{channelFilteredList.Count} 項。");
            // No entry on the channel gives null, which the caller stores as is.
            if (channelFilteredList.Count <= 0)
            {
                return null;
            }
            // Sorting newest publish date first makes the first element the latest release.
            return channelFilteredList.OrderByDescending(i => i.PublishDate.Value).FirstOrDefault();
        }
    }
}
