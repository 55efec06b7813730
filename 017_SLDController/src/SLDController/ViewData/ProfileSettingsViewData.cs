/*
 * View model for a printer profile settings window. It reads the connected printers and builds one
 * tab per printer listing that printer's media and ICC profile URLs. It can also copy the selected
 * tab's profiles to matching media on the other printers. AddPrinters first writes the printer's
 * model, sources, media and lookups to the database and then reads the rows back; GetPrinters only
 * reads rows already stored. While tabs are rebuilt, the GettingPrinters flag disables
 * GetPrintersCommand. Copy saves the changed URLs and then rebuilds every tab through AddPrinters.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarveVex;
using SldData2;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using SLDController.UserControls;
using SLDOutput;

namespace SLDController.ViewData
{
    public sealed partial class ProfileSettingsViewData : ObservableObject
    {
        /// <summary>
        /// Read and written through GettingPrinters, so that each change makes GetPrintersCommand
        /// re-query CanGetPrinters.
        /// </summary>
        private bool _gettingPrinters;

        [ObservableProperty] 
        private PrinterAndMedia selectedProfileItem;
        
        /// <summary>
        /// Each tab's Header is the printer name and its Content is a UCProfileData holding that
        /// printer's rows; UpdateProfiles tells tabs apart by Header.
        /// </summary>
        public ObservableCollection<TabItem> PrinterTabs { get; set; } = new();

        /// <summary>
        /// A change of tab re-evaluates CopyCommand, because CanCopy needs a selected tab.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(CopyCommand))]
        private TabItem _selectedTabItem;

        /// <summary>
        /// Starts from the stored InputProfile setting; its values are the keys of InputProfiles.
        /// </summary>
        [ObservableProperty] 
        private int _selectedInputProfile = Properties.Settings.Default.InputProfile;

        public ProfileSettingsViewData()
        {
            // GetPrintersCommand must exist before GettingPrinters is first set, because the
            // setter calls NotifyCanExecuteChanged on it.
            GetPrintersCommand = new RelayCommand<object>(OnGetPrinters, CanGetPrinters);
            CopyCommand = new AsyncRelayCommand<object>(OnCopy, CanCopy);
        }

        public IRelayCommand<object> GetPrintersCommand { get; set; }
        public IRelayCommand<object> CopyCommand { get; set; }

        /// <summary>
        /// Copy is offered only when there is a selected source tab and the tab list is not empty.
        /// </summary>
        private bool CanCopy(object? obj)
        {
            if (SelectedTabItem == null)
            {
                return false;
            }

            if (PrinterTabs.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The profiles are saved before the reload, so AddPrinters reads the new URLs back from
        /// the database. The reload runs whatever UpdateProfiles returns.
        /// </summary>
        private async Task OnCopy(object? arg)
        {
            await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
            {
                await UpdateProfiles();

                try
                {
                    await AddPrinters();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                
            });
        }
        
        /// <summary>
        /// Copies each profile URL of the selected tab onto rows in other tabs with the same media
        /// number and printer model, then saves only the rows whose URL changed. Example: the
        /// selected tab has (model X, medium 3, U1) and tab B has (X, 3, U0), so B's row becomes U1
        /// and (B, 3, U1) is saved; a tab of model Y is left alone. It returns false when no tab is
        /// selected or the save fails, and true when there was nothing to change.
        /// </summary>
        private async Task<bool> UpdateProfiles()
        {
            if (SelectedTabItem == null)
            {
                return false;
            }
            
            if (SelectedTabItem.Content is not UCProfileData currentData)
            {
                return false;
            }

            // Printer, medium, profile
            IList<(string, int, string)> printerUpdates = new List<(string, int, string)>();
            // Snapshot of the source rows, reduced to the three values compared and copied.
            var profileMedium = currentData.ProfileItems.Select(p => new
                    { MivolixProfile = p.ProfileUrl, Medium = p.MediaNumber, Model = p.PrinterModel })
                .ToList();
            
            foreach (var randomUnusedName in PrinterTabs)
            {
                // The source tab is skipped by comparing headers, that is, printer names.
                if (randomUnusedName.Header == SelectedTabItem.Header)
                {
                    continue;
                }

                foreach (var profileId in profileMedium)
                {
                    if (randomUnusedName.Content is not UCProfileData tabData)
                    {
                        continue;
                    }

                    // Only the first matching row is updated when a tab holds more than one row
                    // with the same medium and model.
                    var matchValue = tabData.ProfileItems.FirstOrDefault(p => p.MediaNumber == profileId.Medium && p.PrinterModel == profileId.Model);

                    if (matchValue is null)
                    {
                        continue;
                    }

                    // Rows that already carry the URL are not saved again, so the update count
                    // counts real changes only.
                    if (matchValue.ProfileUrl == profileId.MivolixProfile)
                    {
                        continue;
                    }
                    
                    // The row is changed in memory before the save; the reload that follows in
                    // OnCopy replaces it with what the database holds.
                    matchValue.ProfileUrl = profileId.MivolixProfile;
                    printerUpdates.Add((matchValue.PrinterName, matchValue.MediaNumber, matchValue.ProfileUrl));
                }
            }

            // Nothing to save counts as success, and the database is not touched.
            if (!printerUpdates.Any())
            {
                MessageBox.Show("No updates made", "Update profiles", MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            ISldData data = new Data();

            var success = false;

            try
            {
                // A false result and an exception both show the error message; after an exception,
                // success stays false.
                success = await data.SaveIccProfiles(printerUpdates);
                MessageBox.Show(success ? $"{printerUpdates.Count} updates made" : "There was an error updating data", "Update profiles", MessageBoxButton.OK,
                    success ? MessageBoxImage.Information : MessageBoxImage.Error);
            }
            catch (Exception)
            {
                MessageBox.Show("There was an error updating data", "Update profiles", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return success;
        }

        private bool CanGetPrinters(object? arg)
        {
            return !GettingPrinters;
        }

        private bool GettingPrinters
        {
            get => _gettingPrinters;
            set
            {
                _gettingPrinters = value;
                GetPrintersCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Async void because RelayCommand takes a plain action; AddPrinters catches its own
        /// exceptions.
        /// </summary>
        private async void OnGetPrinters(object obj)
        {
            await Dispatcher.CurrentDispatcher.InvokeAsync(AddPrinters);
        }
        
        /// <summary>
        /// Refresh path. When no printers are found, the current tabs stay and the flag is not
        /// raised. Otherwise all tabs are cleared and every printer-media lookup is removed. Each
        /// printer's data is then written to the database and read back into a new tab. The flag is
        /// cleared on both success and failure.
        /// </summary>
        private async Task AddPrinters()
        {
            try
            {
                var printers = ConnectPrintStatic.GetPrinters();

                if (!printers.Any())
                {
                    return;
                }

                GettingPrinters = true;
                
                PrinterTabs.Clear();

                // Every lookup is dropped first; SaveMediaSources then writes the lookups again
                // for each source the printer reports now.
                await RemovePrinterMediaLookups();
                
                foreach (var printer in printers)
                {
                    var ucProfileData = new UCProfileData();
                    var tab = new TabItem { Header = printer.Name, Content = ucProfileData };
                    // The tab is added before its rows are loaded, so it is shown while its media
                    // are still being read.
                    PrinterTabs.Add(tab);

                    var mediaSources = await SaveMediaSources(printer.Name, printer.ModelName, printer.PrinterModelEnum);

                    ucProfileData.ProfileItems = new ObservableCollection<PrinterAndMedia>();
                    foreach (var mediaData in mediaSources)
                    {
                        var media = new PrinterAndMedia(
                            printer.Name,
                            printer.PrinterModelEnum, 
                            mediaData.MediaNumber,
                            mediaData.MediaName,
                            mediaData.IccProfileUrl
                        )
                        {
                            MediaSourceList = mediaData.MediaSources
                        };
                        ucProfileData.ProfileItems.Add(media);
                    }
                }

                GettingPrinters = false;
            }
            catch (Exception)
            {
                GettingPrinters = false;
                MessageBox.Show("An error occurred while getting printer data", "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Read-only counterpart of AddPrinters: it builds the same tabs from the stored rows,
        /// without removing lookups and without asking the printers for their sources.
        /// </summary>
        public async Task GetPrinters()
        {
            try
            {
                var printers = ConnectPrintStatic.GetPrinters();

                if (!printers.Any())
                {
                    return;
                }

                GettingPrinters = true;
                
                PrinterTabs.Clear();

                foreach (var printer in printers)
                {
                    var ucProfileData = new UCProfileData();
                    var tab = new TabItem { Header = printer.Name, Content = ucProfileData };
                    PrinterTabs.Add(tab);

                    ucProfileData.ProfileItems = new ObservableCollection<PrinterAndMedia>();

                    foreach (var mediaData in await GetMediaSources(printer.Name, printer.ModelName, printer.PrinterModelEnum))
                    {
                        var media = new PrinterAndMedia(
                            printer.Name,
                            printer.PrinterModelEnum, 
                            mediaData.MediaNumber,
                            mediaData.MediaName,
                            mediaData.IccProfileUrl
                        )
                        {
                            MediaSourceList = mediaData.MediaSources
                        };
                        
                        ucProfileData.ProfileItems.Add(media);
                    }
                }

                GettingPrinters = false;
            }
            catch (Exception)
            {
                GettingPrinters = false;
                MessageBox.Show("An error occurred while getting printer data", "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Hands the stored profiles to the print engine, which takes each order's profile by printer
        /// and media from IccProfileManage: when the printers' media are read and when this window closes.
        /// </summary>
        public static async Task AddIccProfilesAsync()
        {
            ISldData data = new Data();
            IccProfileManage.AddIccProfiles(await data.GetAllProfiles());
        }

        private static async Task RemovePrinterMediaLookups()
        {
            ISldData data = new Data();
            await data.RemovePrinterMediaLookups();
        }

        /// <summary>
        /// Syncs one printer into the database and returns its stored media rows. It stores the
        /// model and printer, removes sources no longer reported, and saves each reported source
        /// with its media. It then links those media to the source.
        /// </summary>
        private static async Task<IList<PrinterMediaData>> SaveMediaSources(string printerName, string printerModel, PrinterModelEnum modelEnum)
        {
            var sources = PicInterop.GetPrinterSources(printerName, out _);

            ISldData data = new Data();

            var modelId = await data.AddUpdatePrinterModel(printerModel, modelEnum);
            var printerId = await data.AddUpdatePrinter(printerName, modelId);
            var currentSources = await data.GetSources(modelId);

            // Example: the stored sources have keys 1, 2 and 3 and the printer now reports 1 and
            // 3, so source 2 is removed. Stored sources are read by model, but removal is done by
            // printer.
            var sourcesToDelete = currentSources
                .Select(currentSource => new { currentSource, Exists = sources.Any(p => p.Item1 == currentSource.Item1) })
                .Where(e => !e.Exists).Select(e => e.currentSource.Item1).ToList();

            if (sourcesToDelete.Any())
            {
                await data.RemoveSources(printerId, sourcesToDelete);
            }
            
            

            foreach (var source in sources)
            {
                // Item2 of the returned pair is used below as the source id for the lookups.
                var id = await data.AddUpdateSource(printerId, source);

                var mivolixMedia = PicInterop.GetPrinterMediaForSource(printerName, source.Item1); 
                // Media are stored under the model; only Item2 of each returned pair, the media
                // id, is kept for linking.
                var mediaIds = (await data.AddUpdateMedias(modelId,mivolixMedia))
                    .Select(mediaId => mediaId.Item2).ToList();

                await data.UpdatePrinterMediaSourceLookups(mediaIds, id.Item2, printerId);
            }
            
            // Read after all writes, so the rows reflect what was just saved.
            var mediaSources = await data.GetPrinterMediaData(printerName);
            return mediaSources;
        }

        /// <summary>
        /// Reads the stored rows by printer name only.
        /// </summary>
        private static async Task<IList<PrinterMediaData>> GetMediaSources(string printerName, string printerModel, PrinterModelEnum modelEnum)
        {
            ISldData data = new Data();

            var mediaSources = await data.GetPrinterMediaData(printerName);
            return mediaSources;
        }

        /// <summary>
        /// A new dictionary is built on each read; its keys are the values stored in
        /// SelectedInputProfile.
        /// </summary>
        public Dictionary<int, string> InputProfiles => new Dictionary<int, string>
        {
            [0] = "sRGB",
            [1] = "AdobeRGB"
        };

        /// <summary>
        /// Copies every new selection into the InputProfile setting that gives the field its
        /// starting value.
        /// </summary>
        partial void OnSelectedInputProfileChanged(int value)
        {
            Properties.Settings.Default.InputProfile = value;
        }
    }
}
