using System.Windows;

namespace SoftwareUpdateUtility
{
    /// <summary>
    /// Shows the logger's lines, and the new ones while it is open.
    /// </summary>
    public partial class LoggerWindow : Window
    {
        public LoggerWindow(Logger logger)
        {
            InitializeComponent();
            this.ListBoxLog.ItemsSource = logger.Lines;
        }
    }
}
