/*
 * Backs a dialog for editing one lookup entry: a hotfolder subfolder name, print width and length,
 * surface type, index print option and printer. LoadData fills the bound properties from the
 * lookup store and takes a snapshot. Each setter then writes into the working copy
 * CurrentLookupItem and re-queries SaveCommand, which is enabled only while the folder name is
 * non-blank and the copy differs from the snapshot. Saving validates the sizes, writes through
 * ILookup, refreshes the snapshot and offers to create the folder under HotFolder. Closing with
 * unsaved edits asks whether to save first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SldData2;
using SldData2.LookupData;
using BeltaLix.Enums;
using SLDOutput;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SLDController.ViewData
{
    public sealed partial class LookupEditViewData : ObservableObject
    {
        /// <summary>
        /// Id passed to LoadData and used as the key when saving.
        /// </summary>
        private Guid _lookupId;
        public event EventHandler CloseEvent;

        /// <summary>
        /// Working copy that every bound property reads and writes; SavedLookupItem is the last
        /// loaded or saved state, and CanSave compares the two.
        /// </summary>
        private LookupDataItem CurrentLookupItem = new LookupDataItem(Guid.Empty);
        private LookupDataItem SavedLookupItem = new LookupDataItem(Guid.Empty);
        private bool IsLoading;
        [ObservableProperty]
        private string _hotFolder = Properties.Settings.Default.HotFolderFolder;

        public ObservableCollection<string> Printers { get; set; } = [];

        public LookupEditViewData()
        {
            // CanSave gates the command, so each property setter must call NotifyCanExecuteChanged
            // for the button state to follow the edits.
            SaveCommand = new RelayCommand(OnSave, CanSave);
            CloseCommand = new RelayCommand(OnClose);
        }


        /// <summary>
        /// A dirty state goes through the Yes/No/Cancel prompt; a clean state, or one with a blank
        /// folder name, closes at once.
        /// </summary>
        private async void OnClose()
        {
            if (CanSave())
            {
                var answer = MessageBox.Show("Save the data?" + Environment.NewLine +
                                "Yes: to save and close" + Environment.NewLine +
                                "No: to discard and close" + Environment.NewLine +
                                "Cancel: to edit", "Save", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

                switch (answer)
                {
                    // Discards the edits: nothing is written and the dialog closes.
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        // If the save fails or is rejected by validation, the dialog stays open
                        // after the message with the edits.
                        await SaveAsync();
                        if (CanSave())
                            return;
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }
            }

            OnCloseEvent();
        }

        public RelayCommand SaveCommand { get; set; }

        public RelayCommand CloseCommand { get; set; }

        /// <summary>
        /// True only when the folder name is non-blank and the working copy no longer equals the
        /// snapshot, meaning there are unsaved edits.
        /// </summary>
        private bool CanSave()
        {
            if (string.IsNullOrWhiteSpace(FolderName))
            {
                return false;
            }

            return !SavedLookupItem.Equals(CurrentLookupItem);
        }

        private async void OnSave()
        {
            if (string.IsNullOrWhiteSpace(FolderName))
            {
                return;
            }

            await SaveAsync();

            SaveCommand.NotifyCanExecuteChanged();
            // Saving may have just created the folder, so the Yes/No text is recomputed.
            OnPropertyChanged(nameof(FolderExists));
        }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private SurfaceTypeEnum _selectedSurfaceTypeEnum;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private IndexIdPrint _selectedIndexPrint;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private string? _selectedPrinter;

        /// <summary>
        /// Nothing is stored unless width and length are both non-blank and the length lies between
        /// 2.0 and 39 inclusive; for example 1.5 is rejected with a message, while 39 is accepted.
        /// </summary>
        private async Task SaveAsync()
        {
            if (CurrentLookupItem.Folder == null)
            {
                return;
            }

            var width = GetValue(PrintWidthIn);
            var length = GetValue(PrintLengthIn);

            if (!width.HasValue || !length.HasValue)
            {
                MessageBox.Show("The page does not have width or length set", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if ((length.HasValue) && ((length < 2.0) || (length > 39)))
            {
                MessageBox.Show($"The length {length} is out of range", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ILookup l = new Lookup();

            var success = await l.AddLookupAsync(CurrentLookupItem.Folder, _lookupId, width.Value, length.Value, (int)SelectedSurfaceTypeEnum, SelectedIndexPrint, 0, SelectedPrinter);

            if (success)
            {
                // The copy gives the snapshot its own object, so later edits to CurrentLookupItem
                // do not also change it and CanSave becomes true again once something is edited.
                SavedLookupItem = CurrentLookupItem with { };
                SaveCommand.NotifyCanExecuteChanged();

                // Runs only after a successful store, so no folder is offered for an entry that
                // was not saved.
                MakeDirectory(CurrentLookupItem.Folder);

            }
            else
            {
                MessageBox.Show("Data error");
            }

        }

        /// <summary>
        /// Does nothing when the folder already exists. Otherwise it asks first, and a failed
        /// creation only shows a warning, so the save still counts as done.
        /// </summary>
        private void MakeDirectory(string subFolder)
        {
            string folderName = Path.Combine(HotFolder, subFolder);

            if (Directory.Exists(folderName))
            {
                return;
            }

            if (MessageBox.Show("Create this folder: " + folderName, "Create folder", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                try
                {
                    Directory.CreateDirectory(folderName);
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not create " + folderName, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Blank text gives null, which SaveAsync reports as a missing width or length; other text
        /// goes through double.TryParse.
        /// </summary>
        private static double? GetValue(string v)
        {
            if (string.IsNullOrWhiteSpace(v))
            {
                return null;
            }

            double.TryParse(v, out double result);

            return result;

        }

        /// <summary>
        /// The property setters run while CurrentLookupItem is still the item from before the load,
        /// and that object is then replaced by a copy of the new snapshot.
        /// </summary>
        public async Task LoadData(Guid lookupId)
        {
            IsLoading = true;
            _lookupId = lookupId;

            ILookup l = new Lookup();

            var lookup = await l.GetLookupAsync(lookupId);

            if (lookup != null)
            {
                FolderName = lookup.FolderName;
                PrintWidthIn = lookup.PrintWidth.ToString();
                PrintLengthIn = lookup.PrintLength.ToString();
                SelectedSurfaceTypeEnum = lookup.SurfaceType;
                SelectedIndexPrint = lookup.IndexIdPrint;
                SelectedPrinter = lookup.Printer;

                // The snapshot is built from the property values after they were set, so it
                // already matches CurrentLookupItem and Save stays disabled until something
                // changes.
                SavedLookupItem = new LookupDataItem(_lookupId) { Folder = FolderName, Length = PrintLengthIn, Width = PrintWidthIn, Surface = SelectedSurfaceTypeEnum, IndexPrint = SelectedIndexPrint, Printer = SelectedPrinter };
                CurrentLookupItem = SavedLookupItem with { };

            }
            else
            {
                // An id with no stored lookup resets both items to empty ones with Guid.Empty, so
                // CanSave is false until a folder name is entered.
                CurrentLookupItem = new LookupDataItem(Guid.Empty);
                SavedLookupItem = new LookupDataItem(Guid.Empty);
            }

            IsLoading = false;
            // Re-queries the command once, after both items have been replaced.
            SaveCommand.NotifyCanExecuteChanged();
        }



        public string HelpText => $"Specify the subfolder name to the hotfolder: {FolderName}. " + Environment.NewLine +
            "The Width and Length settings determine the print page size . The image will be sized to fill the page size unless a border is specified or flexible sizing is enabled. ";

        public Guid hotFolderId { get; set; }
        public string FolderName
        {
            get
            {
                return CurrentLookupItem.Folder;
            }
            set
            {
                if (value == CurrentLookupItem.Folder)
                {
                    return;
                }

                // FolderExists depends on this value, so it is raised together with FolderName.
                CurrentLookupItem.Folder = value;
                OnPropertyChanged(nameof(FolderName));
                OnPropertyChanged(nameof(FolderExists));
                SaveCommand.NotifyCanExecuteChanged();
            }

        }

        /// <summary>
        /// The setter stores only text that is blank or parses as a double; other text, such as
        /// "abc", is ignored without raising a change, while "8.27" or an empty string is stored.
        /// </summary>
        public string PrintWidthIn
        {
            get
            {
                return CurrentLookupItem?.Width;
            }

            set
            {
                if (value == CurrentLookupItem.Width)
                {
                    return;
                }

                if (!ParseDouble(value))
                {
                    return;
                }

                CurrentLookupItem.Width = value;

                OnPropertyChanged(nameof(PrintWidthIn));

                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Uses the same rule as PrintWidthIn; the 2 to 39 range is checked only in SaveAsync.
        /// </summary>
        public string PrintLengthIn
        {
            get
            {
                return CurrentLookupItem.Length;
            }

            set
            {
                if (value == CurrentLookupItem.Length)
                {
                    return;
                }

                if (!ParseDouble(value))
                {
                    return;
                }

                CurrentLookupItem.Length = value;
                OnPropertyChanged(nameof(PrintLengthIn));
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Checks the disk on every read: empty for a blank folder name, otherwise "Yes" or "No"
        /// for the folder under HotFolder.
        /// </summary>
        public string FolderExists
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FolderName))
                {
                    return string.Empty;
                }

                return Directory.Exists(Path.Combine(HotFolder, FolderName)) ? "Yes" : "No";
            }
        }

        /// <summary>
        /// Builds a new list on every read; only these four surface types are offered.
        /// </summary>
        public IList<SurfaceTypeEnum> Surfaces => new List<SurfaceTypeEnum>
            {
                SurfaceTypeEnum.MetallicLeft,
                SurfaceTypeEnum.MetallicRight,
                SurfaceTypeEnum.MetallicNone,
                SurfaceTypeEnum.Lustre
};

        public IList<string> Widths => new List<string> { "3.5", "4", "5", "6", "8", "8.27" };

        /// <summary>
        /// Generated hooks for the ObservableProperty fields. They copy the selection into the
        /// working copy so that CanSave sees it when the command is re-queried.
        /// </summary>
        partial void OnSelectedSurfaceTypeEnumChanged(SurfaceTypeEnum value)
        {
            CurrentLookupItem.Surface = value;
        }

        partial void OnSelectedPrinterChanged(string value)
        {
            CurrentLookupItem.Printer = value;
        }

        partial void OnSelectedIndexPrintChanged(IndexIdPrint value)
        {
            CurrentLookupItem.IndexPrint = value;
        }

        /// <summary>
        /// Clearing first keeps repeated calls from adding duplicates, and "---" is always the
        /// first entry, before the installed printers.
        /// </summary>
        public void LoadPrinters()
        {
            Printers.Clear();
            Printers.Add("---");
            foreach (var printer in ConnectPrintStatic.GetAllPrinters())
            {              
                Printers.Add(printer);
            }   
        }

        /// <summary>
        /// Returns false only for text that is non-blank and not a valid double; blank input counts
        /// as acceptable.
        /// </summary>
        private static bool ParseDouble(string input)
        {
            if (!string.IsNullOrWhiteSpace(input) && !double.TryParse(input, out _))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tells subscribers that the dialog has finished, either after a save or after the user
        /// chose to discard.
        /// </summary>
        private void OnCloseEvent()
        {
            CloseEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
