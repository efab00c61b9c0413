// Stand-in for Jalvivex.ContentDelivery, the maker's content delivery client. Its server can't be
// had here, so a feed folder stands in for it: the folder named by the environment variable
// CONTENT_DELIVERY_FEED holds <entityID>.json, a JSON array of VersionInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Jalvivex.ContentDelivery
{
    public class VersionInfo
    {
        public string DisplayName { get; set; }
        public string Channel { get; set; }
        public string VersionNumberString { get; set; }
        [JsonIgnore]
        public Version VersionNumber => Version.TryParse(VersionNumberString, out Version version) ? version : null;
        public DateTime? PublishDate { get; set; }
        /// <summary>
        /// Where StorageHelper fetches the file from: a local path or an http(s) URL.
        /// </summary>
        public string FilePath { get; set; }
        [JsonIgnore]
        public string FileName => Path.GetFileName(FilePath);
        /// <summary>
        /// The public download link, for the browser.
        /// </summary>
        public string FileURL { get; set; }
        public string ContactURL { get; set; }
        public string OfficialURL { get; set; }
    }

    public static class VersionInfoHelper
    {
        public static readonly string FEED_VARIABLE = "CONTENT_DELIVERY_FEED";

        /// <summary>
        /// All the entity's versions, or only those of <paramref name="channel"/> when it is not null.
        /// The feed file is read on every call, so there is no cache for <paramref name="useCache"/>
        /// to use.
        /// </summary>
        public static async Task<List<VersionInfo>> GetVersionInfoListByEntityID(string entityID, string channel, bool useCache)
        {
            string feed = Environment.GetEnvironmentVariable(FEED_VARIABLE);
            string path = Path.Combine(feed ?? string.Empty, entityID + ".json");
            if (string.IsNullOrEmpty(feed) || !File.Exists(path))
            {
                return new List<VersionInfo>();
            }
            var list = JsonSerializer.Deserialize<List<VersionInfo>>(await File.ReadAllTextAsync(path)) ?? new List<VersionInfo>();
            return channel == null ? list : list.Where(i => string.Equals(i.Channel, channel, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// The version with the highest VersionNumber in <paramref name="channel"/>, or null.
        /// </summary>
        public static async Task<VersionInfo> GetLatestVersionInfoByEntityID(string entityID, string channel)
        {
            var list = await GetVersionInfoListByEntityID(entityID, channel, false);
            return list.OrderByDescending(i => i.VersionNumber).FirstOrDefault();
        }
    }

    public static class StorageHelper
    {
        private static readonly HttpClient s_httpClient = new HttpClient();

        /// <summary>
        /// Copies <paramref name="source"/>, a local path or an http(s) URL, into
        /// <paramref name="folder"/> under its file name, reporting progress from 0 to 100.
        /// </summary>
        public static async Task<bool> DownloadFileAsync(string source, string folder, IProgress<int> progress)
        {
            try
            {
                bool isWeb = source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
                progress?.Report(0);
                using HttpResponseMessage response = isWeb ? await s_httpClient.GetAsync(source, HttpCompletionOption.ResponseHeadersRead) : null;
                response?.EnsureSuccessStatusCode();
                long? length = isWeb ? response.Content.Headers.ContentLength : new FileInfo(source).Length;
                using Stream input = isWeb ? await response.Content.ReadAsStreamAsync() : File.OpenRead(source);
                using Stream output = File.Create(Path.Combine(folder, Path.GetFileName(source)));

                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await input.ReadAsync(buffer)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, read));
                    done += read;
                    if (length > 0)
                    {
                        progress?.Report((int)(done * 100 / length));
                    }
                }
                progress?.Report(100);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine($"下載 \"{source}\" 時發生問題: {e.Message}");
                return false;
            }
        }
    }
}
