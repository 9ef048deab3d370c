using System.Net;
using System.Windows;

namespace WifiLocator
{
    /// <summary>
    /// Interaction logic for SettingWindow.xaml: the IP address and port the server listens on.
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the IP field, and the port field from the owner, which must be set first.
        /// </summary>
        public void setInputIP(IPAddress ip)
        {
            inputIP.Text = ip.ToString();
            inputPort.Text = ((MainWindow)Owner).port.ToString();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            IPAddress ip;
            int port;
            if (!IPAddress.TryParse(inputIP.Text, out ip))
            {
                MainWindow.showAlert("Chyba nastavení", "Neplatná IP adresa: " + inputIP.Text);
                return;
            }
            if (!int.TryParse(inputPort.Text, out port) || port <= IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
            {
                MainWindow.showAlert("Chyba nastavení", "Neplatný port: " + inputPort.Text);
                return;
            }

            MainWindow owner = (MainWindow)Owner;
            owner.setIP(ip);
            owner.setPort(port);
            owner.restartServer();
            Close();
        }
    }
}
