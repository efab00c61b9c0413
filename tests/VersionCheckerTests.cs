using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Jalvivex.AgeInstaller.Helpers;
using Jalvivex.ContentDelivery;
using Jalvivex.GenericLibrary;
using Xunit;

// VersionChecker and the settings are static and shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvivex.AgeInstaller.Tests
{
    public class VersionCheckerTests : IDisposable
    {
        private readonly string _feed = Path.Combine(Path.GetTempPath(), "age-feed-" + Guid.NewGuid().ToString("N"));
        private readonly Version _newer = new Version(SettingsHelper.AppVersion.Major + 1, 0, 0);

        public VersionCheckerTests()
        {
            Directory.CreateDirectory(_feed);
            Environment.SetEnvironmentVariable("CONTENT_DELIVERY_FEED", _feed);
            // As the program starts: the settings helper sets the installer's entity.
            new AgeInstallerSettingsHelper();
            AgeInstallerSettingsHelper.CustomUpdateChannel = string.Empty;
            AgeInstallerSettingsHelper.IsPrereleaseIncluded = false;
            AgeInstallerSettingsHelper.AppHasNewVersion = false;
            AgeInstallerSettingsHelper.AppNewVersion = null;
            AgeInstallerSettingsHelper.AppNewVersionDownloadURL = null;
            VersionChecker.AgeLatestReleaseVersionInfo = null;
            VersionChecker.AgeLatestBetaVersionInfo = null;
        }

        public void Dispose()
        {
            Directory.Delete(_feed, true);
        }

        private void writeFeed(string entityID, params VersionInfo[] versions)
        {
            File.WriteAllText(Path.Combine(_feed, entityID + ".json"), JsonSerializer.Serialize(versions));
        }

        private static VersionInfo version(string channel, object number, string fileURL = "https://example.invalid/setup.exe", string publishDate = null)
        {
            return new VersionInfo
            {
                DisplayName = "AGE",
                Channel = channel,
                VersionNumberString = number.ToString(),
                FileURL = fileURL,
                PublishDate = publishDate == null ? null : DateTime.Parse(publishDate),
            };
        }

        /// <summary>
        /// CheckAgeLatestVersion is async void: waits until the value it sets last is there.
        /// </summary>
        private static async Task waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }
            Assert.True(condition());
        }

        [Fact]
        public async Task CheckUpdate_StoresNewerVersionWithDownloadLink()
        {
            var found = version("Release", _newer, "https://example.invalid/new.exe");
            found.ContactURL = "https://contact.example.invalid";
            writeFeed("age-installer", found, version("Release", "0.1"));

            Assert.True(await VersionChecker.CheckUpdate());

            Assert.True(AgeInstallerSettingsHelper.AppHasNewVersion);
            Assert.Equal(_newer, AgeInstallerSettingsHelper.AppNewVersion);
            Assert.Equal("https://example.invalid/new.exe", AgeInstallerSettingsHelper.AppNewVersionDownloadURL);
            Assert.Equal("https://contact.example.invalid", AgeInstallerSettingsHelper.ContactURL);
        }

        [Fact]
        public async Task CheckUpdate_NoUpdateForEqualVersionMissingLinkOrEmptyFeed()
        {
            Assert.False(await VersionChecker.CheckUpdate());

            writeFeed("age-installer", version("Release", SettingsHelper.AppVersion));
            Assert.False(await VersionChecker.CheckUpdate());

            writeFeed("age-installer", version("Release", _newer, fileURL: null));
            Assert.False(await VersionChecker.CheckUpdate());
            Assert.False(AgeInstallerSettingsHelper.AppHasNewVersion);
        }

        [Fact]
        public async Task CheckUpdate_AsksPrereleaseOrCustomChannel()
        {
            var nightly = new Version(_newer.Major + 1, 0, 0);
            writeFeed("age-installer", version("Release", SettingsHelper.AppVersion), version("Beta", _newer), version("Nightly", nightly));

            Assert.False(await VersionChecker.CheckUpdate());

            AgeInstallerSettingsHelper.IsPrereleaseIncluded = true;
            Assert.True(await VersionChecker.CheckUpdate());
            Assert.Equal(_newer, AgeInstallerSettingsHelper.AppNewVersion);

            AgeInstallerSettingsHelper.CustomUpdateChannel = "Nightly";
            Assert.True(await VersionChecker.CheckUpdate());
            Assert.Equal(nightly, AgeInstallerSettingsHelper.AppNewVersion);
        }

        [Fact]
        public void Start_KeepsStoredAutoUpdateCheckingChoice()
        {
            AgeInstallerSettingsHelper.IsAutoUpdateCheckingEnabled = false;

            new AgeInstallerSettingsHelper();

            Assert.False(AgeInstallerSettingsHelper.IsAutoUpdateCheckingEnabled);
            AgeInstallerSettingsHelper.IsAutoUpdateCheckingEnabled = true;
        }

        [Fact]
        public async Task CheckAgeLatestVersion_TakesNewestByPublishDateInEachChannel()
        {
            writeFeed("age",
                version("Release", "2.0", publishDate: "2026-01-01"),
                version("Release", "1.5", publishDate: "2026-03-01"),
                version(" BETA ", "3.0-b", publishDate: "2026-02-01"),
                version("Beta", "2.5", publishDate: "2026-01-15"),
                version("Nightly", "9.0", publishDate: "2026-12-01"));

            VersionChecker.CheckAgeLatestVersion();
            await waitFor(() => VersionChecker.AgeLatestBetaVersionInfo != null);

            Assert.Equal(5, VersionChecker.AgeVersionInfoList.Count);
            Assert.Equal("1.5", VersionChecker.AgeLatestReleaseVersionInfo.VersionNumberString);
            Assert.Equal("3.0-b", VersionChecker.AgeLatestBetaVersionInfo.VersionNumberString);
        }

        [Fact]
        public async Task CheckAgeLatestVersion_CustomChannelFillsBothAndEmptyFeedKeepsThem()
        {
            writeFeed("age",
                version("Release", "2.0", publishDate: "2026-01-01"),
                version("Nightly", "9.0", publishDate: "2026-12-01"));
            AgeInstallerSettingsHelper.CustomUpdateChannel = "nightly";

            VersionChecker.CheckAgeLatestVersion();
            await waitFor(() => VersionChecker.AgeLatestReleaseVersionInfo != null);

            Assert.Equal("9.0", VersionChecker.AgeLatestReleaseVersionInfo.VersionNumberString);
            Assert.Same(VersionChecker.AgeLatestReleaseVersionInfo, VersionChecker.AgeLatestBetaVersionInfo);

            File.Delete(Path.Combine(_feed, "age.json"));
            VersionChecker.CheckAgeLatestVersion();
            await waitFor(() => VersionChecker.AgeVersionInfoList.Count == 0);
            Assert.Equal("9.0", VersionChecker.AgeLatestReleaseVersionInfo.VersionNumberString);
        }
    }
}
