/*
 * Shows a message passed in at construction: the constructor stores it and the Loaded handler
 * copies it into the TB text block.
 */
using System.Windows;
using System.Windows.Controls;

namespace SoftwareUpdateUtility
{
	/// <summary>
	/// ProgressWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class ProgressWindow : Window
	{
		private string m_msg = string.Empty;

		public ProgressWindow(string msg)
		{
			m_msg = msg;
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			TB.Text = m_msg;
		}
	}
}
