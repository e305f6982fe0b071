/*
 * Event payloads for the Downloader's completion and progress events. Each completion carries a
 * Downloader.eResult, and the info requests also carry the parsed server data. Progress reports an
 * index, the byte counts and a percentage.
 */
using System;
using System.Collections.Generic;

namespace SoftwareUpdateUtility.DownloaderArgs
{
    class RequestSoftwareInfoCompletedEventArgs : EventArgs
    {
        public Downloader.eResult               Result { get; set; }
        public List<ServerInfoSoftware>         Info { get; set; }
        /// <summary>
        /// The software-list result carries its FilterInfo along with the entries.
        /// </summary>
        public FilterInfo                       FilterInfo { get; set; }
    }

    class RequestServerInfoCompletedEventArgs : EventArgs
    {
        public Downloader.eResult               Result { get; set; }
        public ServerInfoSystem                 Info { get; set; }
    }

    class RequestFileDownloadCompletedEventArgs : EventArgs
    {
        public Downloader.eResult               Result { get; set; }
    }

    class RequestFileDownloadProgressChangedEventArgs : EventArgs
    {
        public int              Index { get; set; }
        public long             ReceivedByte { get; set; }
        public long             TotalByte { get; set; }
        /// <summary>
        /// Filled in by whoever raises the event; nothing here derives it from the byte counts.
        /// </summary>
        public int              Percentage { get; set; }
    }
}
