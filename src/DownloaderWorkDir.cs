/*
 * Computes the application's folder paths and creates, empties, removes and sets permissions on
 * them. The root and its "tmp" work subfolder live under the machine-wide CommonApplicationData
 * folder. The history and filter-setting paths both resolve to the same per-user ApplicationData
 * folder. InitDirectories creates the root and history folders, creates or empties the work
 * folder, and then adds access rules. RemoveDirectories deletes the work folder and then the root
 * folder. Failures in create, delete and permission steps are swallowed or only logged.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SoftwareUpdateUtility
{
    public class DownloaderWorkDir
    {
        /// <summary>
        /// The backslash makes this two nested folder levels beneath whichever special folder it is
        /// combined with.
        /// </summary>
        private const string APP_ROOT_FOLDER_NAME = "Vendor\\TouchDisplayDownloader";
        private const string TEMP_WORK_FOLDER_NAME = "tmp";

        /// <summary>
        /// Root path of application, downloaded software is stored here.
        /// </summary>
        public static string AppRootDirectory
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                return Path.Combine(path, APP_ROOT_FOLDER_NAME);
            }
        }

        /// <summary>
        /// Work directory of Downloader app.
        /// </summary>
        public static string WorkDirectory 
        { 
            get 
            {
                return Path.Combine(AppRootDirectory, TEMP_WORK_FOLDER_NAME);
            } 
        }

        /// <summary>
        /// Directory for download history info.
        /// </summary>
        public static string HistoryInfoDirectory
        {
            get
            {
                // Same value as FilterSettingDirectory, so history, private URL and filter setting
                // files all share one per-user folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APP_ROOT_FOLDER_NAME);
            }
        }

		/// <summary>
		/// Directory for filter setting
		/// </summary>
		public static string FilterSettingDirectory
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APP_ROOT_FOLDER_NAME);
			}
		}

        /// <summary>
        /// Remove working directories.
        /// </summary>
        public static void RemoveDirectories()
        {
            // Each delete is recursive and errors are ignored, so a missing or locked folder does
            // not stop the other deletion.
            string[] paths = new string[] { WorkDirectory, AppRootDirectory };

            foreach (var p in paths)
            {
                try
                {
                    Directory.Delete(p, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// InitDirectories
        /// </summary>
        public static void InitDirectories()
        {
            string[] createPaths = new string[] { AppRootDirectory, HistoryInfoDirectory };

            foreach (var p in createPaths)
            {
                CreateDirectory(p);
            }

            // The work folder is emptied on each start, but the root and history folders are only
            // created and keep their contents.
            string[] cleanOrCreatePaths = new string[] { WorkDirectory };

            foreach (var p in cleanOrCreatePaths)
            {
                CreateOrCleanDirectory(p);
            }

			// Access rules are added after the folders are created, so the target paths exist when
			// this runs.
			SetAccessControlToDirectory(AppRootDirectory);
			SetAccessControlToDirectory(HistoryInfoDirectory);
        }

        /// <summary>
        /// Create a directory.
        /// </summary> 
        private static void CreateDirectory(string path)
        {
            // Creation errors are ignored, so later file access in a folder that could not be
            // created fails at that point instead.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch { }
            }
        }

        /// <summary>
        /// Craete or clean a directory.
        /// </summary>
        private static void CreateOrCleanDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                // An existing work folder is kept and only its files are deleted.
                DeleteTemporaryFiles(path);
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch { }
            }
        }

        /// <summary>
        /// Delete temporary files in given directory.
        /// </summary>
        /// <param name="dirpath"></param>
        private static void DeleteTemporaryFiles(string dirpath)
        {
            // Directory.GetFiles lists only files directly in the folder, so subfolders and their
            // contents are left alone; each delete failure is skipped so one locked file does not
            // stop the rest.
            string[] files = Directory.GetFiles(dirpath);
            foreach (var f in files)
            {
                try
                {
                    File.Delete(f);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// SetAccessControlToDirectory
        /// </summary> 
        public static void SetAccessControlToDirectory(string path)
        {
			try
			{
				// The rules are applied to the parent of the given path, not the path itself: for
				// AppRootDirectory that is the "Vendor" folder above TouchDisplayDownloader.
				var dirInfo = new DirectoryInfo(path).Parent;
				// Rules are collected on this in-memory security object and take effect only when
				// SetAccessControl writes it back.
				var dirSecurity = dirInfo.GetAccessControl();

				// Add full control rule for system
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("SYSTEM"), FileSystemRights.FullControl, AccessControlType.Allow));
				// Each account gets a pair of rules: the first applies to the folder itself, and
				// this InheritOnly one with container and object inheritance applies only to
				// subfolders and files beneath it.
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("SYSTEM"), FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, 
					PropagationFlags.InheritOnly, AccessControlType.Allow));

				// Add full control rule for administrators
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("Administrators"), FileSystemRights.FullControl, AccessControlType.Allow));
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("Administrators"), FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.InheritOnly, AccessControlType.Allow));

				// Add full control rule for power users
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("Power Users"), FileSystemRights.FullControl, AccessControlType.Allow));
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("Power Users"), FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.InheritOnly, AccessControlType.Allow));

				// Add read rule for users
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("Users"), FileSystemRights.ReadAndExecute, AccessControlType.Allow));
				// Users receive only ReadAndExecute, while SYSTEM, Administrators and Power Users
				// receive FullControl.
				dirSecurity.AddAccessRule(new FileSystemAccessRule(
					new NTAccount("Users"), FileSystemRights.ReadAndExecute,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.InheritOnly, AccessControlType.Allow));

				// Set changed security file to directory.
				dirInfo.SetAccessControl(dirSecurity);

			}
			catch (Exception e)
			{
				// Only SetAccessControl changes the folder, so any exception, whether it comes
				// from reading, building or writing the rules, leaves the permissions unchanged,
				// and it is only logged at error level.
				App.Log(LogLevel.Error, "Dir", "Exception occured in Set Access Control:" + e.Message);
			}
            return;
        }
    }
}
