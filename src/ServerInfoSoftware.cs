/*
 * Holds one downloadable software entry as the server describes it, in a form XmlSerializer can
 * read and write through the public p_ properties. Every field starts as an empty string, so an
 * entry deserialized without some elements holds "" rather than null. The file size is stored as
 * text. The long constructor converts it from a number, and FileSize parses it back on each read.
 */
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;

namespace SoftwareUpdateUtility
{
    public class ServerInfoSoftware : ServerInfoBase
    {
        private string          m_szAppTag = string.Empty;
        private string          m_szDisplayName = string.Empty;
        private string          m_szDescription = string.Empty;
        private string          m_szVersionNumber = string.Empty;
        private string          m_szDownloadUrl = string.Empty;
        /// <summary>
        /// Holds the size as text; FileSize turns it into a number.
        /// </summary>
        private string          m_dwFileSize = string.Empty;
        private string          m_szMD5 = string.Empty;
        private string          m_szProduct = string.Empty;

        /// <summary>
        /// Parameterless constructor required by XmlSerializer.
        /// </summary>
        public ServerInfoSoftware() { }
        public ServerInfoSoftware(string szAppTag, string szDisplayName, string szDescription, string szVersionNumber,
            string szDownloadUrl, long dwFileSize, string szMD5, string szProduct)
        {
            m_szAppTag = szAppTag;
            m_szDisplayName = szDisplayName;
            m_szDescription = szDescription;
            m_szVersionNumber = szVersionNumber;
            m_szDownloadUrl = szDownloadUrl;
            // The size is kept as its decimal text, e.g. 1048576 becomes "1048576".
            m_dwFileSize = dwFileSize.ToString();
            m_szMD5 = szMD5;
            m_szProduct = szProduct;
        }

        public string p_szAppTag
        {
            get { return m_szAppTag; }      set { m_szAppTag = value; }
        }

        public string p_szDisplayName
        {
            get { return m_szDisplayName; }      set { m_szDisplayName = value; }
        }

        public string p_szDescription
        {
            get { return m_szDescription; }      set { m_szDescription = value; }
        }

        public string p_szVersionNumber
        {
            get { return m_szVersionNumber; }      set { m_szVersionNumber = value; }
        }

        public string p_szDownloadUrl
        {
            get { return m_szDownloadUrl; }      set { m_szDownloadUrl = value; }
        }

        public string p_dwFileSize
        {
            get { return m_dwFileSize; }      set { m_dwFileSize = value; }
        }

        public string p_szMD5
        {
            get { return m_szMD5; }      set { m_szMD5 = value; }
        }

        public string p_szProduct
        {
            get { return m_szProduct; }      set { m_szProduct = value; }
        }


        /// <summary>
        /// XmlIgnore keeps this derived, read-only value out of the XML; p_dwFileSize carries the
        /// size there.
        /// </summary>
        [XmlIgnore]
        public long FileSize
        {
            get
            {
                long     lFileSize = 0;
                try 
                { 
                    // TryParse leaves 0 on failure, e.g. "" or "12MB" gives 0, while "-5" parses
                    // to -5.
                    long.TryParse(m_dwFileSize, out lFileSize); 
                }
                catch 
                { 
                }

                return  lFileSize;
            }
        }
    }
}
