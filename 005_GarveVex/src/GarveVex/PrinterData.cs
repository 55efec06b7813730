/*
 * Observable printer record whose [ObservableProperty] fields become change-notifying properties;
 * setting Model re-derives PrinterModelEnum through PrinterModelParse.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;

namespace GarveVex
{
    public partial class PrinterData : ObservableObject
    {
        public PrinterData()
        {

        }

        /// <summary>
        /// Plain auto-property, so changes to it raise no notification.
        /// </summary>
        public bool IsFirmwareUpdated { get; set; }

        [ObservableProperty] private string _name = string.Empty;
        [ObservableProperty] private string _firmware = string.Empty;
        [ObservableProperty] private string _online = string.Empty;
        [ObservableProperty] private bool _isEndOfLife;
        [ObservableProperty] private uint _printCount;
        [ObservableProperty] private string _serial = string.Empty;
        [ObservableProperty] private string _model = string.Empty;
        [ObservableProperty] private nint _handle;
        [ObservableProperty] private PrinterModelEnum _printerModelEnum;

        /// <summary>
        /// Called by the generated Model setter after a change, so a PrinterModelEnum set directly
        /// is overwritten by the next change to Model.
        /// </summary>
        partial void OnModelChanged(string value)
        {
            PrinterModelEnum = PrinterModelParse.GetPrinterModel(value);
        }


    }
}
