/*
 * Keeps together what a single download needs. The four-argument constructor sets every property,
 * and the empty one leaves them at defaults to be set later.
 */
using System;

namespace SoftwareUpdateUtility
{
    // ダウンロード中のファイルを管理するためのデータ構造体
    internal class DownloadingFile
    {
        // ダウンロードウィンドウのDataGridのItemsSourceで使用するリストのインデックス
        internal int Index { get; set; }
        // DLファイルのServerInfoSoftwareの参照
        internal ServerInfoSoftware SoftInfo { get; set; }
        // 格納先の絶対パス指定
        internal string FilePath { get; set; }
        // 一時ファイル名
        internal string TempFileName { get; set; }

        /// <summary>
        /// Leaves Index at 0 and the reference properties null.
        /// </summary>
        public DownloadingFile()
        {
        }

        public DownloadingFile(int index, ServerInfoSoftware softinfo, string filepath, string tempfilename)
        {
            Index = index;
            // 場合によってシンクロ化するためクローンを格納する
            SoftInfo = (ServerInfoSoftware)softinfo.Clone();
            FilePath = filepath;
            TempFileName = tempfilename;
        }
    }
}
