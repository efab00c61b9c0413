using System.Collections.Generic;

namespace Jalvivex.AgeInstaller
{
    /// <summary>
    /// 安裝紀錄 (age_files.json)：安裝的頻道、版本、日期與解壓縮的檔案列表。
    /// </summary>
    public class AgeFiles
    {
        public string Channel { get; set; }
        public string InstalledVersion { get; set; }
        public string InstallDate { get; set; }
        public List<string> FileList { get; set; }
    }
}
