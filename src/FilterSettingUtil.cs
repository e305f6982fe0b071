/*
 * Caches the single FilterSetting in a static field guarded by a lock. It loads the setting lazily
 * from an XML file in the per-user settings folder and hands out clones. Callers edit their own
 * copy and pass it to UpdateFilterSetting, which stores a fresh clone and rewrites the file.
 * Reading falls back to a default FilterSetting when the file is missing or unreadable.
 */
using System.IO;
using System.Xml.Serialization;

namespace SoftwareUpdateUtility
{
	public class FilterSettingUtil
	{
        /// <summary>
        /// Serialises lazy loading, reading and updating of the cached setting across threads.
        /// </summary>
        private static readonly object FilterSettingLock = new object();
        
		/// <summary>
		/// Stays null until the first read or update loads it from file.
		/// </summary>
		private static FilterSetting CurrentFilterSetting = null;

        /// <summary>
        /// Gets all of filtersetting.
        /// </summary>
        public static FilterSetting GetFilterSetting()
        {
			lock (FilterSettingLock)
            {
				// Loading inside the lock means only one thread reads the file, and others wait
				// for the filled cache.
				if(CurrentFilterSetting == null)
				{
					GetFilterSettingFromFile();
				}
                // A clone is returned so caller edits do not change the cache until they are
                // passed to UpdateFilterSetting.
                return (FilterSetting)CurrentFilterSetting.Clone();
            }
        }

        /// <summary>
		/// Updates the filtersetting with specifed filtersetting.
        /// </summary>
        /// <param name="setting"></param>
		public static void UpdateFilterSetting(FilterSetting setting)
        {
            // A null setting is ignored and neither the cache nor the file changes.
            if (setting == null) return;

            lock (FilterSettingLock)
            {
				// Cloning on the way in stops the caller from changing the cache through the
				// object it keeps.
				CurrentFilterSetting = (FilterSetting)setting.Clone();
				System.Console.WriteLine("UpdateHistoryInfo() info was updated, write as XML file");
				// The cache is replaced before writing, so if writing throws, the exception
				// reaches the caller while memory already holds the new setting.
				WriteFitlerSettingToFile();
            }
        }

        /// <summary>
        /// Get fitlersetting from file.
        /// </summary>
		private static void GetFilterSettingFromFile()
        {
			 System.Console.WriteLine("GetFilterSEttingFromFile() called");
			 // The default is assigned first so a missing or unreadable file still leaves a
			 // usable, all-checked setting.
			 CurrentFilterSetting = new FilterSetting();

             string path = GetFilterSettingFilePath();

             if (path != null && File.Exists(path))
             {
                 FileStream s = null;
                 try
                 {
                     var serializer = new XmlSerializer(typeof(FilterSetting));
                     s = new FileStream(path, FileMode.Open);

                     // On a deserialization error the exception is printed and the default
                     // assigned above is kept.
                     CurrentFilterSetting = (FilterSetting)serializer.Deserialize(s);
                 }
                 catch (System.Exception e)
                 {
                     System.Console.WriteLine("GetFilterSEttingFromFile() exception: " + e.ToString());
                 }
                 finally
                 {
                     if (s != null)
                     {
                         s.Close();
                         s.Dispose();
                     }
                 }
             }
		}

        /// <summary>
		/// Write filtersetting in current setting
        /// </summary>
        private static void WriteFitlerSettingToFile()
		{
			 string path = GetFilterSettingFilePath();

             if (path != null)
             {
                 FileStream s = null;

                 try
                 {
                     var serializer = new XmlSerializer(typeof(FilterSetting));
                     // FileMode.Create overwrites any existing file, so the file always holds just
                     // the latest setting.
                     s = new FileStream(path, FileMode.Create);

					 serializer.Serialize(s, CurrentFilterSetting);
                 }
                 finally
                 {
                     if (s != null)
                     {
                         s.Close();
                         s.Dispose();
                     }
                 }
             }
		}

        /// <summary>
		/// Gets  the filtersetting path.
        /// </summary>
		private static string GetFilterSettingFilePath()
		{
            try
            {
				// Path combination errors give null, which makes reading fall back to defaults and
				// makes writing do nothing.
				string path = Path.Combine(DownloaderWorkDir.FilterSettingDirectory, Common.szFilterSettingXMLFileName);
				System.Console.WriteLine("GetFilterInfoFilePath() path: " + path);

                return path;
            }
            catch
            {
                return null;
            }
		}
	}
}
