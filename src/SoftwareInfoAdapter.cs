/*
 * View-model row that shows one ServerInfoSoftware in a bound list. Name, DownloadedVersion,
 * LatestVersion, Check and Status raise PropertyChanged on every set, even when the value is
 * unchanged, so bound controls refresh. UiIndex and Info are plain properties and raise nothing.
 * The constructor goes through the setters, but no handler can be attached yet, so nothing is
 * raised then.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace SoftwareUpdateUtility
{
    public class SoftwareInfoAdapter : INotifyPropertyChanged
    {
        private string m_Name;
        private string m_DownloadedVersion;
        private string m_LatestVersion;
        private bool m_Check;
        private string m_Status;

        public SoftwareInfoAdapter(int uiIndex, string name, string vDL, string vLatest, bool check, string status, ServerInfoSoftware info)
        {
            this.UiIndex = uiIndex;
            this.Name = name;
            this.DownloadedVersion = vDL;
            this.LatestVersion = vLatest;
            this.Check = check;
            this.Status = status;
            this.Info = info;
        }

        /// <summary>
        /// Raises no change event, so a change made after binding does not reach the UI.
        /// </summary>
        public int UiIndex { get; set; }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public string DownloadedVersion
        {
            get { return m_DownloadedVersion; }
            set { m_DownloadedVersion = value; OnPropertyChanged("DownloadedVersion"); }
        }

        public string LatestVersion
        {
            get { return m_LatestVersion; }
            set { m_LatestVersion = value; OnPropertyChanged("LatestVersion"); }
        }

        public bool Check
        {
            get { return m_Check; }
            set { m_Check = value; OnPropertyChanged("Check"); }
        }

        public string Status
        {
            get { return m_Status; }
            set { m_Status = value; OnPropertyChanged("Status"); }
        }

        public ServerInfoSoftware Info { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string info)
        {
            // With no subscribers the event is null and the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
