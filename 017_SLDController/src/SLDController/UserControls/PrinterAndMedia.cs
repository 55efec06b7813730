using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using BeltaLix.Data;
using BeltaLix.Enums;

namespace SLDController.UserControls
{
    /// <summary>
    /// One row of UCProfileData: a medium of one printer and the ICC profile URL stored for it.
    /// ProfileUrl raises change notification so a copied URL shows in the grid at once.
    /// </summary>
    public partial class PrinterAndMedia : ObservableObject
    {
        public PrinterAndMedia(string printerName, PrinterModelEnum printerModel, int mediaNumber, string mediaName,
            string? profileUrl)
        {
            PrinterName = printerName;
            PrinterModel = printerModel;
            MediaNumber = mediaNumber;
            MediaName = mediaName;
            ProfileUrl = profileUrl;
        }

        public string PrinterName { get; }
        public PrinterModelEnum PrinterModel { get; }
        public int MediaNumber { get; }
        public string MediaName { get; }

        [ObservableProperty]
        private string? _profileUrl;

        /// <summary>
        /// The sources that hold this medium.
        /// </summary>
        public IList<MediaSource> MediaSourceList { get; set; } = new List<MediaSource>();
    }
}
