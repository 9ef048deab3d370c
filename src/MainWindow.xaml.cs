/*
 * Main WPF window that starts a background Server thread on the host's first IPv4 address and a
 * port, and keeps the UI current with two DispatcherTimers. One timer refreshes the clock labels
 * every second. The other, every 100 ms, rebuilds the client list from the server's Clients and
 * redraws the loaded Map. The map comes from a .map file picked in an open dialog. Mouse handlers
 * over the map feed the pointer position that the redraw tick turns into map coordinates in the
 * status bar. Menu handlers switch a dark or light colour set and open child windows, and closing
 * the window stops the server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;

using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Threading;
using WifiLocator.Properties;

namespace WifiLocator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null until the first map file is opened; display checks for null before using it,
        /// and later opens reuse this instance through loadMap.
        /// </summary>
        public Map map;

        /// <summary>
        /// IPAddress.Any is kept only when the DNS lookup in the constructor finds no IPv4 address.
        /// </summary>
        public IPAddress ip = IPAddress.Any;
        public int port = 1100;
        /// <summary>
        /// Written by the mouse handlers on the UI thread and read by the 100 ms display tick;
        /// while false, display leaves the status label alone.
        /// </summary>
        public bool showMousePosition = false;
        public System.Windows.Point MousePosition = new System.Windows.Point(0, 0);

        /// <summary>
        /// Replaced by restartServer; its Clients list is shared with the server thread, so reads
        /// must lock on it as display does.
        /// </summary>
        private Server server;

        /// <summary>
        /// Started as a background thread, so it does not keep the process alive once the window is
        /// gone.
        /// </summary>
        private Thread serverThread;

        public MainWindow() 
        {
            InitializeComponent();

            // Fills the clock labels at once instead of leaving them empty until the first
            // one-second tick.
            updateTime();

            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnWindowClosing);


            /* Every One Second time update */
            DispatcherTimer dispatcherTimerTime = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
            {
                updateTime();
            }, this.Dispatcher);

            /* Every 100 ms information update */
            DispatcherTimer dispatcherTimerDisplay = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, delegate
            {
                display();
            }, this.Dispatcher);


            // Takes the first InterNetwork (IPv4) entry; a host that resolves only to IPv6 keeps
            // IPAddress.Any, and the label then shows 0.0.0.0.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress addr in host.AddressList)
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork)
                {
                    ip = addr;
                    break;
                }
            }


            treeClients.IsExpanded = true;



            // The server's ip and port are assigned before its thread starts, so Run sees the
            // values picked above.
            server = new Server();
            server.ip = ip;
            server.port = port;
            serverThread = new Thread(new ThreadStart(server.Run));
            serverThread.IsBackground = true;
            serverThread.Start();


            labelIP.Content = ip.ToString();
            labelPort.Content = port.ToString();
        }

        public void updateTime()
        {
            DateTime time = DateTime.Now;
            // Pads to two digits: hour 7 gives "0" + "7" = "07", hour 12 gives "12".
            timeHour.Content = ((time.Hour < 10) ? "0" : "") + time.Hour.ToString();
            timeMinute.Content = ((time.Minute < 10) ? "0" : "") + time.Minute.ToString();
            timeSecond.Content = ((time.Second < 10) ? "0" : "") + time.Second.ToString();
        }

        public void display()
        {
            // The client list is rebuilt from scratch on every 100 ms tick. Each entry is a plain
            // Grid, not a TreeViewItem, so the theme handlers skip these rows through their null
            // check. The rows keep the white label set below. The server thread adds to its list
            // under a lock, so the tick works on a copy taken under the same lock.
            List<Client> clients;
            lock (server.Clients) clients = new List<Client>(server.Clients);
            treeClients.Items.Clear();
            treeClientsLabel.Content = "Klienti (" + clients.Count.ToString() + ")";

            foreach (Client client in clients)
            {
                Ellipse ellipsePointer = new Ellipse();
                ellipsePointer.Width = 8;
                ellipsePointer.Height = 8;
                BrushConverter brushConverter = new BrushConverter();
                ellipsePointer.Stroke = (Brush)brushConverter.ConvertFrom(client.Color);
                ellipsePointer.Fill = (Brush)brushConverter.ConvertFrom(client.Color);

                Label labelPointer = new Label();
                labelPointer.Content = client.Name;
                labelPointer.Foreground = Brushes.White;

                Grid grid = new Grid();
                ColumnDefinition columnPointer = new ColumnDefinition();
                // The fixed 10-pixel column holds the 8-pixel colour dot, and the second column
                // takes the remaining width for the name.
                columnPointer.Width = new GridLength(10);
                grid.ColumnDefinitions.Add(columnPointer);
                ColumnDefinition columnName = new ColumnDefinition();
                grid.ColumnDefinitions.Add(columnName);


                Grid.SetColumn(ellipsePointer, 0);
                Grid.SetColumn(labelPointer, 1);

                grid.Children.Add(ellipsePointer);
                grid.Children.Add(labelPointer);

                treeClients.Items.Add(grid);
            }

            if (map != null)
            {
                if (map.isDisplay())
                {
                    overlay.Visibility = Visibility.Collapsed;
                    // The map canvas is emptied on every tick and the whole map is drawn again
                    // into a fresh layer.
                    mapWindow.Children.Clear();

                    Canvas mapLayer = new Canvas();
                    if (this.showMousePosition)
                    {
                        // Turns a pixel position into map units by removing the offset and
                        // dividing by the scale, e.g. X 250, posunX 50, Meritko 2 gives (250 - 50)
                        // / 2 = 100; Math.Round uses banker's rounding, so 100.5 becomes 100.
                        double mouseX = Math.Round((this.MousePosition.X - map.posunX) / map.Meritko);
                        double mouseY = Math.Round((this.MousePosition.Y - map.posunY) / map.Meritko);

                        labelStatus.Content = "X: " + mouseX + " | Y: " + mouseY;
                    }
                    
                    // The layer is added after map.display has run, so anything drawn into it sits
                    // above elements that display put straight into mapWindow.
                    map.display(mapWindow, mapLayer, clients);
                    mapWindow.Children.Add(mapLayer);
                  }
                else
                {
                    // Reached when a map object exists but isDisplay is false; with no map at all
                    // the overlay is left as it was.
                    labelOverlay.Content = "Nic k zobrazení...";
                    overlay.Visibility = Visibility.Visible;
                }
            }

        }



        private void MenuItemTemplateDark_Click(object sender, RoutedEventArgs e)
        {
            // The two template items are unchecked against each other, so only one appears checked
            // after a click.
            MenuItemTemplateLight.IsChecked = false;

            BrushConverter brushConverter = new BrushConverter();
            menu.Background = (Brush)brushConverter.ConvertFrom("#FF2C2C31");
            MenuItemFile.Foreground = Brushes.White;
            MenuItemTemplate.Foreground = Brushes.White;
            MenuItemInfo.Foreground = Brushes.White;
            bottomPanel.Background = (Brush)brushConverter.ConvertFrom("#FF2C2C31");
            labelStatus.Foreground = Brushes.White;
            labelAuthor.Foreground = Brushes.White;
            overlay.Background = (Brush)brushConverter.ConvertFrom("#FF73757F");
            labelOverlay.Foreground = Brushes.White;
            
            leftGrid.Background = (Brush)brushConverter.ConvertFrom("#FF4A4A4F");

            timeHour.Foreground = Brushes.White;
            timeMinute.Foreground = Brushes.White;
            timeSecond.Foreground = Brushes.White;
            label2.Foreground = Brushes.White;
            label4.Foreground = Brushes.White;

            // The same controls are recoloured in the light handler, so a control added to one
            // template must be added to both to stay in step.
            treeView.Foreground = Brushes.White;
            foreach (TreeViewItem item in treeView.Items)
            {
                item.Foreground = Brushes.White;
                foreach (object child in item.Items)
                {
                    TreeViewItem childItem = child as TreeViewItem;
                    if (childItem == null) continue;
                    childItem.Foreground = Brushes.White;
                }
            }

            
        }

        private void MenuItemTemplateLight_Click(object sender, RoutedEventArgs e)
        {
            MenuItemTemplateDark.IsChecked = false;


            BrushConverter brushConverter = new BrushConverter();
            menu.Background = (Brush)brushConverter.ConvertFrom("#00D3D3CE");
            MenuItemFile.Foreground = Brushes.Black;
            MenuItemTemplate.Foreground = Brushes.Black;
            MenuItemInfo.Foreground = Brushes.Black;
            bottomPanel.Background = (Brush)brushConverter.ConvertFrom("#00D3D3CE");
            labelStatus.Foreground = Brushes.Black;
            labelAuthor.Foreground = Brushes.Black;
            overlay.Background = (Brush)brushConverter.ConvertFrom("#008C8A80");
            labelOverlay.Foreground = Brushes.Black;

            leftGrid.Background = (Brush)brushConverter.ConvertFrom("#FFD1D1D1");

            timeHour.Foreground = Brushes.Black;
            timeMinute.Foreground = Brushes.Black;
            timeSecond.Foreground = Brushes.Black;
            label2.Foreground = Brushes.Black;
            label4.Foreground = Brushes.Black;

            treeView.Foreground = Brushes.Black;
            foreach (TreeViewItem item in treeView.Items)
            {
                item.Foreground = Brushes.Black;
                foreach (object child in item.Items)
                {
                    TreeViewItem childItem = child as TreeViewItem;
                    if (childItem == null) continue;
                    childItem.Foreground = Brushes.Black;
                }
            }
            
        }

        private void MenuItemSetting_Click(object sender, RoutedEventArgs e)
        {
            // A new settings window is made on every click; as an owned window it stays above this
            // one and closes with it.
            SettingWindow winSetting = new SettingWindow();
            winSetting.Owner = this;

            winSetting.setInputIP(ip);
            
            winSetting.Show();
        }

        private void MenuItemSignal_Click(object sender, RoutedEventArgs e)
        {
            SignalWindow winSignal = new SignalWindow();
            winSignal.Owner = this;
            // Passes the list of the server current at click time; after restartServer replaces
            // server, an open signal window still holds the earlier list.
            winSignal.setClientList(this.getClients());
            winSignal.Show();
        }

        private void MenuItemInfo_Click(object sender, RoutedEventArgs e)
        {
            InfoWindow winInfo = new InfoWindow();
            // No owner is set, so this window is not tied to the main window's lifetime or
            // z-order.
            winInfo.Show();
        }

        private void MenuItemFileClose_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, which runs OnWindowClosing and stops the server.
            this.Close();
        }

        public IPAddress getIP()
        {
            return ip;
        }

        public void setIP(IPAddress ip)
        {
            this.ip = ip;
            // Only the field and label change here; the running server keeps its old address until
            // restartServer builds a new one.
            labelIP.Content = ip.ToString();
        }

        public void setPort(int port)
        {
            this.port = port;
            labelPort.Content = port.ToString();
        }

        /// <summary>
        /// Stops the server, which holds the port, and builds a new one from the current ip and
        /// port fields, so setIP and setPort must be called first for the new values to apply.
        /// </summary>
        public void restartServer()
        {
            server.Stop();
            server = new Server();
            server.ip = ip;
            server.port = port;
            serverThread = new Thread(new ThreadStart(server.Run));
            serverThread.IsBackground = true;
            serverThread.Start();
        }

        public List<Client> getClients()
        {
            // Returns the live list, not a copy; callers that enumerate it while the server thread
            // adds clients should lock on it as display does.
            return server.Clients;
        }



        private void MenuItemFileOpen_Click(object sender, RoutedEventArgs e)
        {
           
           
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".map";
            dialog.Filter = "Map Files (*.map)|*.map";

            // ShowDialog gives null or false on cancel, so only an explicit true goes on to load
            // the file.
            Nullable<bool> result = dialog.ShowDialog();

            if (result == true)
            {
                // The overlay stays visible while loading; the next display tick collapses it once
                // map.isDisplay returns true.
                labelOverlay.Content = "Načítání mapy...";
                overlay.Visibility = Visibility.Visible;

                string filename = dialog.FileName;

                if (map == null) map = new Map(filename);
                else map.loadMap(filename);

                mapName.Content = map.Name;


                
            }
        }

        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            
            // Stop is asked for first and the thread gets 100 ms before being aborted.
            server.Stop();

            Thread.Sleep(100);

            serverThread.Abort();

        }

        /// <summary>
        /// Static, so it can be called without a window instance; it always shows an OK button and
        /// the error icon.
        /// </summary>
        public static void showAlert(string title, string text)
        {
              MessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void mapCanvas_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.showMousePosition = true;
        }

        private void mapCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.showMousePosition = false;
            // Restores the idle status text, since display stops writing coordinates once the flag
            // is false.
            this.labelStatus.Content = "Připraven";
        }
 
        private void mapWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Measured relative to mapWindow, the same canvas the map is drawn into, so the offset
            // and scale math in display works in its coordinates.
            this.MousePosition = e.GetPosition(this.mapWindow);
        }
        
    }
}
