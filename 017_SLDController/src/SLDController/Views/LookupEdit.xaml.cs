using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using SLDController.ViewData;
using BeltaLix.Enums;

namespace SLDController.Views
{
    /// <summary>
    /// Interaction logic for LookupEdit.xaml
    /// </summary>
    public partial class LookupEdit : Window
    {
        private readonly LookupEditViewData _lookupViewData;

        private readonly Guid? _selectedLookupId;

        public string HotFolder { get; set; }

        /// <summary>
        /// The subfolder a new lookup starts with, e.g. one listed as missing.
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// Opens the editor on a new lookup.
        /// </summary>
        public LookupEdit() : this(null)
        {
        }

        public LookupEdit(Guid? selectedLookupId)
        {
            InitializeComponent();

            // The view data is the instance declared in the XAML resources, so bindings and this
            // code share one object; the key must match.
            _lookupViewData = Resources["LookupData"] as LookupEditViewData;
            // The view data closes the window by raising this event.
            _lookupViewData.CloseEvent += LookupViewDataCloseEvent;

            _selectedLookupId = selectedLookupId;
        }

        private void LookupViewDataCloseEvent(object sender, EventArgs e)
        {
            Close();
        }

        private void LookupViewDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private async void LookupEdit_OnLoaded(object sender, RoutedEventArgs e)
        {
            // A hot folder given by the caller replaces the one from the settings.
            if (!string.IsNullOrEmpty(HotFolder))
                _lookupViewData.HotFolder = HotFolder;

            if (_selectedLookupId.HasValue)
            {
                // Existing lookup: its data loads first, then its printer choices.
                await _lookupViewData.LoadData(_selectedLookupId.Value);
                _lookupViewData.LoadPrinters();
            }
            else
            {
                // New lookup: data loads under a fresh id and gets its own new hot folder id, then
                // the printer choices and the given subfolder, if any.
                await _lookupViewData.LoadData(Guid.NewGuid());
                _lookupViewData.hotFolderId = Guid.NewGuid();
                _lookupViewData.LoadPrinters();
                _lookupViewData.FolderName = FolderName;
            }
            // Subscribed only after loading, so changes made while loading never reach the
            // handler.
            _lookupViewData.PropertyChanged += LookupViewDataPropertyChanged;
        }
    }
    
    public class IndexPrintConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not one of the four listed IndexIdPrint values, including null, shows
        /// as "None".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IndexIdPrint)
            {
                switch ((IndexIdPrint)value)
                {
                    case IndexIdPrint.FirstId:
                        return "First Id";
                    case IndexIdPrint.FirstIndex:
                        return "First Index";
                    case IndexIdPrint.LastId:
                        return "Last Id";
                    case IndexIdPrint.LastIndex:
                        return "Last Index";
                }
            }
            return "None";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a two-way binding that writes back will throw.
            throw new NotSupportedException();
        }
    }
}
