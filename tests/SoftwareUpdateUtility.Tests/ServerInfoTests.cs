/*
 * Writes hand-made XML to a temp file, loads it the way the Downloader does, and checks each
 * field. xUnit creates one instance per test and calls Dispose after it, so every test has its own
 * file and that file is deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SoftwareUpdateUtility.Tests
{
    /// <summary>
    /// The server's files as the Downloader reads them after a check for updates.
    /// </summary>
    public class ServerInfoTests : IDisposable
    {
        /// <summary>
        /// A Guid file name keeps parallel test runs from sharing a file.
        /// </summary>
        private readonly string mPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose()
        {
            File.Delete(mPath);
        }

        [Fact]
        public void SystemInfoGivesServerDateAndNotice()
        {
            // The root element is named after the type and each child after its property, which is
            // what the XML loader maps them by.
            File.WriteAllText(mPath,
                "<ServerInfoSystem><p_szServerUrl>http://downloads.vendor.example/tdd/</p_szServerUrl>" +
                "<p_szUpdateDate>20261201000000</p_szUpdateDate>" +
                "<p_CMessage><p_szStartDate>20261201000000</p_szStartDate><p_szEndDate>20261231000000</p_szEndDate>" +
                "<p_szJa_JP>お知らせ</p_szJa_JP><p_szEn_US>Notice</p_szEn_US></p_CMessage></ServerInfoSystem>");
            ServerInfoSystem info = new ServerInfoSystem();

            // LoadFromFile fills info through the ref argument.
            ServerInfoBase.LoadFromFile<ServerInfoSystem>(ref info, mPath);

            Assert.Equal("http://downloads.vendor.example/tdd/", info.p_szServerUrl);
            Assert.Equal("20261201000000", info.p_szUpdateDate);
            Assert.Equal("20261201000000", info.p_CMessage.p_szStartDate);
            Assert.Equal("20261231000000", info.p_CMessage.p_szEndDate);
            Assert.Equal("お知らせ", info.p_CMessage.p_szJa_JP);
            Assert.Equal("Notice", info.p_CMessage.p_szEn_US);
        }

        [Fact]
        public void SoftwareInfoGivesTheListAndTheFilter()
        {
            // One file carries both the software list and a FilterInfo element, so both loaders
            // below read the same file.
            File.WriteAllText(mPath,
                "<ArrayOfServerInfoSoftware>" +
                "<ServerInfoSoftware><p_szAppTag>TOOL</p_szAppTag><p_szDisplayName>Tool</p_szDisplayName>" +
                "<p_szVersionNumber>1.2</p_szVersionNumber><p_szDownloadUrl>http://downloads.vendor.example/tool.exe</p_szDownloadUrl>" +
                "<p_dwFileSize>1048576</p_dwFileSize><p_szMD5>0123456789abcdef0123456789abcdef</p_szMD5>" +
                "<p_szProduct>P-1</p_szProduct></ServerInfoSoftware>" +
                "<FilterInfo><SeriesInfo><p_szSeriesName>Series</p_szSeriesName>" +
                "<p_szProductName>P-1</p_szProductName><p_szProductName>P-2</p_szProductName></SeriesInfo></FilterInfo>" +
                "</ArrayOfServerInfoSoftware>");
            List<ServerInfoSoftware> list = new List<ServerInfoSoftware>();

            ServerInfoBase.LoadFromFileAsList<ServerInfoSoftware>(ref list, mPath);
            // FilterInfo.LoadFromFile reads only the FilterInfo element from this file.
            FilterInfo filter = FilterInfo.LoadFromFile(mPath);

            ServerInfoSoftware soft = Assert.Single(list);
            Assert.Equal("TOOL", soft.p_szAppTag);
            Assert.Equal("1.2", soft.p_szVersionNumber);
            Assert.Equal("http://downloads.vendor.example/tool.exe", soft.p_szDownloadUrl);
            // The p_dwFileSize element, 1048576, must come back unchanged through FileSize.
            Assert.Equal(1048576, soft.FileSize);
            Assert.Equal("0123456789abcdef0123456789abcdef", soft.p_szMD5);
            Assert.Equal("Series", Assert.Single(filter.SeriesInfo).p_szSeriesName);
            // The repeated p_szProductName elements become the product list, in document order.
            Assert.Equal(new List<string> { "P-1", "P-2" }, filter.GetAllProductName());
        }

        [Fact]
        public void FileThatDoesNotParseLeavesTheListEmpty()
        {
            // The XML is cut off after an opening tag, so it cannot parse; the loader is expected
            // to leave the list empty instead of throwing.
            File.WriteAllText(mPath, "<ArrayOfServerInfoSoftware><ServerInfoSoftware>");
            List<ServerInfoSoftware> list = new List<ServerInfoSoftware>();

            ServerInfoBase.LoadFromFileAsList<ServerInfoSoftware>(ref list, mPath);

            Assert.Empty(list);
        }
    }
}
