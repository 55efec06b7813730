using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using BeltaLix.Data;

namespace SLDController.UserControls
{
    /// <summary>
    /// The media of one printer with their ICC profile URLs; the tab content of the profile
    /// settings. The DataContext stays the host's ProfileSettingsViewData (SelectedProfileItem).
    /// </summary>
    public partial class UCProfileData : UserControl
    {
        public static readonly DependencyProperty ProfileItemsProperty = DependencyProperty.Register(
            nameof(ProfileItems), typeof(ObservableCollection<PrinterAndMedia>), typeof(UCProfileData));

        public UCProfileData()
        {
            InitializeComponent();
        }

        public ObservableCollection<PrinterAndMedia> ProfileItems
        {
            get => (ObservableCollection<PrinterAndMedia>)GetValue(ProfileItemsProperty);
            set => SetValue(ProfileItemsProperty, value);
        }

        /// <summary>
        /// An edited profile URL is stored for its printer and medium at once, so the printer
        /// keeps it when the tabs are rebuilt from the database (Get printers, Copy).
        /// </summary>
        private async void DataGrid_OnCellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || e.Row.Item is not PrinterAndMedia item
                || e.EditingElement is not TextBox textBox)
            {
                return;
            }

            ISldData data = new SldData2.Data();
            if (!await data.SaveIccProfile(item.PrinterName, item.MediaNumber, textBox.Text))
            {
                MessageBox.Show("The profile could not be saved", "Profile", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
