/*
 * Dialog that edits the download folder and whether the app starts with Windows. On open it fills
 * the path box from the cached settings, and it ticks the check box if a startup shortcut exists.
 * OK saves a shallow copy of the settings with the new path, then creates or deletes the shortcut;
 * Cancel closes without changes. The startup state exists only as the shortcut file in the user's
 * Startup folder, and RenameStartUp replaces a shortcut under the old application name with one
 * under the current name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace SoftwareUpdateUtility
{
	/// <summary>
	/// SettingWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingWindow : Window
	{
		/// <summary>
		/// The file names come from localized resources and are fixed when the class is first used,
		/// so they follow the resource culture in effect at that moment.
		/// </summary>
		private static readonly string STARTUP_FILENAME = Properties.Resources.S_APPNAME + ".lnk";
		private static readonly string OLD_STARTUP_FILENAME = Properties.Resources.S_OLD_APPNAME + ".lnk";
		private const string TAG = "SettingUI";

		public SettingWindow()
		{
			InitializeComponent();

			Setting currentSetting = SettingUtils.GetSettings();

			InitializeSettingValue(currentSetting);
		}


		/// <summary>
		/// 既存の設定情報から、設定ウインドウの初期値を設定する
		/// </summary>
		/// <param name="setting"></param>
		/// <returns></returns>
		private bool InitializeSettingValue(Setting setting)
		{
			// The Startup folder is checked again each time the window is built; no flag is
			// stored.
			CheckBoxStartup.IsChecked = IsStartUpRegistered();
			TBDownloadFolderPath.Text = setting.DownloadFolderPath;
			return true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			version.Text = Properties.Resources.S_VERSION + App.ApplicationVersion;
		}

		/// <summary>
		/// OK Button Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			App.Log(LogLevel.Info, TAG, "[ButtonOK_Click]StartUp = " + CheckBoxStartup.IsChecked + " SaveDir = " + TBDownloadFolderPath.Text);

			Setting current = SettingUtils.GetSettings();
			// Editing a clone leaves the cached Setting unchanged until SetSettings compares the
			// two and swaps in the new one.
			Setting newSetting = (Setting)current.Clone();

			newSetting.DownloadFolderPath = TBDownloadFolderPath.Text;

			SettingUtils.SetSettings(newSetting);

			// IsChecked is bool?, and this cast throws if the check box is in its indeterminate
			// state.
			if ((bool)CheckBoxStartup.IsChecked)
			{
				RegisterStartUp();
			}
			else
			{
				RemoveStartUp();
			}

			DialogResult = true;
		}

		/// <summary>
		/// キャンセルボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			App.Log(LogLevel.Info, TAG, "[ButtonCancel_Click]Cancel.");
			DialogResult = false;
		}

		/// <summary>
		/// FolderSelectボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonFolderSelect_Click(object sender, RoutedEventArgs e)
		{
			App.Log(LogLevel.Info, TAG, "[ButtonFolderSelect_Click]Folder Select.");

			using (var dialog = new FolderBrowserDialog())
			{
				// Opens the dialog at the current text; the text box changes only when the user
				// confirms with OK.
				dialog.SelectedPath = TBDownloadFolderPath.Text;
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					App.Log(LogLevel.Info, TAG, "[ButtonFolderSelect_Click]Folder Select. Result OK");
					TBDownloadFolderPath.Text = dialog.SelectedPath;
				}
			}
		}

		/// <summary>
		/// スタートアップ起動登録
		/// </summary>
		private static void RegisterStartUp()
		{
			IWshRuntimeLibrary.IWshShortcut lnk = null;
			try
			{
				string startup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
				startup = Path.Combine(startup, STARTUP_FILENAME);
				string selfpath = App.ApplicationPath;

				// Creates the shell COM object from its CLSID and drives it late-bound through
				// dynamic. CreateShortcut returns a shortcut object that reaches disk only on
				// Save.
				dynamic wsh = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
				lnk = wsh.CreateShortcut(startup);
				lnk.TargetPath = selfpath;
				// Every launch from the Startup folder passes App.ARG_SILENT.
				lnk.Arguments = App.ARG_SILENT;
				lnk.WindowStyle = 7;	// 起動時は最小化表示
				lnk.WorkingDirectory = Directory.GetParent(selfpath).ToString();
				lnk.Description = "";
				lnk.Save();
			}
			catch (Exception ex)
			{
				// Failures go only to debug output, so OK still closes the dialog even when no
				// shortcut was made.
				Debug.WriteLine("RegisterStartUp(): " + ex.ToString());
			}
			finally 
			{
				try
				{
					// Releases the shortcut's COM reference even when creation failed partway.
					if (lnk != null)
						Marshal.ReleaseComObject(lnk);
				}
				catch(Exception ex)
				{
					Debug.WriteLine("RegisterStartUp() Marshal.ReleaseComObject exception: " + ex.ToString());
				}
			}
		}

		/// <summary>
		/// スタートアップ起動削除
		/// </summary>
		private void RemoveStartUp()
		{
			try
			{
				string startup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
				startup = Path.Combine(startup, STARTUP_FILENAME);
				// The delete is skipped when no shortcut exists, so unchecking then does nothing.
				if (File.Exists(startup))
				{
					File.Delete(startup);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("RemoveStartUp(): " + ex.ToString());
			}
		}

		/// <summary>
		/// 古いスタートアップ起動削除
		/// </summary>
		private static void RemoveOldStartUp()
		{
			try
			{
				string startup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
				startup = Path.Combine(startup, OLD_STARTUP_FILENAME);
				if (File.Exists(startup))
				{
					File.Delete(startup);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("RemoveOldStartUp(): " + ex.ToString());
			}
		}

		/// <summary>
		/// スタートアップ起動登録チェック
		/// </summary>
		/// <returns></returns>
		private bool IsStartUpRegistered()
		{
			try
			{
				// Any error while checking counts as not registered.
				string startup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
				startup = Path.Combine(startup, STARTUP_FILENAME);
				if (File.Exists(startup))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("IsStartUpRegistered(): " + ex.ToString());
			}
			return false;
		}

		/// <summary>
		/// 古いスタートアップ起動登録チェック
		/// </summary>
		/// <returns></returns>
		private static bool IsOldStartUpRegistered()
		{
			try
			{
				string startup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
				startup = Path.Combine(startup, OLD_STARTUP_FILENAME);
				if (File.Exists(startup))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("IsOldStartUpRegistered(): " + ex.ToString());
			}
			return false;
		}

		/// <summary>
		/// 古いスタートアップ起動登録があれば名前変更
		/// </summary>
		public static void RenameStartUp()
		{
			// Migrates only when the old-name shortcut exists, and then always writes the new one,
			// overwriting any shortcut already under the new name.
			if (IsOldStartUpRegistered())
			{
				RemoveOldStartUp();
				RegisterStartUp();
			}
		}
	}
}
