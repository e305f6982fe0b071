/*
 * Works out the download server address for the configured location and builds the request URIs
 * for the system info XML and the software info XML. A location setting string is matched against
 * a static table of short setting values. Any value that does not match falls back to US. Before
 * the built-in table is used, GetServerUrl checks a private URL list read from an XML file in the
 * per-user history folder, and a non-empty entry there wins. GetUriForRequestServerInfo joins the
 * resolved base with the system info file name. GetUriForRequestSoftwareInfo joins a
 * caller-supplied base with a date folder, a culture folder and the software info file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SoftwareUpdateUtility
{
    public class DownloaderURLManager
    {
        /// <summary>
        /// Shared by every instance because it is static; each construction appends eight more
        /// entries, and since every lookup returns the first match, the earliest entries decide the
        /// result.
        /// </summary>
        private static List<LocationConfig> m_locConfig = new List<LocationConfig>();

        /// <summary>
        /// Built-in base addresses per region; each ends with "/" so a relative file name is
        /// appended rather than replacing the last path segment.
        /// </summary>
        public const string szServerUrlJapan = "https://www.vendor.example/business/lcd-display/support/download/tdd/Japan/";
		public const string szServerUrlUS = "https://www.vendor.example/business/lcd-display/support/download/tdd/US/";
		public const string szServerUrlChina = "https://www.vendor.example/business/lcd-display/support/download/tdd/China/";

        public const string szServerUrlEurope = "https://fwdl01.vendor-eu.example/fwdl/idp/tdd/Europe/";
        public const string szServerUrlAustralia = "https://www.vendor.example/business/lcd-display/support/download/tdd/Australia/";
        public const string szServerUrlAsia = "https://www.vendor.example/business/lcd-display/support/download/tdd/Asia/";
        public const string szServerUrlMEA = "https://fwdl01.vendor-eu.example/fwdl/idp/tdd/MiddleEastAndAfrica/";
        public const string szServerUrlHongKong = "https://www.vendor.example/business/lcd-display/support/download/tdd/HongKong/";

        /// <summary>
        /// Tag passed to App.Log for every log line from this class.
        /// </summary>
        private const string TAG = "DLman";

        /// <summary>
        /// Constructor
        /// </summary> 
        public DownloaderURLManager()
        {
            // The table must be filled before any lookup, which is why it is done in the
            // constructor; the lookup methods are instance methods and only run after it.
            InitializeLocationConfig();
        }


        /// <summary>
        /// InitializeLocationConfig
        /// </summary> 
        private void InitializeLocationConfig()
        {
            // Setting values are stored in lowercase because GetLocationType lowercases its input
            // before comparing.
            m_locConfig.Add(new LocationConfig(LocationType.Japan, szServerUrlJapan, "jp"));
            m_locConfig.Add(new LocationConfig(LocationType.US, szServerUrlUS, "us"));
            m_locConfig.Add(new LocationConfig(LocationType.China, szServerUrlChina, "cn"));

            m_locConfig.Add(new LocationConfig(LocationType.Europe, szServerUrlEurope, "eu"));
            m_locConfig.Add(new LocationConfig(LocationType.Australia, szServerUrlAustralia, "au"));

            m_locConfig.Add(new LocationConfig(LocationType.Asia, szServerUrlAsia, "asia"));
            m_locConfig.Add(new LocationConfig(LocationType.MiddleEastAndAfrica, szServerUrlMEA, "mea"));
            m_locConfig.Add(new LocationConfig(LocationType.HongKong, szServerUrlHongKong, "hk"));
        }

        /// <summary>
        /// GetLocationType
        /// </summary>
		/// <param name="location">regist value for location</param> 
        private LocationType GetLocationType(string location)
        {
			// Lowercasing makes the match case-insensitive, so "JP" and "jp" both map to Japan; a
			// null location would throw here.
			string lowCaseLocation = location.ToLower();

            foreach (var l in m_locConfig)
            {
                if (l.RegValue.Equals(lowCaseLocation))
                    return l.Location;
            }

            // An unrecognised value such as "fr" returns US, so the caller always gets a location
            // that exists in the table.
            return LocationType.US;
        }

        /// <summary>
        /// GetServerUrl
        /// </summary>
		/// <param name="location">regist value for location</param> 
        private string GetServerUrl(string location)
        {
            // Resolution order: map the setting to a LocationType, prefer a private URL for that
            // type, otherwise take the built-in URL for the same type.
            LocationType type = GetLocationType(location);
            
            App.Log(LogLevel.Info, TAG, "[GetServerUrl] called. location: " + type.ToString());

            // 1. return private url if exists
            string url = GetPrivateUrl(type);

            // An entry with an empty Url in the private file is treated the same as no entry.
            if (url != null && url.Length > 0)
            {
                App.Log(LogLevel.Info, TAG, "[GetServerUrl] Use private URL: " + url);
                return url;
            }

            // 2. return server url
            App.Log(LogLevel.Info, TAG, "[GetServerUrl] Private URL is invalid");
            App.Log(LogLevel.Info, TAG, "[GetServerUrl] Private URL not available");

            // GetLocationType only returns types present in the table, so this search finds the
            // built-in URL for that location.
            foreach (var loc in m_locConfig)
            {
                if (loc.Location.Equals(type))
                    return loc.Url;
            }

            return string.Empty;
        }

        /// <summary>
        /// GetUriForRequestServerInfo
        /// </summary> 
        internal Uri GetUriForRequestServerInfo()
        {
            // The location setting drives the base address; the result is null when no usable URL
            // is found or the URL cannot be parsed.
            string locationType = SettingUtils.GetLocationSetting();
            string url = GetServerUrl(locationType);

            if (url == null || url.Length == 0)
            {
                App.Log(LogLevel.Info, TAG, "[GetUriForRequestServerInfo] Error. return null.");
                return null;
            }

            try
            {
                // Appends a missing trailing slash, because new Uri(base, relative) replaces the
                // last segment of a base without one: ".../tdd/US" plus a file name would give
                // ".../tdd/" plus the file name.
                string end = url.Substring(url.Length - 1);
                if (!end.Equals("/"))
                {
                    url += "/";
                }

                // A malformed base, for example from the private URL file, throws
                // UriFormatException here, which the catch turns into null.
                var baseUrl = new Uri(url);
                string requestUrl = Common.szSystemInfoXMLFileName;

                var requestUri = new Uri(baseUrl, requestUrl);

                Console.WriteLine("GetUriForRequestServerInfo() URI: " + requestUri.ToString());
                return requestUri;
            }
            catch (Exception)
            {
                Console.WriteLine("GetUriForRequestServerInfo() URI: null");
                return null;
            }
        }

        /// <summary>
        /// GetUriForRequestSoftwareInfo
        /// </summary> 
        internal Uri GetUriForRequestSoftwareInfo(string url, string date)
        {
            // Both the base URL and the date folder are required; either being null or empty gives
            // null without building anything.
            if (url == null || url.Length == 0 || date == null || date.Length == 0)
            {
                Console.WriteLine("GetUriForRequestSoftwareInfo() URI: null");
                return null;
            }

            try
            {
                string end = url.Substring(url.Length - 1);
                if (!end.Equals("/"))
                {
                    url += "/";
                }

                var baseUrl = new Uri(url);

				// The folder comes from the language setting through CultureResources, so with
				// date D and culture folder F the result is base/D/F/ followed by the software
				// info file name.
				string language = SettingUtils.GetLanguageSetting();
				string folder = CultureResources.GetCultureName(language);

                string requestUrl = date + "/" + folder + "/" + Common.szSoftwareInfoXMLFileName;

                var requestUri = new Uri(baseUrl, requestUrl);
                System.Console.WriteLine("URI for SoftwareInfo: " + requestUri.ToString());
                return requestUri;
            }
            catch (Exception)
            {
                Console.WriteLine("GetUriForRequestSoftwareInfo() URI: null");
                return null;
            }
        }

        /// <summary>
        /// GetPrivateUrl
        /// </summary> 
        private string GetPrivateUrl(LocationType type)
        {
            // Returns the private URL for the given location, or null when the file is missing,
            // cannot be read or has no entry for that location.
            App.Log(LogLevel.Info, TAG, "[GetPrivateUrl] start");

			List<LocationUrl> list = new List<LocationUrl>();
			
			// 1. Load private url info file
            string filePath = GetPrivateUrlInfoFilePath();
            
            // A missing file returns null straight away, without reading anything.
            if (filePath != null && File.Exists(filePath))
            {
				FileStream s = null;
				try
				{
					var serializer = new XmlSerializer(typeof(List<LocationUrl>));
					s = new FileStream(filePath, FileMode.Open);

					// If deserialization fails the exception is only logged; the list stays empty
					// and the search below falls through to null.
					list = (List<LocationUrl>)serializer.Deserialize(s);
				}
				catch (Exception e)
				{
					App.Log(LogLevel.Info, TAG, "[GetPrivateUrl] exception: " + e.ToString());
				}
				finally
				{
					if (s != null)
					{
						// Runs on both success and failure so the file handle is released before
						// the list is searched.
						s.Close();
						s.Dispose();
					}
				}
			}
			else
			{
				App.Log(LogLevel.Info, TAG, "[GetPrivateUrl] no private url file");
				return null; // return null : no private url, other case = error
			}

			// 2. find specified location type in private url info
			foreach (var l in list)
			{
				// The first entry for the location wins; later duplicates in the file are ignored.
				if (l.Location.Equals(type))
				{
					System.Console.WriteLine("GetPrivateUrl() Return URL for " + type.ToString() + " - " + l.Url);
					return l.Url;
				}
			}

			// 3. return null
			return null;
		}

        /// <summary>
        /// GetPrivateUrlInfoFilePath
        /// </summary> 
        private static string GetPrivateUrlInfoFilePath()
        {
			// Uses the per-user ApplicationData history folder, so each Windows user has a
			// separate private URL file.
			try
			{
                // Note: get path from history info dir, so that it is private for users.
				string path = Path.Combine(DownloaderWorkDir.HistoryInfoDirectory, Common.szPrivateUrlXMLFileName);
				string str = "GetPrivateUrlInfoFilePath() path: " + path;
				Console.WriteLine(str);
				App.Log(LogLevel.Info, TAG, str);

				return path;
			}
			catch
			{
				return null;
			}
		}
    }
}
