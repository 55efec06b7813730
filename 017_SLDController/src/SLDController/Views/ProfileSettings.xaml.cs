using System.Windows;
using SLDController.ViewData;

namespace SLDController.Views
{
    /// <summary>
    /// Host of ProfileSettingsViewData: one tab per printer with its media and ICC profiles, the
    /// input profile choice, and the Get printers and Copy commands. Opened from Settings.
    /// </summary>
    public partial class ProfileSettings : Window
    {
        public ProfileSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tabs start from the stored data; Get printers reads the printers' media again.
        /// </summary>
        private async void ProfileSettings_OnLoaded(object sender, RoutedEventArgs e)
        {
            await ((ProfileSettingsViewData)Resources["ProfileData"]).GetPrinters();
        }
    }
}
