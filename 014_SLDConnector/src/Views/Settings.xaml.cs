using System.Windows;

namespace SLDConnector.Views
{
    /// <summary>
    /// Settings dialog; its DataContext is a SettingsViewData (see the XAML). The kiosk control
    /// is bound to the view data's RalrenoData store.
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
        }
    }
}
