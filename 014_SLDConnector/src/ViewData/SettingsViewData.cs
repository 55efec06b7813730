/*
 * View model for a settings window whose bound properties mostly read and write Settings.Default
 * directly, raising change notification only when the value differs. Commands cover backup and
 * restore of the data store together with the settings, logo selection, update checks and closing.
 * Backup copies the data store to a timestamped file and stores every non-null setting in it as a
 * string. Restore copies the file back and converts each stored string to the type of the matching
 * current setting. Some setters also push new values to shared objects on MainViewData so running
 * code uses them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using BeltaLix;
using BeltaLix.Ralreno;
using BeltaLix.Enums;
using SLDConnector.Properties;
using SLDConnector.Updater;
using SLDConnector.Views;
using ObveDex;
using ObveDex.CopyData;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Settings = SLDConnector.Properties.Settings;

namespace SLDConnector.ViewData
{
    public class SettingsViewData : ObservableObject
    {
        private string _serverPort;
        private bool _isBackup;
        private string _appVersion;

        public IRelayCommand CloseCommand { get; set; }
        public IRelayCommand LogoFileCommand { get; set; }
        public IRelayCommand UpdateCommand { get; set; }
        public IRelayCommand<object> BackupCommand { get; set; }
        public IRelayCommand HotFolderFolderCommand { get; set; }

        /// <summary>
        /// The backup extension is used both when naming a new backup and in the restore dialog's
        /// filter, so restore lists the files that backup writes.
        /// </summary>
        private const string ext = ".SLDdb";
        private bool _isRalrenoEnabled;
        private IndexIdPrint _indexPrint;
        private string _imageflowServer;
        private string _serverIp;

        /// <summary>
        /// Backup and close can disable themselves through private flags that call
        /// NotifyCanExecuteChanged; the other predicates always return true.
        /// </summary>
        public SettingsViewData()
        {
            CloseCommand = new RelayCommand<object>(OnClose, CanClose);
            UpdateCommand = new RelayCommand(OnUpdate, CanUpdate);
            HotFolderFolderCommand = new RelayCommand<object>(OnHFolder, CanHFolder);
            BackupCommand = new RelayCommand<object>(OnBackup, CanBackup);
            LogoFileCommand = new RelayCommand(OnLogoFile, CanLogoFile);

        }

        private bool CanPageSetup()
        {
            return true;
        }

        private bool CanLogoFile() { return true; }
        private void OnLogoFile()
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "png files|*.png|jpg files| *.jpg";  //jpg or png only
            dialog.Title = "Select a logo file";
            // The chosen path goes through LogoFile, which writes the setting and raises change
            // notification; cancelling leaves the setting unchanged.
            if (dialog.ShowDialog() == true)
            {
                LogoFile = dialog.FileName;
            }
        }

        private bool CanBackup(object arg)
        {
            return !isBackup;
        }

        /// <summary>
        /// The setter notifies BackupCommand, so controls bound to it are disabled while a backup
        /// or restore runs and enabled again when the flag returns to false.
        /// </summary>
        private bool isBackup
        {
            get { return _isBackup; }
            set
            {
                if (_isBackup == value) return;
                _isBackup = value;
                BackupCommand.NotifyCanExecuteChanged();
            }
        }


        /// <summary>
        /// The command parameter selects the action: the string "backup" or "restore". Any other
        /// value only sets and then clears the busy flag.
        /// </summary>
        private async void OnBackup(object obj)
        {
            isBackup = true;
            string sObj = obj as string;
            string startInDirectory = null;
            // Both dialogs open in the folder of the last backup or restore file if that folder
            // still exists; otherwise the dialog's default folder is used.
            if (!string.IsNullOrWhiteSpace(Settings.Default.LastBackup))
            {
                startInDirectory = Path.GetDirectoryName(Settings.Default.LastBackup);
                if (!Directory.Exists(startInDirectory)) startInDirectory = null;
            }
            if (sObj == "backup")
            {
                var fbd = new FolderBrowserDialog();
                if (startInDirectory != null) fbd.InitialDirectory = startInDirectory;
                fbd.Description = "Specify the folder where the backup will be saved";
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    // The yyMMdd-HHmmss stamp gives names such as
                    // SLDConnector_YYMMDD-HHMMSS.SLDdb, which the restore filter SLDConnector_*
                    // matches.
                    var fileName = "SLDConnector_" + DateTime.Now.ToString("yyMMdd-HHmmss") + ext;
                    var fullFilenName = Path.Combine(fbd.SelectedPath, fileName);
                    // The parameterless BackupRestore is the live data store and the one given a
                    // path is the backup file. CopyTo copies from the source to the argument, so
                    // Restore reverses the same pair to copy back.
                    IBackupRestore dataSource = new BackupRestore();
                    IBackupRestore dataBackup = new BackupRestore(fullFilenName);

                    bool success = await dataSource.CopyTo(dataBackup);
                    Dictionary<string, string> allSettings = new Dictionary<string, string>();
                    // Every setting is flattened to a string for SaveSettingsAsync. A
                    // StringCollection is joined with '|', so a collection holding A and B becomes
                    // "A|B"; other values use ToString. GetSettings parses these strings back.
                    foreach (SettingsProperty s in Settings.Default.Properties)
                    {
                        var value = Settings.Default[s.Name];
                        // A setting never saved (e.g. DisabledPrinters) is null; it is left out, so a
                        // restore keeps its current value.
                        if (value is null) continue;
                        allSettings.Add(s.Name, value is StringCollection collection ? string.Join("|", collection.Cast<string>()) : value.ToString());
                    }
                    // Settings are written whether or not the data copy succeeded; only the
                    // message, LastBackup and its save depend on success.
                    await dataBackup.SaveSettingsAsync(allSettings);

                    if (success)
                    {
                        MessageBox.Show("Data backed up to " + fullFilenName, "Backup", MessageBoxButton.OK, MessageBoxImage.Information);
                        // LastBackup is saved at once, and its change is announced so the
                        // displayed path and the next dialog's start folder follow it.
                        Settings.Default.LastBackup = fullFilenName;
                        Settings.Default.Save();
                        OnPropertyChanged(nameof(LastBackup));
                    }
                    else
                    {
                        MessageBox.Show("Data NOT backed up to " + fullFilenName + ". There was an error", "Backup", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else if (sObj == "restore")
            {
                var ofd = new OpenFileDialog();
                ofd.Filter = $"database|SLDConnector_*{ext}|all files|*.*";
                if (startInDirectory != null) ofd.InitialDirectory = startInDirectory;
                if (ofd.ShowDialog() == true)
                {
                    await Restore(ofd.FileName);
                }
            }
            isBackup = false;
        }

        /// <summary>
        /// Copies the chosen file into the live data store first and reads and applies settings
        /// only if that copy succeeds. An exception while applying settings still reports the data
        /// as restored, with a warning line added to the message.
        /// </summary>
        private async Task Restore(string fileName)
        {
            IBackupRestore dataDest = new BackupRestore();
            IBackupRestore dataSource = new BackupRestore(fileName);
            bool success = await dataSource.CopyTo(dataDest);
            if (!success)
            {
                MessageBox.Show("Data NOT restored from " + fileName + ". There was an error", "Restore", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Dictionary<string, string> settingsDictionary = await dataSource.GetSettingsAsync();
            bool successSettings;

            try
            {
                GetSettings(settingsDictionary);
                successSettings = true;
            }
            catch (Exception )
            {
                successSettings = false;
            }
            StringBuilder message = new StringBuilder();
            message.AppendLine($"Data restored from {fileName}");
            if (!successSettings)
            {
                message.AppendLine($"Warning: Some settings not restored from {fileName}");
            }
            MessageBox.Show(message.ToString(), "Restore",  MessageBoxButton.OK, MessageBoxImage.Information);
            // Recording the restored file as LastBackup makes the next backup or restore dialog
            // start in its folder.
            Settings.Default.LastBackup = fileName;
            Settings.Default.Save();
        }

        /// <summary>
        /// Matches each stored key to an existing setting and converts the string to the runtime
        /// type of that setting's current value. Keys with no matching setting are skipped. A value
        /// that fails to parse as a bool, number or Guid leaves the current value unchanged. A
        /// setting whose current value is null or of a type not listed here is not changed.
        /// </summary>
        private void GetSettings(Dictionary<string, string> settingsDictionary)
        {
            var allSettingsGet = Settings.Default.Properties.OfType<SettingsProperty>().ToList();
            foreach (var settingPair in settingsDictionary)
            {
                // get the type of the current value
                SettingsProperty existingSetting = allSettingsGet.FirstOrDefault(p => p.Name == settingPair.Key);
                if (existingSetting == null)
                {
                    continue;// this setting is no longer used
                }

                var currentValue = Settings.Default[settingPair.Key];
                // convert if necessary
                if (currentValue is string)
                {
                    Settings.Default[settingPair.Key] = settingPair.Value;
                }
                else if (currentValue is bool)
                {
                    if (bool.TryParse(settingPair.Value, out bool b))
                    {
                        Settings.Default[settingPair.Key] = b;
                    }
                }
                else if (currentValue is double)
                {
                    if (double.TryParse(settingPair.Value, out double d))
                    {
                        Settings.Default[settingPair.Key] = d;
                    }
                }
                else if (currentValue is StringCollection)
                {
                    StringCollection newValue = new StringCollection();
                    var parts = settingPair.Value.Split('|');
                    foreach (var item in parts)
                    {
                        newValue.Add(item);
                    }
                    Settings.Default[settingPair.Key] = newValue;
                }
                else if (currentValue is int)
                {
                    if (int.TryParse(settingPair.Value, out int i))
                    {
                        Settings.Default[settingPair.Key] = i;
                    }
                }
                else if (currentValue is long)
                {
                    if (long.TryParse(settingPair.Value, out long i))
                    {
                        Settings.Default[settingPair.Key] = i;
                    }
                }
                else if (currentValue is byte)
                {
                    if (byte.TryParse(settingPair.Value, out byte i))
                    {
                        Settings.Default[settingPair.Key] = i;
                    }
                }
                else if (currentValue is short)
                {
                    if (short.TryParse(settingPair.Value, out short i))
                    {
                        Settings.Default[settingPair.Key] = i;
                    }
                }
                else if (currentValue is Guid)
                {
                    if (Guid.TryParse(settingPair.Value, out Guid i))
                    {
                        Settings.Default[settingPair.Key] = i;
                    }
                }
            }
        }

        /// <summary>
        /// The value is read from the settings on each get; OnBackup raises the change notification
        /// that makes views read it again.
        /// </summary>
        public string LastBackup => Settings.Default.LastBackup;

        public string AppVersion => GetUserRegistryAppVersion("SOFTWARE\\velmeLor\\GARVAREN SLDConnector");

        /// <summary>
        /// Reads the Version value from the given key under HKEY_LOCAL_MACHINE. If the key is
        /// absent, it falls back to the file version of the executing assembly. If the key exists
        /// but has no Version value, it returns an empty string without falling back.
        /// </summary>
        private string GetUserRegistryAppVersion(string regLocation)
        {
            using RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regLocation);
            if (regkey != null)
            {
                var regvalue = regkey.GetValue("Version");
                return regvalue != null ? regvalue.ToString() : string.Empty;
            }
            else
            {
                FileVersionInfo appverInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                return appverInfo.FileVersion != null ? appverInfo.FileVersion : string.Empty;
            }
        }

        #region MissingLookups
        public List<string> MissingLookupsList
        {
            get; set;
        }
        #endregion

        private bool CanHFolder(object arg)
        {
            return true;
        }

        private void OnHFolder(object obj)
        {
            var fbd = new FolderBrowserDialog();
            fbd.ShowDialog();
        }

        private bool CanClose(object arg)
        {
            return !Saving;
        }

        private bool Saving { get; set; }

        /// <summary>
        /// Sets the flag and notifies before saving so the command cannot run again; Saving is
        /// never reset here. Settings are saved, then the window passed as the command parameter is
        /// closed if one is given.
        /// </summary>
        private void OnClose(object obj)
        {
            Saving = true;
            CloseCommand.NotifyCanExecuteChanged();

            Settings.Default.Save();
            if (obj != null) ((Window)obj).Close();
        }

        private bool CanLookup(object arg)
        {
            switch (arg as string)
            {
                case "delete":
                    break;
                case "edit":
                    break;
                default:
                    break;
            }
            return true;
        }

        private bool CanUpdate()
        {
            return true;
        }

        /// <summary>
        /// A non-silent check, so every outcome, including errors, is reported in a message box.
        /// </summary>
        private async void OnUpdate()
        {
            await AppUpdater.CheckUpdatesAsync(false);
        }

        /// <summary>
        /// Like most properties below, the getter reads Settings.Default and the setter returns
        /// early on an equal value, writes the setting and raises change notification. Values
        /// persist to disk only when Settings.Default.Save runs, as in OnClose, backup and restore.
        /// </summary>
        public bool IsRalrenoEnabled
        {
            get { return Settings.Default.EnableRalrenoKiosk; }
            set
            {
                if (value == Settings.Default.EnableRalrenoKiosk) return;
                  Settings.Default.EnableRalrenoKiosk = value;
                OnPropertyChanged(nameof(IsRalrenoEnabled));
            }

        }

        /// <summary>
        /// Each get constructs a new RalrenoData object, so every read returns a separate instance.
        /// </summary>
        public IRalrenoData RalrenoData
        {
            get
            {
                ObveDex.RalrenoData iRalrenoData = new ObveDex.RalrenoData();
                return iRalrenoData;
            }
        }

        public bool AllowPrinterSelect
        {
            get { return Settings.Default.AllowPrinterSelect; }
            set
            {
                if (value == Settings.Default.AllowPrinterSelect) return;
                Settings.Default.AllowPrinterSelect = value;
                // The flag is also pushed into the running order timer manager when one exists, so
                // processing in progress uses the new value.
                if (MainViewData.OrderTimerManage != null) MainViewData.OrderTimerManage.AllowPrinterSelect = value;
                OnPropertyChanged(nameof(AllowPrinterSelect));
            }
        }

        /// <summary>
        /// Each get builds a new list that pairs enum values with display labels, for a selector
        /// bound to SelectedIndexPrint.
        /// </summary>
        public List<IndexLookup> IndexPrints
        {
            get
            {
                return new List<IndexLookup>()
                {
                    new IndexLookup(IndexIdPrint.None, "None"),
                    new IndexLookup(IndexIdPrint.Start, "ID at start"),
                    new IndexLookup(IndexIdPrint.End, "ID at end"),
                    new IndexLookup(IndexIdPrint.IndexStart, "Index at start"),
                    new IndexLookup(IndexIdPrint.IndexEnd, "Index at end"),
                };
            }
        }

        public IndexIdPrint SelectedIndexPrint
        {
            // The setting is stored as an int and cast to and from IndexIdPrint.
            get { return (IndexIdPrint)Settings.Default.IndexPrint; }
            set
            {
                if ((IndexIdPrint)Settings.Default.IndexPrint == value) return;
                Settings.Default.IndexPrint = (int)value;
                OnPropertyChanged(nameof(SelectedIndexPrint));
            }
        }

        public bool StartServer
        {
            get { return Settings.Default.StartServer; }
            set
            {
                if (value == Settings.Default.StartServer) return;
                Settings.Default.StartServer = value;
                OnPropertyChanged(nameof(StartServer));
            }
        }



        public string ServerName => System.Environment.MachineName;

        public string ServerPort
        {
            get { return Settings.Default.ServerPort; }
            set
            {
                if (value == Settings.Default.ServerPort) return;
                Settings.Default.ServerPort = value;
                OnPropertyChanged(nameof(ServerPort));
            }
        }

        public string ImageflowPort
        {
            get { return Settings.Default.ImageflowPort; }
            set
            {
                if (value == Settings.Default.ImageflowPort) return;
                Settings.Default.ImageflowPort = value;
                OnPropertyChanged(nameof(ImageflowPort));
            }
        }


        /// <summary>
        /// The property is exposed as EnableImageFlow but backed by the EnableRemoteOrders setting.
        /// </summary>
        public bool EnableImageFlow
        {
            get { return Settings.Default.EnableRemoteOrders; }
            set
            {
                if (value == Settings.Default.EnableRemoteOrders) return;
                Settings.Default.EnableRemoteOrders = value;
                OnPropertyChanged(nameof(EnableImageFlow));
            }
        }

        public string ImageflowServer
        {
            get { return Settings.Default.ImageflowServer; }
            set
            {
                if (value == Settings.Default.ImageflowServer) return;
                Settings.Default.ImageflowServer = value;
                OnPropertyChanged(nameof(ImageflowServer));
            }
        }

        public string LogoFile
        {
            get { return Settings.Default.LogoFile; }
            set
            {
                if (value == Settings.Default.LogoFile) return;
                Settings.Default.LogoFile = value;
                OnPropertyChanged(nameof(LogoFile));
            }
        }

        /// <summary>
        /// Resolves the local host name on every get and keeps only IPv4 addresses. Each address is
        /// wrapped in spaces and the whole list in parentheses, so addresses A and B give " ( A  B
        /// )", and no addresses give " ()".
        /// </summary>
        public string ServerIp
        {
            get
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                var garvaren = host.AddressList.Where(p => p.AddressFamily == AddressFamily.InterNetwork);
                StringBuilder sb = new StringBuilder();
                foreach (var ipaddress in garvaren)
                {
                    sb.Append($" {ipaddress} ");
                }
                return $" ({sb.ToString()})";
            }
        }

        public bool NozzleCheck
        {
            get { return Settings.Default.NozzleCheck; }
            set
            {
                if (Settings.Default.NozzleCheck == value) return;
                Settings.Default.NozzleCheck = value;
                OnPropertyChanged(nameof(NozzleCheck));
            }
        }

        public bool IsMetric
        {
            get { return Settings.Default.IsMetric; }
            set
            {
                if (Settings.Default.IsMetric == value) return;
                Settings.Default.IsMetric = value;
                // The new unit choice is copied to each entry in MainViewData.PrinterStatuses so
                // their displays switch at once.
                foreach (var item in MainViewData.PrinterStatuses)
                {
                    item.IsMetric = value;
                }
                OnPropertyChanged(nameof(IsMetric));
            }
        }

        public SLDPrintQuality D700Quality
        {
            // Kept in the int setting SLDPrintQuality and cast to and from SLDPrintQuality. The
            // setter also forwards the value to the order timer manager when one exists.
            get { return (SLDPrintQuality)Settings.Default.SLDPrintQuality; }
            set
            {
                if ((int)value == Settings.Default.SLDPrintQuality) return;
                Settings.Default.SLDPrintQuality = (int)value;
                if (MainViewData.OrderTimerManage != null) MainViewData.OrderTimerManage.Quality = value;
                OnPropertyChanged(nameof(D700Quality));
            }
        }

        /// <summary>
        /// Pairs an IndexIdPrint value with its display text for the IndexPrints list.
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


    }
}
