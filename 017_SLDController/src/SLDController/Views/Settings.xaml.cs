using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SLDController.ViewData;

namespace SLDController.Views
{
    /// <summary>
    /// The Settings dialog over SettingsViewData: hot folder and lookup rules, printing, servers,
    /// backup/restore, update and registration.
    /// </summary>
    public partial class Settings : Window
    {
        private readonly SettingsViewData _settingsViewData;

        /// <param name="missingLookups">hot-folder subfolders found without a lookup rule</param>
        public Settings(IList<string> missingLookups)
        {
            InitializeComponent();
            _settingsViewData = (SettingsViewData)DataContext;
            _settingsViewData.MissingLookupsList = missingLookups.ToList();
        }

        /// <summary>
        /// The lookup list is otherwise only reloaded after a lookup command.
        /// </summary>
        private async void Settings_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _settingsViewData.GetLookupDatasAsync();
        }
    }
}
