/*
 * View model for a settings window. Its commands are wired in the constructor, and most of its
 * properties read and write `Settings.Default` directly, raising change notifications. Backup
 * copies the database to a timestamped file through `IBackupRestore` and stores every non-null
 * setting as text beside it. Restore copies the data back, then parses that text by each setting's
 * current type. The lookup commands edit, delete or add lookup items and then reload
 * `LookupDatas`. Setter changes stay in memory until `Settings.Default.Save` runs on close, backup
 * or restore.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SldData2.CopyData;
using SldData2.LookupData;
using BeltaLix.Enums;
using SLDController.Properties;
using SLDController.Registration;
using SLDController.Updater;
using SLDController.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Settings = SLDController.Properties.Settings;

namespace SLDController.ViewData
{
    public partial class SettingsViewData: ObservableObject
    {
        /// <summary>
        /// Backing field for `isBackup`. It is true while `OnBackup` runs, which disables
        /// `BackupCommand` through `CanBackup`.
        /// </summary>
        private bool _isBackup;
        /// <summary>
        /// Wires each command to its handler and can-execute predicate; `ProfileCommand` has no
        /// predicate, so it can always execute. Commands typed `object` receive the binding's
        /// command parameter, which the handlers read as a mode string or as the window to close.
        /// </summary>
        public SettingsViewData()
        {
            CloseCommand = new RelayCommand<object>(OnClose, CanClose);
            UpdateCommand = new RelayCommand(OnUpdate, CanUpdate);
            LookupCommand = new RelayCommand<object>(OnLookup, CanLookup);
            HotFolderFolderCommand = new RelayCommand<object>(OnHFolder, CanHFolder);
            BackupCommand = new RelayCommand<object>(OnBackup, CanBackup);
            LogoFileCommand = new RelayCommand(OnLogoFile, CanLogoFile);
            RegisterCommand = new RelayCommand(OnRegister, CanRegister);
            ProfileCommand = new RelayCommand(OnProfile);
        }

        /// <summary>
        /// Opens the ICC profile settings (profiles per printer and media, input profile).
        /// </summary>
        private async void OnProfile()
        {
            // `ShowDialog` blocks until the dialog closes, so `AddIccProfilesAsync` is awaited
            // only after the user has finished with the profile settings.
            new ProfileSettings().ShowDialog();
            await ProfileSettingsViewData.AddIccProfilesAsync();
        }

        private bool CanRegister()
        {
            return true;
        }

        private void OnRegister()
        {
            // The type name is qualified because `Registration` is also an imported namespace.
            Registration.Registration reg = new();
            reg.Register();
        }

        private bool CanPageSetup()
        {
            return true;
        }

        private bool CanLogoFile()
        {
            return true;
        }

        /// <summary>
        /// Sets `LogoFile` only when the user confirms a file; the property setter then writes the
        /// setting and raises its change notification.
        /// </summary>
        private void OnLogoFile()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = @"png files|*.png|jpg files| *.jpg",
                Title = @"Select a logo file"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                LogoFile = openFileDialog.FileName;
            }
        }

        public RelayCommand<object>? CloseCommand { get; set; }
        public RelayCommand? RegisterCommand { get; set; }
        public RelayCommand? ProfileCommand { get; set; }
        public RelayCommand? LogoFileCommand { get; set; }
        public RelayCommand? UpdateCommand { get; set; }
        public RelayCommand<object>? BackupCommand { get; set; }
        public RelayCommand<object>? LookupCommand { get; set; }
        public RelayCommand<object>? HotFolderFolderCommand { get; set; }
        /// <summary>
        /// Appended to backup file names, so they match the restore dialog's `SLDController*.SLDdb`
        /// filter.
        /// </summary>
        private const string ext = ".SLDdb";

        /// <summary>
        /// Backup and restore both run through `OnBackup`, so this one flag keeps either from
        /// starting while the other is in progress.
        /// </summary>
        private bool CanBackup(object arg)
        {
            return !isBackup;
        }

        /// <summary>
        /// Calls `NotifyCanExecuteChanged` only on a real change, so bound buttons re-query
        /// `CanBackup` exactly when an operation starts and when it ends.
        /// </summary>
        private bool isBackup
        {
            get => _isBackup;
            set
            {
                if (_isBackup == value)
                {
                    return;
                }

                _isBackup = value;
                BackupCommand?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// The parameter picks the mode: `"backup"` or `"restore"`. Any other value, including
        /// null, does neither but still sets and clears `isBackup`.
        /// </summary>
        private async void OnBackup(object obj)
        {
            isBackup = true;

            string? backupOrRestore = obj as string;

            string? dir = null;

            // Both dialogs start in the folder of the last backup file. For example, a
            // `LastBackup` of `"D:\Backups\old.SLDdb"` gives `"D:\Backups"`. If that folder no
            // longer exists, `dir` is cleared so the dialog opens at its default location.
            if (!string.IsNullOrWhiteSpace(Settings.Default.LastBackup))
            {
                dir = Path.GetDirectoryName(Settings.Default.LastBackup);
                if (dir != null)
                {
                    if (!Directory.Exists(dir))
                    {
                        dir = null;
                    }
                }
            }

            if (backupOrRestore == "backup")
            {
                FolderBrowserDialog folderDialog = new();
                if (dir != null)
                {
                    folderDialog.InitialDirectory = dir;
                }

                folderDialog.Description = "Specify the folder where the backup will be saved";

                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The name is `SLDController_` plus the local time as `yyMMdd-HHmmss` plus
                    // `ext`, so backups sort by time and match the restore filter.
                    string suggestedName =
                        "SLDController_" + DateTime.Now.ToString("yyMMdd-HHmmss") + ext;
                    string fileName = Path.Combine(folderDialog.SelectedPath,
                        suggestedName);

                    // The parameterless instance and the one built on `fileName` are the source
                    // and target of `CopyTo`, whose bool result decides which message is shown
                    // below.
                    IBackupRestore dataBase = new BackupRestore();
                    IBackupRestore dataBackup = new BackupRestore(fileName);
                    bool success = await dataBase.CopyTo(dataBackup);

                    // Every non-null setting is stored as its ToString() text (a StringCollection as
                    // its items joined with '|'), and GetSettings parses the text back by type.
                    // Settings that are null here are left out, so a later restore leaves them
                    // untouched.
                    Dictionary<string, string> settings = new();
                    foreach (System.Configuration.SettingsProperty setting in Settings.Default.Properties)
                    {
                        if (Settings.Default[setting.Name] != null)
                        {
                            settings.Add(setting.Name, Settings.Default[setting.Name] is System.Collections.Specialized.StringCollection collection
                                ? string.Join("|", collection.Cast<string>()) : Settings.Default[setting.Name].ToString() ?? string.Empty);
                        }
                    }
                    await dataBackup.SaveSettingsAsync(settings);

                    if (success)
                    {
                        System.Windows.MessageBox.Show($"Data backed up to {fileName}", "Backup",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                        // The path is remembered and saved right away. Because `LastBackup` only
                        // reads the setting and has no setter, its change is raised here by name
                        // so the view refreshes.
                        Settings.Default.LastBackup = fileName;
                        Settings.Default.Save();
                        OnPropertyChanged("LastBackup");
                    }
                    else
                    {
                        System.Windows.MessageBox.Show($"Data NOT backed up to {fileName}. There was an error", "Backup",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else if (backupOrRestore == "restore")
            {
                // The first filter entry lists only files named like backups; the second lets the
                // user pick any file.
                Microsoft.Win32.OpenFileDialog fileDialog = new()
                {
                    Filter = "database|SLDController*.SLDdb|all files|*.*",
                };

                if (dir != null)
                {
                    fileDialog.InitialDirectory = dir;
                }

                if (fileDialog.ShowDialog() == true)
                {
                   // `Restore` is awaited before `isBackup` is cleared, so the command stays
                   // disabled for the whole restore.
                   await Restore(fileDialog.FileName);
                }
            }

            // Reached after either branch and after a cancelled dialog, re-enabling
            // `BackupCommand`.
            isBackup = false;
        }

        /// <summary>
        /// Copies the chosen backup into the live database first. If that copy fails, it returns
        /// without touching settings or `LastBackup`. Otherwise it applies the stored settings,
        /// reports the result, and saves both the restored settings and the new `LastBackup` with
        /// one `Save` call.
        /// </summary>
        private async Task Restore(string fileName)
        {
            BackupRestore dataBase = new();
            IBackupRestore dataBackup = new BackupRestore(fileName);
            if (!await dataBackup.CopyTo(dataBase))
            {
                System.Windows.MessageBox.Show($"Data NOT restored from {fileName}. There was an error", "Restore",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Dictionary<string, string> settings = await dataBackup.GetSettingsAsync();
            bool haveSettings;
            // An exception from `GetSettings` stops it partway. Entries applied before the failing
            // one keep their restored values, later ones keep their old values, and the user only
            // sees a warning line.
            try
            {
                GetSettings(settings);
                haveSettings = true;
            }
            catch (Exception)
            {
                haveSettings = false;
            }

            StringBuilder sb = new();
            sb.AppendLine($"Data restored from {fileName}");
            if (!haveSettings)
            {
                sb.AppendLine($"Warning: Some settings not restored from {fileName}");
            }
            System.Windows.MessageBox.Show(sb.ToString(), "Restore", MessageBoxButton.OK, MessageBoxImage.Information);
            Settings.Default.LastBackup = fileName;
            Settings.Default.Save();
        }

        /// <summary>
        /// Applies each stored name/text pair to the setting of the same name. Names with no
        /// matching setting are ignored. The text is converted to the type of the setting's current
        /// value. A failed `TryParse`, an unlisted type or a null current value leaves the setting
        /// unchanged. For example, `"Border"="3.5"` with a current double value becomes 3.5. The
        /// numeric `TryParse` calls use the current culture, as does the `ToString` in `OnBackup`.
        /// </summary>
        private void GetSettings(Dictionary<string, string> settingsDictionary)
        {
            var properties = Settings.Default.Properties.OfType<SettingsProperty>().ToList();

            foreach (var kvp in settingsDictionary)
            {
                var property = properties.FirstOrDefault(p => p.Name == kvp.Key);
                if (property != null)
                {
                    var currentValue = Settings.Default[kvp.Key];

                    // The branch is chosen from the runtime type of the current value, not from
                    // the property's declared type.
                    if (currentValue is string)
                    {
                        Settings.Default[kvp.Key] = kvp.Value;
                    }
                    else if (currentValue is bool)
                    {
                        if (bool.TryParse(kvp.Value, out var boolValue))
                        {
                            Settings.Default[kvp.Key] = boolValue;
                        }
                    }
                    else if (currentValue is double)
                    {
                        if (double.TryParse(kvp.Value, out var doubleValue))
                        {
                            Settings.Default[kvp.Key] = doubleValue;
                        }
                    }
                    else if (currentValue is System.Collections.Specialized.StringCollection)
                    {
                        // Reverses the `'|'` join done in `OnBackup`. For example, `"a|b"` becomes
                        // the two items `"a"` and `"b"`, and an empty string becomes one empty
                        // item.
                        var stringCollection = new System.Collections.Specialized.StringCollection();
                        var values = kvp.Value.Split('|');
                        foreach (var value in values)
                        {
                            stringCollection.Add(value);
                        }
                        Settings.Default[kvp.Key] = stringCollection;
                    }
                    else if (currentValue is int)
                    {
                        if (int.TryParse(kvp.Value, out var intValue))
                        {
                            Settings.Default[kvp.Key] = intValue;
                        }
                    }
                    else if (currentValue is long)
                    {
                        if (long.TryParse(kvp.Value, out var longValue))
                        {
                            Settings.Default[kvp.Key] = longValue;
                        }
                    }
                    else if (currentValue is byte)
                    {
                        if (byte.TryParse(kvp.Value, out var byteValue))
                        {
                            Settings.Default[kvp.Key] = byteValue;
                        }
                    }
                    else if (currentValue is short)
                    {
                        if (short.TryParse(kvp.Value, out var shortValue))
                        {
                            Settings.Default[kvp.Key] = shortValue;
                        }
                    }
                    else if (currentValue is Guid)
                    {
                        if (Guid.TryParse(kvp.Value, out var guidValue))
                        {
                            Settings.Default[kvp.Key] = guidValue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Read on every access; its change notification is raised by hand in `OnBackup`.
        /// </summary>
        public string LastBackup => Settings.Default.LastBackup;

        /// <summary>
        /// Any exception from the registry or version lookup yields an empty string rather than
        /// failing the binding.
        /// </summary>
        public string AppVersion
        {
            get
            {
                try
                {
                    return GetRegistryAppVersion("SOFTWARE\\velmeLor\\velmeLor SLDController");
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Reads the `Version` value under the given key in `HKEY_LOCAL_MACHINE`. If the key exists
        /// but has no such value, it returns an empty string without falling back. Only when the
        /// key is absent does it return the executing assembly's file version. The `using`
        /// statement disposes the opened key.
        /// </summary>
        private static string GetRegistryAppVersion(string regLocation)
        {
            using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regLocation);
            if (key != null)
            {
                var value = key.GetValue("Version");
                return value != null ? value.ToString() : string.Empty;
            }
            var ver = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return ver.FileVersion != null ? ver.FileVersion : string.Empty;
        }


        /// <summary>
        /// The toolkit generates `SelectedLookupItem` from this field. Each change also makes
        /// `LookupCommand` re-run `CanLookup`, which enables or disables edit and delete.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LookupCommand))]
        private LookupItem? _selectedLookupItem;

        /// <summary>
        /// Cleared and refilled in place by `GetLookupDatasAsync`, so bindings to this collection
        /// instance see the new items.
        /// </summary>
        public ObservableCollection<LookupItem> LookupDatas { get; set; } = new ObservableCollection<LookupItem>();

        /// <summary>
        /// Set from outside this class. When it has entries, the add path of `OnLookup` shows the
        /// `MissingLookups` dialog instead of a blank editor.
        /// </summary>
        public List<string>? MissingLookupsList { get; set; }

        private bool CanHFolder(object arg)
        {
            return true;
        }

        /// <summary>
        /// `Folder` changes only when the dialog returns OK; its setter writes `HotFolderFolder`.
        /// </summary>
        private void OnHFolder(object obj)
        {
            var folderBrowser = new FolderBrowserDialog();
            if (folderBrowser.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            Folder = folderBrowser.SelectedPath;
        }

        private bool CanClose(object arg)
        {
            return !Saving;
        }

        /// <summary>
        /// Set in `OnClose` and never cleared here, so after the first close `CloseCommand` stays
        /// disabled for this instance.
        /// </summary>
        private bool Saving { get; set; }

        /// <summary>
        /// The parameter is expected to be the window; null does nothing. `Saving` is set and the
        /// command re-queried before `Save`, so the close button is disabled while settings are
        /// written.
        /// </summary>
        private void OnClose(object obj)
        {
            if (obj == null)
            {
                return;
            }

            Saving = true;
            CloseCommand?.NotifyCanExecuteChanged();
            Settings.Default.Save();
            ((Window)obj).Close();
        }

        /// <summary>
        /// Edit and delete need a selected item. Any other parameter, including null for the add
        /// path, is always allowed.
        /// </summary>
        private bool CanLookup(object arg)
        {
            switch (arg as string)
            {
                case "delete":
                case "edit":
                    if (SelectedLookupItem == null)
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Branches on the parameter: `"edit"`, `"delete"`, or anything else for adding. Each
        /// branch that does not return early ends by reloading `LookupDatas`, so changes made in
        /// the dialogs or by a deletion show up. A missing selection or a cancelled delete returns
        /// early without reloading.
        /// </summary>
        private async void OnLookup(object obj)
        {
            switch (obj as string)
            {
                case "edit":
                    if (SelectedLookupItem == null)
                    {
                        return;
                    }

                    LookupEdit edit = new(SelectedLookupItem.Id);
                    edit.ShowDialog();
                    break;
                case "delete":
                    if (SelectedLookupItem == null)
                    {
                        return;
                    }

                    // Any answer but OK cancels before anything is deleted.
                    if (System.Windows.MessageBox.Show("Sure you want to delete this: ", "Delete",
                            System.Windows.MessageBoxButton.OKCancel, MessageBoxImage.Question)
                        != System.Windows.MessageBoxResult.OK)
                    {
                        return;
                    }

                    ILookup lookup = new Lookup();
                    // A false result only shows an error; the list is still reloaded afterwards.
                    if (!await lookup.DeleteLookup(SelectedLookupItem.Id))
                    {
                        System.Windows.MessageBox.Show("Could not delete", "Error", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    break;
                default:
                    
                    // When `MissingLookupsList` has entries, they are handed to `MissingLookups`
                    // along with the hot folder path. Otherwise a blank `LookupEdit` is opened for
                    // a new item.
                    if (MissingLookupsList != null && MissingLookupsList.Any())
                    {
                        MissingLookups missing = new(Folder)
                        { LookupList = MissingLookupsList };
                        missing.ShowDialog();
                    }
                    else
                    {
                        LookupEdit newEdit = new();
                        newEdit.ShowDialog();
                    }
                    break;
            }

            await GetLookupDatasAsync();
        }

        private bool CanUpdate()
        {
            return true;
        }

        private async void OnUpdate()
        {
            await AppUpdater.CheckUpdatesAsync(false);
        }

        /// <summary>
        /// This and the similar properties below read and write one `Settings.Default` value each.
        /// They return early when the value is unchanged to avoid a redundant notification, and
        /// raise `PropertyChanged` under their own name.
        /// </summary>
        public bool IsRalrenoEnabled
        {
            get => Settings.Default.EnableRalrenoKiosk;
            set
            {
                if (value == Settings.Default.EnableRalrenoKiosk)
                {
                    return;
                }

                Settings.Default.EnableRalrenoKiosk = value;
                OnPropertyChanged(nameof(IsRalrenoEnabled));
            }
        }

        public bool AllowPrinterSelect
        {
            get => Settings.Default.AllowPrinterSelect;
            set
            {
                if (value == Settings.Default.AllowPrinterSelect)
                {
                    return;
                }

                Settings.Default.AllowPrinterSelect = value;
                OnPropertyChanged(nameof(AllowPrinterSelect));
            }
        }
        /// <summary>
        /// Pairs an `IndexIdPrint` value with the text shown for it in a picker.
        /// </summary>
        public class IndexLookup
        {
            public IndexLookup(IndexIdPrint indexId, string description)
            {
                indexIdPrint = indexId;
                Description = description;
            }

            public IndexIdPrint indexIdPrint { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// Builds a new five-entry list in a fixed order on every read.
        /// </summary>
        public List<IndexLookup> IndexPrints
        {
            get
            {
                return new List<IndexLookup>
                {
                    {new IndexLookup(IndexIdPrint.None,"None" ) },
                    { new IndexLookup(IndexIdPrint.IdAtStart,"ID at start" )},
                    { new IndexLookup(IndexIdPrint.IdAtEnd,"ID at end" )},
                    { new IndexLookup(IndexIdPrint.IndexAtStart, "Index at start")},
                    {new IndexLookup(IndexIdPrint.IndexAtEnd, "Index at end")}
                };
            }
        }
        /// <summary>
        /// Stored as an int in `Settings.Default.IndexPrint` and cast to and from `IndexIdPrint`,
        /// so the setting holds the enum's numeric value.
        /// </summary>
        public IndexIdPrint SelectedIndexPrint
        {
            get => (IndexIdPrint)Settings.Default.IndexPrint;
            set
            {
                if ((int)value == Settings.Default.IndexPrint)
                {
                    return;
                }

                Settings.Default.IndexPrint = (int)value;
                OnPropertyChanged(nameof(SelectedIndexPrint));
            }
        }

        public bool StartServer
        {
            get => Settings.Default.StartServer;
            set
            {
                if (value == Settings.Default.StartServer)
                {
                    return;
                }

                Settings.Default.StartServer = value;
                OnPropertyChanged(nameof(StartServer));
            }
        }

        /// <summary>
        /// Computed on every read.
        /// </summary>
        public string ServerName => Environment.MachineName;
        public string ServerPort
        {
            get => Settings.Default.ServerPort;
            set
            {
                if (value == Settings.Default.ServerPort)
                {
                    return;
                }

                Settings.Default.ServerPort = value;
                OnPropertyChanged(nameof(ServerPort));
            }
        }

        public string ImageflowPort
        {
            get => Settings.Default.ImageflowPort;
            set
            {
                if (value == Settings.Default.ImageflowPort)
                {
                    return;
                }

                Settings.Default.ImageflowPort = value;
                OnPropertyChanged(nameof(ImageflowPort));
            }
        }

        /// <summary>
        /// Backed by the `EnableRemoteOrders` setting, not a setting of the same name.
        /// </summary>
        public bool EnableImageFlow
        {
            get => Settings.Default.EnableRemoteOrders;
            set
            {
                if (value == Settings.Default.EnableRemoteOrders)
                {
                    return;
                }

                Settings.Default.EnableRemoteOrders = value;
                OnPropertyChanged(nameof(EnableImageFlow));
            }
        }

        public string ImageflowServer
        {
            get => Settings.Default.ImageflowServer;
            set
            {
                if (value == Settings.Default.ImageflowServer)
                {
                    return;
                }

                Settings.Default.ImageflowServer = value;
                OnPropertyChanged(nameof(ImageflowServer));
            }
        }

        public string LogoFile
        {
            get => Settings.Default.LogoFile;
            set
            {
                if (value == Settings.Default.LogoFile)
                {
                    return;
                }

                Settings.Default.LogoFile = value;
                OnPropertyChanged(nameof(LogoFile));
            }
        }

        /// <summary>
        /// Resolves the host's own name on every read and keeps only IPv4 addresses. A space
        /// follows each address, so two addresses give `"a b "` with a trailing space, and none
        /// give an empty string.
        /// </summary>
        public string ServerIp
        {
            get
            {
                var ips = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(p => p.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                var sb = new System.Text.StringBuilder();
                foreach (var ip in ips)
                {
                    sb.Append($"{ip} ");
                }
                return $"{sb}";
            }
        }

        public bool NozzleCheck
        {
            get => Settings.Default.NozzleCheck;
            set
            {
                if (Settings.Default.NozzleCheck == value)
                {
                    return;
                }

                Settings.Default.NozzleCheck = value;
                OnPropertyChanged(nameof(NozzleCheck));
            }
        }

        /// <summary>
        /// Stored as an int in the `SLDPrintQuality` setting. When `MainViewData.OrderTimerManage`
        /// exists, the new value is also pushed to its `Quality`, so the change reaches it at once;
        /// otherwise only the setting changes.
        /// </summary>
        public SLDPrintQuality D700Quality
        {
            get => (SLDPrintQuality)Settings.Default.SLDPrintQuality;
            set
            {
                if ((int)value == Settings.Default.SLDPrintQuality)
                {
                    return;
                }

                Settings.Default.SLDPrintQuality = (int)value;
                if (MainViewData.OrderTimerManage is not null)
                {
                    MainViewData.OrderTimerManage.Quality = value;
                }
                OnPropertyChanged(nameof(D700Quality));
            }
        }

        /// <summary>
        /// Backed by `HotFolderFolder`; the same value is passed to the `MissingLookups` dialog in
        /// `OnLookup`.
        /// </summary>
        public string Folder
        {
            get => Settings.Default.HotFolderFolder;
            set
            {
                if (value == Settings.Default.HotFolderFolder)
                {
                    return;
                }
                Settings.Default.HotFolderFolder = value;
                OnPropertyChanged(nameof(Folder));
            }
        }

        public bool EnableHotFolder
        {
            get => Settings.Default.EnableHotFolder;
            set
            {
                if (value == Settings.Default.EnableHotFolder)
                {
                    return;
                }

                Settings.Default.EnableHotFolder = value;
                OnPropertyChanged(nameof(EnableHotFolder));
            }
        }

        public bool DeleteFiles
        {
            get => Settings.Default.HotFolderDelete;
            set
            {
                if (value == Settings.Default.HotFolderDelete)
                {
                    return;
                }

                Settings.Default.HotFolderDelete = value;
                OnPropertyChanged(nameof(DeleteFiles));
            }
        }

        /// <summary>
        /// Backed by the `ArchiveOrders` setting.
        /// </summary>
        public bool ArchiveFiles
        {
            get => Settings.Default.ArchiveOrders;
            set
            {
                if (value == Settings.Default.ArchiveOrders)
                {
                    return;
                }
                Settings.Default.ArchiveOrders = value;
                OnPropertyChanged(nameof(ArchiveFiles));
            }
        }

        /// <summary>
        /// Fetches items through `GetPageSettingsAsync`. On an exception it shows the message and
        /// returns with `LookupDatas` unchanged. The collection is cleared only after a successful
        /// fetch.
        /// </summary>
        public async Task GetLookupDatasAsync()
        {
            IList<LookupItem> items;
            try
            {
                ILookup lookup = new Lookup();
                items = await lookup.GetPageSettingsAsync();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            LookupDatas.Clear();
            foreach (LookupItem item in items)
            {
                LookupDatas.Add(item);
            }
        }

        /// <summary>
        /// Initialized once from settings when the view model is constructed. The toolkit generates
        /// the `Border` property, whose setter calls `OnBorderChanged` after a change.
        /// </summary>
        [ObservableProperty]
        private double _border = Settings.Default.Border;

        [ObservableProperty]
        private double _borderLess = Settings.Default.NoBorder;

        /// <summary>
        /// Writes the new value through to the `Border` setting in memory; it is persisted by a
        /// later `Save`.
        /// </summary>
        partial void OnBorderChanged(double value)
        {
            Settings.Default.Border = value;
        }

        /// <summary>
        /// Writes through to the `NoBorder` setting, which backs `BorderLess`.
        /// </summary>
        partial void OnBorderLessChanged(double value)
        {
            Settings.Default.NoBorder = value;
        }
    }
}
