/*
 * Holds server-wide information: the server URL, the update date as text, and a ServerMessage with
 * a start date, an end date and one message text per language. All values are strings, with no
 * parsing here. ServerMessage starts every property empty. ServerInfoSystem starts with its own
 * ServerMessage, so p_CMessage is not null unless a caller sets it to null.
 */
using System.Xml.Serialization;

namespace SoftwareUpdateUtility
{
    public class ServerMessage
    {
        /// <summary>
        /// Start and end dates are kept as raw strings.
        /// </summary>
        public string p_szStartDate { get; set; }
        public string p_szEndDate { get; set; }
        /// <summary>
        /// One text per Language member other than Unknown; for example Zh maps to p_szZh_CN and Tw
        /// to p_szZh_TW.
        /// </summary>
        public string p_szJa_JP { get; set; }
        public string p_szEn_US { get; set; }
        public string p_szZh_CN { get; set; }
        public string p_szRu_RU { get; set; }
        public string p_szEs_ES { get; set; }
        public string p_szFr_FR { get; set; }
        public string p_szDe_DE { get; set; }
        public string p_szIt_IT { get; set; }
        public string p_szNl_NL { get; set; }
        public string p_szPt_BR { get; set; }
        public string p_szZh_TW { get; set; }

        public ServerMessage()
        {
            p_szStartDate = string.Empty;
            p_szEndDate = string.Empty;
            p_szJa_JP = string.Empty;
            p_szEn_US = string.Empty;
            p_szZh_CN = string.Empty;
            p_szRu_RU = string.Empty;
            p_szEs_ES = string.Empty;
            p_szFr_FR = string.Empty;
            p_szDe_DE = string.Empty;
            p_szIt_IT = string.Empty;
            p_szNl_NL = string.Empty;
            p_szPt_BR = string.Empty;
            p_szZh_TW = string.Empty;
        }
    }

    public class ServerInfoSystem : ServerInfoBase
    {
        private string      m_szServerUrl = string.Empty;
        private string      m_szUpdateDate = string.Empty;
        /// <summary>
        /// Default message, so callers reading p_CMessage on a new object get empty strings.
        /// </summary>
        private ServerMessage   m_cMessage = new ServerMessage();

        public ServerInfoSystem() { }
        /// <summary>
        /// This constructor keeps the default empty message.
        /// </summary>
        public ServerInfoSystem(string szServerUrl, string szUpdateDate)
        {
            m_szServerUrl = szServerUrl;
            m_szUpdateDate = szUpdateDate;
        }

        public string p_szServerUrl
        {
            get { return m_szServerUrl; }      set { m_szServerUrl = value; }
        }

        public string p_szUpdateDate
        {
            get { return m_szUpdateDate; }      set { m_szUpdateDate = value; }
        }

        public ServerMessage p_CMessage
        {
            get { return m_cMessage; }      set { m_cMessage = value; }
        }

    }
}
