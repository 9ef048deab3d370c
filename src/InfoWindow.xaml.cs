/*
 * Loads a plain dialog from its XAML layout and closes it when its button is clicked; it keeps no
 * state.
 */
using System.Windows;

namespace WifiLocator
{
    /// <summary>
    /// Interaction logic for InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow : Window
    {
        public InfoWindow()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
