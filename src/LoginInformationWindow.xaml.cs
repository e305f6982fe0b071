/*
 * Dialog for the secure server's login: OK copies the text box and the password box into
 * strUserName and strPassword, then sets DialogResult true, which closes the window; Cancel only
 * sets it false, so both properties stay null.
 */
using System.Windows;

namespace SoftwareUpdateUtility
{
    /// <summary>
    /// Asks for the user name and password of the secure download server.
    /// </summary>
    public partial class LoginInformationWindow : Window
    {
        public string strUserName { get; private set; }
        public string strPassword { get; private set; }

        public LoginInformationWindow()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            strUserName = TBUserName.Text;
            strPassword = PBPassword.Password;
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
