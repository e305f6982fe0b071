/*
 * Holds the download folder and logging settings; Clone yields a shallow copy to edit before
 * saving.
 */
using System;
using Microsoft.Win32;

namespace SoftwareUpdateUtility
{
	public class Setting : ICloneable
	{
		public object Clone()
		{
			return MemberwiseClone();
		}

		public string DownloadFolderPath { get; set; }
		public int _LogLevel { get; set; }
		public string _LogFile { get; set; }
	}
}
