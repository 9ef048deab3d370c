/*
 * Lists each client in its own colour, with one indented line per signal of its latest report. A
 * timer rebuilds the whole panel every second. setClientList swaps in the live list and draws at
 * once, and display copies that list under the same lock the server takes while adding clients.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace WifiLocator
{
    /// <summary>
    /// Interaction logic for SignalWindow.xaml: each client's name and the signals of its last
    /// report, rebuilt every second while the window is open.
    /// </summary>
    public partial class SignalWindow : Window
    {
        private List<Client> clients = new List<Client>();

        public SignalWindow()
        {
            InitializeComponent();

            // This constructor starts the timer at once on the window's own dispatcher, so display
            // always runs on the UI thread.
            DispatcherTimer dispatcherTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
            {
                display();
            }, this.Dispatcher);
            // Without this the timer would keep ticking and rebuilding the controls of a closed
            // window.
            this.Closed += delegate { dispatcherTimer.Stop(); };
        }

        /// <summary>
        /// Takes the live client list, which the server keeps adding to.
        /// </summary>
        public void setClientList(List<Client> clients)
        {
            this.clients = clients;
            display();
        }

        public void display()
        {
            // Each call starts from an empty panel, so rows are rebuilt rather than appended on
            // every tick.
            panelClients.Children.Clear();
            Client[] snapshot;
            lock (clients) snapshot = clients.ToArray();
            foreach (Client client in snapshot)
            {
                Label labelName = new Label();
                labelName.Content = client.Name;
                labelName.FontWeight = FontWeights.Bold;
                labelName.Foreground = (Brush)new BrushConverter().ConvertFrom(client.Color);
                panelClients.Children.Add(labelName);

                List<Signal> signals = client.signals;
                // A client with no report yet shows only its name.
                if (signals == null) continue;
                foreach (Signal signal in signals.ToArray())
                {
                    TextBlock textSignal = new TextBlock();
                    textSignal.Text = "SSID: " + signal.SSID + "   MAC: " + signal.MacAddress + "   Síla: " + signal.Strenght.ToString();
                    textSignal.Foreground = Brushes.White;
                    textSignal.Margin = new Thickness(15, 0, 0, 2);
                    panelClients.Children.Add(textSignal);
                }
            }
        }
    }
}
