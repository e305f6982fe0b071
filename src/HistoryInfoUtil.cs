/*
 * Caches the download history list in a static field, loaded lazily from an XML file in the
 * per-user history folder, and guards it with a lock. UpdateHistoryInfo matches the new record to
 * existing ones by app tag. A matching record is replaced when the version comparison says the new
 * record is the same, newer or cannot be compared. A record with a new tag is appended. The file
 * is rewritten only when the list changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SoftwareUpdateUtility
{
    public class HistoryInfoUtil
    {
        private static List<HistoryInfo> CurrentHistroyInfoList = null;

        /// <summary>
        /// Serialises lazy loading and updates of the cached list.
        /// </summary>
        private static readonly object HistoryInfoLock = new Object();

        /// <summary>
        /// Gets all of histry info.
        /// </summary>
        public static List<HistoryInfo> GetHistoryInfo()
        {
            lock (HistoryInfoLock)
            {
				if(CurrentHistroyInfoList == null)
                {
                    GetHistoryInfoFromFile();
                }
				
                // Returns the cached list object itself, so callers see later updates and any
                // change they make alters the cache directly.
                return CurrentHistroyInfoList;
            }
        }

        /// <summary>
        /// Updates the history info with specifed HistoryInfo.
        /// </summary>
        /// <param name="info"></param>
        public static void UpdateHistoryInfo(HistoryInfo info)
        {
            bool hadAlreadyDownloaded = false;
            bool updated = false;

			// A null info throws here, before the lock is taken.
			System.Console.WriteLine("UpdateHistoryInfo() called for" + info.p_szAppTag);

            lock (HistoryInfoLock)
            {
				if(CurrentHistroyInfoList == null)
				{
					GetHistoryInfoFromFile();
				}

				System.Console.WriteLine("UpdateHistoryInfo() current count: " + CurrentHistroyInfoList.Count);

                // Iterates a copy because removing from and adding to CurrentHistroyInfoList while
                // enumerating it would throw InvalidOperationException.
                List<HistoryInfo> copyList = new List<HistoryInfo>();
                foreach (HistoryInfo l in CurrentHistroyInfoList)
                {
                    copyList.Add(l);
                }

                foreach (HistoryInfo l in copyList)
                {
                    // Tags are compared with case-sensitive ordinal equality, so "App" and "app"
                    // count as different applications.
                    if (info.p_szAppTag.Equals(l.p_szAppTag))
                    {
                        System.Console.WriteLine("UpdateHistoryInfo() " + info.p_szAppTag + " had already been downloaded");
                        hadAlreadyDownloaded = true;

                        // Compares the stored version with the new one; only Same, Newer and
                        // CompareError fall through to replacement, while any other result skips
                        // this record and leaves it in place.
                        eVersionCompareResult res = Common.GetUpdatedVersionCompResult(l.p_szVersionNumber, info.p_szVersionNumber);
                        switch (res)
                        {
                            // Update info for a same or newer version, or when versions cannot be compared
                            case eVersionCompareResult.Same:
                            case eVersionCompareResult.Newer:
                            case eVersionCompareResult.CompareError:
                                break;

                            default:
                                continue;
                        }

                        // Remove then Add moves the replaced record to the end of the list; Remove
                        // matches by reference because HistoryInfo does not override Equals.
                        CurrentHistroyInfoList.Remove(l);
                        CurrentHistroyInfoList.Add(info);
                        updated = true;
                    }
                }

                // A tag that matched but was not replaced leaves updated false, so nothing is
                // written.
                if (!hadAlreadyDownloaded)
                {
                    System.Console.WriteLine("UpdateHistoryInfo() " + info.p_szAppTag + "was newly downloaded");
                    CurrentHistroyInfoList.Add(info);
                    updated = true;
                }

                if (updated)
                {
                    System.Console.WriteLine("UpdateHistoryInfo() info was updated, write as XML file");
                    WriteHistoryInfoToFile();
                }
            }
        }

        /// <summary>
        /// Get downloaded history info from file.
        /// </summary>
        private static void GetHistoryInfoFromFile()
        {
			System.Console.WriteLine("GetHistoryInfoFromFile() called");
            // Starting with an empty list means a missing or unreadable file yields an empty
            // history instead of null.
            CurrentHistroyInfoList = new List<HistoryInfo>();

            string path = GetHistoryInfoFilePath();

            if (path != null && File.Exists(path))
            {
                FileStream s = null;
                try
                {
                    var serializer = new XmlSerializer(typeof(List<HistoryInfo>));
                    s = new FileStream(path, FileMode.Open);

                    // On a deserialization error the exception is printed and the list stays
                    // empty.
                    List<HistoryInfo> loaded = (List<HistoryInfo>)serializer.Deserialize(s);

                    foreach (HistoryInfo l in loaded)
                    {
                        CurrentHistroyInfoList.Add(l);
                    }
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine("GetHistoryInfoFromFile() exception: " + e.ToString());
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
			
			System.Console.WriteLine("HistoryInfo Count: " + CurrentHistroyInfoList.Count);
        }

        /// <summary>
        /// Write downloaded history info in current history info list/
        /// </summary>
        private static void WriteHistoryInfoToFile()
        {
            string path = GetHistoryInfoFilePath();

            if (path != null)
            {
                FileStream s = null;

                try
                {
                    var serializer = new XmlSerializer(typeof(List<HistoryInfo>));
                    // FileMode.Create overwrites the whole file; write errors propagate to
                    // UpdateHistoryInfo after the in-memory list has already changed.
                    s = new FileStream(path, FileMode.Create);

                    serializer.Serialize(s, CurrentHistroyInfoList);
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
        /// Gets histry info path.
        /// </summary>
        /// <returns></returns>
        private static string GetHistoryInfoFilePath()
        {
            try
            {
                string path = Path.Combine(DownloaderWorkDir.HistoryInfoDirectory, Common.szHistoryInfoXMLFileName);
				System.Console.WriteLine("GetHistoryInfoFilePath() path: " + path);

                return path;
            }
            catch
            {
                return null;
            }
        }
    }
}
