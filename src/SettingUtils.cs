/*
 * Reads and caches application settings from the registry. Per-user values (download folder, log
 * level, log file) sit under a current-user key and are loaded once into a static Setting by
 * GetSettings. Language and location come from a local-machine key and are cached in static
 * strings. SetSettings writes back only a changed download folder and replaces the cached Setting,
 * so GetSettings must run before it.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace SoftwareUpdateUtility
{
	public class SettingUtils
	{
		/// <summary>
		/// Null until GetSettingsFromRegistry runs; after that, GetSettings returns this same
		/// instance until SetSettings replaces it.
		/// </summary>
		static Setting currentSetting;

		private const string HKCU_SUB_KEY = @"Software\SHARP\Touch Display Downloader";
		private const string KEY_DL_FOLDER_PATH = "DownloadFolder";
		private const string DL_FOLDER_NAME = @"Vendor\VendorInformationDisplayDownloader";
		private const string DL_OLD_FOLDER_NAME = @"Vendor\TouchDisplayDownloader";

		private const string KEY_LOGLEVEL = "_LogLevel";
		private const string KEY_LOGFILE = "_LogFile";

		private const string HKLM_SUB_KEY = @"Software\SHARP\Touch Display Downloader";
		private const string KEY_LANGUAGE = "Language";
		private const string KEY_LOCATION = "Location";
		private static string m_Language;
		private static string m_Location;

		public static Setting GetSettings()
		{
			if (currentSetting != null)
				return currentSetting;

			GetSettingsFromRegistry();

			return currentSetting;
		}

		public static string GetLanguageSetting()
		{
			Console.WriteLine("GetLanguageSetting() called");

			// A cached empty string does not count, so an empty or absent registry value is read
			// again on every call.
			if (m_Language != null && m_Language.Length > 0)
			{
				Console.WriteLine("GetLanguageSetting() lang: " + m_Language);
				return m_Language;
			}

			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HKLM_SUB_KEY, false);

			string lang = string.Empty;

			if (key != null)
			{
				lang = (string)key.GetValue(KEY_LANGUAGE, "");

				m_Language = lang;

				if (lang != null)
					Console.WriteLine("GetLanguageSetting() lang: " + lang);
				else
					Console.WriteLine("GetLanguageSetting() lang = null");

				key.Close();
			}

			return lang;
		}

		public static string GetLocationSetting()
		{
			// Same rule as for the language: only a non-empty cached value skips the registry.
			if (m_Location != null && m_Location.Length > 0)
				return m_Location;

			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HKLM_SUB_KEY, false);
			
			string location = string.Empty;

			if (key != null)
			{
				location = (string)key.GetValue(KEY_LOCATION, "");

				m_Location = location;

				key.Close();
			}

			return location;
		}

		/// <summary>
		/// Download先をレジストリに保存
		/// </summary>
		/// <param name="setting"></param>
		public static void SetSettings(Setting setting)
		{
			App.Log(LogLevel.Debug, "Setting", "SetSettings() called");
			// current is the cached Setting. The folder is written only when it differs from the
			// cached path, using case-sensitive Equals.
			Setting current = currentSetting;

			RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(HKCU_SUB_KEY);

			if (!setting.DownloadFolderPath.Equals(current.DownloadFolderPath))
			{
				key.SetValue(KEY_DL_FOLDER_PATH, setting.DownloadFolderPath);
			}

			key.Close();

			// The caller's object becomes the cache, so later edits to it show through
			// GetSettings.
			currentSetting = setting;
		}

		/// <summary>
		/// DL先フォルダがレジストリにあるかどうか
		/// </summary>
		/// <returns></returns>
		public static bool IsExistDownloadFolderPathInReg()
		{
			RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(HKCU_SUB_KEY, false);

			if (key != null)
			{
				// Presence check only: any value, even an empty string, counts as existing.
				if (key.GetValue(KEY_DL_FOLDER_PATH) != null)
				{
					key.Close();
					return true;
				}
				key.Close();
			}

			return false;
		}

		public static void ForceWriteDefaultDownloadFolderPathToRegistry()
		{
			// CreateSubKey creates the key if it is missing, and every error is swallowed, so this
			// call never throws.
			try
			{
				RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(HKCU_SUB_KEY);

				key.SetValue(KEY_DL_FOLDER_PATH, GetDefaultDownloadFolderPath());

				key.Close();
			}
			catch {}
		}

		/// <summary>
		/// レジストリから設定情報を取得し、Setting型のメモリに格納
		/// </summary>
		private static void GetSettingsFromRegistry()
		{
			App.Log(LogLevel.Debug, "Setting", "GetSettingsFromRegistry");
			currentSetting = new Setting();

			RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(HKCU_SUB_KEY, false);

			if (key == null)
			{
				SetDefaultValues();
				return;
			}

			currentSetting.DownloadFolderPath = (string)key.GetValue(KEY_DL_FOLDER_PATH, "");

			// An empty stored path falls back to the default folder, and so does a missing value,
			// because it reads as the empty default.
			if (currentSetting.DownloadFolderPath.Length == 0)
			{
				currentSetting.DownloadFolderPath = GetDefaultDownloadFolderPath();
			}

			// Defaults match SetDefaultValues: level 1 and no log file. A stored value that is not
			// a DWORD makes the int cast throw.
			currentSetting._LogLevel = (int)key.GetValue(KEY_LOGLEVEL, 1);
			currentSetting._LogFile = (string)key.GetValue(KEY_LOGFILE, null);

			key.Close();
		}

		private static void SetDefaultValues()
		{
			currentSetting.DownloadFolderPath = GetDefaultDownloadFolderPath();
			currentSetting._LogLevel = 1;
			currentSetting._LogFile = null;
			App.Log(LogLevel.Debug, "Setting", "Set default value");
		}

		public static string GetDefaultDownloadFolderPath()
		{
			// Both default paths sit under the user's Documents folder (SpecialFolder.Personal)
			// and differ only in their last two segments.
			string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), DL_FOLDER_NAME);

			return path;
		}

		public static string GetDefaultOldDownloadFolderPath()
		{
			string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), DL_OLD_FOLDER_NAME);

			return path;
		}
	}
}
