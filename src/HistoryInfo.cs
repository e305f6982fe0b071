/*
 * Holds one download history record: app tag, display name, version, date, file name and download
 * folder. It has public setters and a parameterless constructor so XmlSerializer can read and
 * write it. Clone is a shallow copy.
 */
using System;
using System.Xml.Serialization;

namespace SoftwareUpdateUtility
{
    public class HistoryInfo : ICloneable
    {
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public HistoryInfo()
        {
            // File name and folder are not set here and stay null in a record made with this
            // constructor.
            p_szAppTag = string.Empty;
            p_szVersionNumber = string.Empty;
            p_szDate = string.Empty;
            p_szDisplayName = string.Empty;
        }

        public HistoryInfo(string tag, string dispName, string version, string date, string fileName, string folder)
        {
            p_szAppTag = tag;
            p_szDisplayName = dispName;
            p_szVersionNumber = version;
            p_szDate = date;
            p_szFileName = fileName;
            p_szDLFolder = folder;
        }

		public string p_szAppTag { get; set; }
		public string p_szDisplayName { get; set; }
		public string p_szVersionNumber { get; set; }
		public string p_szDate { get; set; }
		public string p_szFileName { get; set; }
		public string p_szDLFolder { get; set; }
    }
}
