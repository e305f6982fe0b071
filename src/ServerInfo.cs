/*
 * Loads XML-serialized data into typed objects and compares filter definitions. ServerInfoBase has
 * generic helpers that deserialize a file into a caller's list or ref value. FilterInfo reads a
 * filter file of series, each holding product names, flattens those names, and compares filters
 * series by series. Every loader does nothing on a null path or missing file and writes any
 * exception to the console instead of throwing.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.IO;

namespace SoftwareUpdateUtility
{
	public class ServerInfoBase : ICloneable
	{
		public object Clone()
		{
			return MemberwiseClone();
		}


		/// <summary>
		/// Appends rather than replaces, so loading the same file twice duplicates its items. Items
		/// are added only after Deserialize returns, so a failed read adds nothing.
		/// </summary>
		public static void LoadFromFileAsList<T>(ref List<T> list, string strXmlPath)
		{
			// XmlからListを生成
			if (strXmlPath != null)
			{
				// Xmlファイルが存在する場合のみデータ取得
				if (File.Exists(strXmlPath))
				{
					FileStream fs = null;
					try
					{
						XmlSerializer serializer = new XmlSerializer(typeof(List<T>));

						fs = new FileStream(strXmlPath, FileMode.Open);
						List<T> works = (List<T>)serializer.Deserialize(fs);
						 
						foreach (T entity in works) 
						{
							list.Add(entity);
						}

					}
					catch (System.Exception e)
					{
						Console.WriteLine("LoadFromFileAsList<T>() exception: " + e.ToString());
					}
					finally
					{
						if (fs != null)
						{
							fs.Close();
							fs.Dispose();
						}
					}
				}
			}
		}


		/// <summary>
		/// Leaves value as it was when the path is null, the file is missing or deserialization
		/// throws.
		/// </summary>
		public static void LoadFromFile<T>(ref T value, string strXmlPath)
		{
			// XmlからListを生成
			if (strXmlPath != null)
			{
				// Xmlファイルが存在する場合のみデータ取得
				if (File.Exists(strXmlPath))
				{
					FileStream fs = null;
					try
					{
						XmlSerializer serializer = new XmlSerializer(typeof(T));

						fs = new FileStream(strXmlPath, FileMode.Open);
						value = (T)serializer.Deserialize(fs);

					}
					catch (System.Exception e)
					{
						Console.WriteLine("LoadFromFile<T>() exception: " + e.ToString());
					}
					finally
					{
						if (fs != null)
						{
							fs.Close();
							fs.Dispose();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Serialized with root element ArrayOfServerInfoSoftware, whose FilterInfo array element holds
	/// SeriesInfo items.
	/// </summary>
	[XmlRoot("ArrayOfServerInfoSoftware")]
	public class FilterInfo : ICloneable, IEquatable<FilterInfo>
	{
		private List<SeriesInfo> m_SeriesInfo = new List<SeriesInfo>();

		[XmlArray("FilterInfo")]
		[XmlArrayItem("SeriesInfo")]
		public List<SeriesInfo> SeriesInfo
		{
			get { return m_SeriesInfo; }
			set { m_SeriesInfo = value; }
		}

		/// <summary>
		/// XMLファイルを読んでFilterInfoオブジェクトを作る
		/// </summary>
		/// <param name="strXmlPath"></param>
		/// <returns></returns>
		public static FilterInfo LoadFromFile(string strXmlPath)
		{
			// Starts as an empty filter, so callers get a non-null result with no series when the
			// file is absent or unreadable.
			FilterInfo info = new FilterInfo();

			// XmlからListを生成
			if (strXmlPath != null)
			{
				// Xmlファイルが存在する場合のみデータ取得
				if (File.Exists(strXmlPath))
				{
					FileStream fs = null;
					try
					{
						XmlSerializer serializer = new XmlSerializer(typeof(FilterInfo));

						fs = new FileStream(strXmlPath, FileMode.Open);
						info = (FilterInfo)serializer.Deserialize(fs);

					}
					catch (System.Exception e)
					{
						Console.WriteLine("LoadFromFile() exception: " + e.ToString());
					}
					finally
					{
						if (fs != null)
						{
							fs.Close();
							fs.Dispose();
						}
					}
				}
			}
			return info;
		}

		public List<string> GetAllProductName()
		{
			List<string> result = new List<string>();

			foreach(SeriesInfo s in m_SeriesInfo)
			{
				// Appends every product name of each series in series order and keeps duplicates:
				// series A with [x, y] and B with [y] give [x, y, y].
				result.InsertRange(result.Count, s.p_szProductNames);
			}

			return result;
		}

		/// <summary>
		/// MemberwiseClone copies the list reference, so the clone and the original share one
		/// SeriesInfo list.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Order-sensitive: series must match pairwise at the same index. Two null lists count as
		/// equal, and one null list as unequal.
		/// </summary>
		public bool Equals(FilterInfo other)
		{
			if (other == null) 
				return false; 

			bool result = true;
			if (this.m_SeriesInfo != null && other.SeriesInfo != null)
			{
				if (m_SeriesInfo.Count == other.SeriesInfo.Count)
				{
					for (int i = 0; i < m_SeriesInfo.Count; i++)
					{
						if (!m_SeriesInfo[i].Equals(other.SeriesInfo[i]))
						{
							result = false;
							break;
						}						
					}
				}
				else
				{
					result = false;
				}
			}
			else if (this.m_SeriesInfo != null || other.SeriesInfo != null)
			{
				result = false;
			}

			return result;
		}
	}

	/// <summary>
	/// One named series and its product names.
	/// </summary>
	public class SeriesInfo : ICloneable, IEquatable<SeriesInfo>
	{
		private string m_szSeriesName = string.Empty;
		private List<string> m_szProductNames = new List<string>();

		public SeriesInfo()
		{ }

		public string p_szSeriesName
		{
			get { return m_szSeriesName; }
			set { m_szSeriesName = value; }
		}

		/// <summary>
		/// XmlElement writes each name as a repeated p_szProductName element with no wrapping array
		/// element.
		/// </summary>
		[XmlElement("p_szProductName")]
		public List<string> p_szProductNames
		{
			get { return m_szProductNames; }
			set { m_szProductNames = value; }
		}
		
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Equal when the series names match exactly and the product lists match element by element
		/// in the same order. A null list equals only another null list.
		/// </summary>
		public bool Equals(SeriesInfo other)
		{
			if (other == null) 
				return false; 

			bool result = true;
			if (m_szSeriesName.Equals(other.m_szSeriesName))
			{
				if (m_szProductNames != null && other.p_szProductNames != null)
				{
					if (m_szProductNames.Count == other.p_szProductNames.Count)
					{
						for (int i = 0; i < m_szProductNames.Count; i++)
						{
							if (!m_szProductNames[i].Equals(other.p_szProductNames[i]))
							{
								result = false;
								break;
							}
						}
					}
					else
					{
						result = false;
					}
				}
				else if (m_szProductNames != null || other.p_szProductNames != null)
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}

			return result;
		}
	}
}
