/*
 * Tests HistoryInfoUtil and FilterSettingUtil through the XML files they write in the history and
 * filter-setting folders. Each test reads the file back with XmlSerializer and checks what was
 * kept. Both classes share one collection, so their tests never run at the same time against the
 * same files and static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace SoftwareUpdateUtility.Tests
{
    /// <summary>
    /// HistoryInfoUtil and FilterSettingUtil keep static state and write into the history folder,
    /// so their tests run in one collection.
    /// </summary>
    [CollectionDefinition("History folder")]
    public class HistoryFolderCollection
    {
    }

    [Collection("History folder")]
    public class HistoryInfoUtilTests
    {
        public HistoryInfoUtilTests()
        {
            // xUnit builds a new instance for each test, so the folder is made before every test;
            // CreateDirectory does nothing when it is already there.
            Directory.CreateDirectory(DownloaderWorkDir.HistoryInfoDirectory);
        }

        /// <summary>
        /// Single throws when the tag has no entry or more than one, so each read also checks that
        /// updates never duplicated the entry.
        /// </summary>
        private static HistoryInfo Saved(string tag)
        {
            string path = Path.Combine(DownloaderWorkDir.HistoryInfoDirectory, Common.szHistoryInfoXMLFileName);
            using (FileStream s = File.OpenRead(path))
            {
                List<HistoryInfo> list = (List<HistoryInfo>)new XmlSerializer(typeof(List<HistoryInfo>)).Deserialize(s);
                return list.Single(h => h.p_szAppTag == tag);
            }
        }

        [Fact]
        public void NewerVersionReplacesTheEntryAndOlderKeepsIt()
        {
            // A fresh Guid tag keeps this entry apart from any others already in the shared
            // history file.
            string tag = Guid.NewGuid().ToString();

            HistoryInfoUtil.UpdateHistoryInfo(new HistoryInfo(tag, "Tool", "1.0", "20261201000000", "tool.exe", "dl"));
            Assert.Equal("1.0", Saved(tag).p_szVersionNumber);

            // 1.1 is newer than the saved 1.0, so the whole entry is replaced, file name included.
            HistoryInfoUtil.UpdateHistoryInfo(new HistoryInfo(tag, "Tool", "1.1", "20261202000000", "tool(1).exe", "dl"));
            Assert.Equal("tool(1).exe", Saved(tag).p_szFileName);

            // 1.0 is older than the saved 1.1, so the entry stays as it was even though its other
            // fields differ.
            HistoryInfoUtil.UpdateHistoryInfo(new HistoryInfo(tag, "Tool", "1.0", "20261203000000", "tool(2).exe", "dl"));
            Assert.Equal("1.1", Saved(tag).p_szVersionNumber);
            // The in-memory list from GetHistoryInfo must agree with the file and also hold one
            // entry for the tag.
            Assert.Single(HistoryInfoUtil.GetHistoryInfo(), h => h.p_szAppTag == tag);
        }
    }

    [Collection("History folder")]
    public class FilterSettingTests
    {
        /// <summary>
        /// Builds a FilterInfo with one series holding the given products in the given order.
        /// </summary>
        private static FilterInfo Filter(params string[] products)
        {
            FilterInfo info = new FilterInfo();
            SeriesInfo series = new SeriesInfo();
            series.p_szSeriesName = "Series";
            series.p_szProductNames = products.ToList();
            info.SeriesInfo.Add(series);
            return info;
        }

        [Fact]
        public void ResetIsNeededWhenSavedProductsNoLongerMatch()
        {
            FilterSetting setting = new FilterSetting();
            setting.FilterInfo = Filter("P-1", "P-2");

            // With P-1 and P-2 saved, a reset is expected when P-2 is gone, none when every saved
            // product is still there (even reordered, with P-3 added), and one for a fresh
            // FilterSetting.
            Assert.True(setting.IsNeedResetSetting(Filter("P-1")));
            Assert.False(setting.IsNeedResetSetting(Filter("P-2", "P-1", "P-3")));
            Assert.True(new FilterSetting().IsNeedResetSetting(Filter("P-1")));
        }

        [Fact]
        public void UpdateKeepsTheSettingInItsFile()
        {
            // This class has no constructor, so it makes its own folder first.
            Directory.CreateDirectory(DownloaderWorkDir.FilterSettingDirectory);
            FilterSetting setting = new FilterSetting();
            setting.FilterInfo = Filter("P-1", "P-2");
            setting.UseFilter = true;
            setting.CheckedProductName = new List<string> { "P-2" };

            FilterSettingUtil.UpdateFilterSetting(setting);

            string path = Path.Combine(DownloaderWorkDir.FilterSettingDirectory, Common.szFilterSettingXMLFileName);
            using (FileStream s = File.OpenRead(path))
            {
                FilterSetting saved = (FilterSetting)new XmlSerializer(typeof(FilterSetting)).Deserialize(s);
                Assert.True(saved.UseFilter);
                Assert.Equal(new List<string> { "P-2" }, saved.CheckedProductName);
                Assert.Equal(new List<string> { "P-1", "P-2" }, saved.FilterInfo.GetAllProductName());
            }
            // GetFilterSetting must hand back the same checked products that the file holds.
            Assert.Equal(new List<string> { "P-2" }, FilterSettingUtil.GetFilterSetting().CheckedProductName);
        }
    }
}
