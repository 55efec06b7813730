/*
 * Main-window view model that opens the SL-D printers, tracks order and printer progress in two
 * static observable collections, and forwards that progress to the gRPC status manager and, for
 * kiosk orders, to XML status files. StartMainViewDataAsync starts the printer instance with a
 * 30-second cap. StartTimer and ResetPrintersAsync build a fresh order processor and
 * OrderTimerManage, after which StartServer must run again so the server uses the current
 * processor. The settings dialog stops the order timer, re-applies every setting, then rebuilds
 * the processor and restarts the server and XML folder polling. Command enabled states are
 * refreshed explicitly after each state change, on the UI dispatcher where events may arrive from
 * other threads.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObveDex;
using BeltaLix.Ralreno;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Message;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using SLDOutput;
using SLDOutput.Event;
using SLDStatus;
using System.Collections.ObjectModel;
using System.Windows;
using SLDConnector.ViewData;
using System.Data;
using PrinterController;
using System.Windows.Documents;
using SLDConnector.Server;
using SLDConnector.RalrenoKioskPoller;
using XmlLibrary;
using GrpcServerLibrary;
using System.Windows.Threading;

namespace SLDConnector.Views;

    public partial class MainViewData: ObservableObject, IDisposable
    {
        private const string AppKey = @"Software\velmeLor\IPS-SLDConnector";
        /// <summary>
        /// Replaced by SetOrderProcessingOpenPrinters on every StartTimer call; StartServer hands
        /// over whichever instance is current, so the server must be restarted after each
        /// replacement.
        /// </summary>
        public  IOrderProcessing? _orderProcessing;
        /// <summary>
        /// Null until the first StartTimer call, so every use in this class checks for null;
        /// StartTimer replaces it with a new instance built around the new processor.
        /// </summary>
        public static SLDConnector.OrderTimer.OrderTimerManage? OrderTimerManage;
        /// <summary>
        /// Backing field for Started, which gates the settings command.
        /// </summary>
        private bool _started = false;
        /// <summary>
        /// The generated SelectedWaitingOrderStatus property re-queries Cancel and Remove, so both
        /// buttons follow the grid selection.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
        [NotifyCanExecuteChangedFor(nameof(RemoveCommand))]
        private WaitingOrderStatus? _selectedWaitingOrderStatus;
        [ObservableProperty]
        private bool _waitingHotfolder;
        /// <summary>
        /// Seeded from the stored IndexPrint setting and written back by OnIdPrintChanged;
        /// IndexPrintEnabled and IndexPrint are both derived from it, hence the two change
        /// notifications.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IndexPrintEnabled))]
        [NotifyPropertyChangedFor(nameof(IndexPrint))]
        private IndexIdPrint _idPrint = (IndexIdPrint)Properties.Settings.Default.IndexPrint;

        /// <summary>
        /// Static rows for waiting and printing splits, keyed in practice by SplitOrderId; new rows
        /// are added through the UI dispatcher because status events can arrive off the UI thread.
        /// </summary>
        public static ObservableCollection<WaitingOrderStatus> OrderStatuses { get; set; } = new();
        /// <summary>
        /// One row per open printer, cleared and rebuilt by ResetPrintersAsync; row names feed the
        /// saved list of disabled printers.
        /// </summary>
        public static ObservableCollection<PrinterPrintingStatus> PrinterStatuses { get; set; } = new();

        /// <summary>
        /// The IndexPrintEnabled getter derives from IdPrint, so this field serves only the
        /// setter's equality check.
        /// </summary>
        private bool _indexPrintEnabled;
        /// <summary>
        /// Raised once by OnClose, after the disabled printers are saved and the order timer is
        /// stopped.
        /// </summary>
        public event EventHandler? closeEvent;
        public IRelayCommand CloseCommand { get; set; }
        public IRelayCommand CancelCommand { get; set; }
        public IRelayCommand RemoveCommand { get; set; }
        public IRelayCommand ResetCommand { get; set; }
        public IRelayCommand NozzleCheckCommand { get; set; }
        public IRelayCommand SettingsCommand { get; set; }
        public IRelayCommand RescanCommand { get; set; }

        private string _title = "IPS SLD Connector";

        /// <summary>
        /// The commands are created first because the isClosing setter calls
        /// CloseCommand.NotifyCanExecuteChanged and would fail on a null command.
        /// </summary>
        public MainViewData()
        {
            SettingsCommand = new RelayCommand(OnSettings, CanSettings);
            CancelCommand = new RelayCommand(OnCancel, CanCancel);
            ResetCommand = new RelayCommand(OnReset, CanReset);
            NozzleCheckCommand = new RelayCommand(WakeUp, CanNozzleCheck);
            RescanCommand = new RelayCommand(OnRescanAsync, CanRescan);
            CloseCommand = new RelayCommand(OnClose, CanClose);
            RemoveCommand = new RelayCommand(OnRemove, CanRemove);
            // A static event, so ManageBusyOrders keeps a reference to this instance for as long
            // as the subscription exists.
            SLDOutput.ManageBusyOrders.PrintItemEvent += CommonLookups_PrintItemEvent;
        }

        private bool CanRemove()
        {
            // Enabled when at least one row has reached Finished.
            return OrderStatuses.Any(p => p.FinishType == SuccessStatus.Finished);
        }

        private void OnRemove()
        {
            // ToList takes a snapshot, because removing items from the live collection while
            // enumerating it throws InvalidOperationException.
            foreach (var orderStatus in OrderStatuses.Where(p => p.FinishType == SuccessStatus.Finished).ToList())
            {
                OrderStatuses.Remove(orderStatus);
            }
            // After the removal no Finished rows remain, so the refresh disables the button.
            RemoveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// The int payload is ignored; only IsPrinting is re-announced so bindings and the
        /// nozzle-check state re-read it.
        /// </summary>
        private void CommonLookups_PrintItemEvent(object? sender, int e)
        {
            OnPropertyChanged(nameof(IsPrinting));
        }

        /// <summary>
        /// The guard makes a second close request a no-op. Example: with printers A, B and C where
        /// only B is disabled, the saved list becomes exactly {B}.
        /// </summary>
        private void OnClose()
        {
            if (isClosing)
            {
                return;
            }
            isClosing = true;
            // A new collection replaces the stored one, so names of printers that are no longer
            // listed drop out.
            Properties.Settings.Default.DisabledPrinters = new System.Collections.Specialized.StringCollection();
            foreach (var printerStatus in PrinterStatuses)
            {
                if (!printerStatus.printerStatusSelection.IsEnabled)
                    Properties.Settings.Default.DisabledPrinters.Add(printerStatus.printerStatusSelection.Name);
            }
            Properties.Settings.Default.Save();
            StopTimer();
            closeEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Applies the saved names to the existing rows; a saved name with no matching row is
        /// skipped.
        /// </summary>
        public void SetDisabled()
        {
            foreach (var defaultDisabledPrinter in Properties.Settings.Default.DisabledPrinters)
            {
                var printer = PrinterStatuses.FirstOrDefault(p => p.printerStatusSelection.Name == defaultDisabledPrinter);
                if (printer != null)
                {
                    printer.printerStatusSelection.IsEnabled = false;
                }
            }
        }

        private bool CanClose()
        {
            return !isClosing;
        }

        private bool isClosing1;

        /// <summary>
        /// Wrapping the field lets every change refresh the close command.
        /// </summary>
        private bool isClosing
        {
            get
            {
                return isClosing1;
            }
            set
            {
                isClosing1 = value;
                CloseCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Races PrinterInstance.Start against a 30-second delay. It returns true only if Start
        /// reported success before WhenAny returned; a slow start or a missing printer yields
        /// false, and a slow start keeps running in the background.
        /// </summary>
        public async Task<bool> StartMainViewDataAsync()
        {
            Title = "IPS SLD Connector";
            EventClass.D700Message += D700StatusD700Message;
            List<Task> tasks = new List<Task>();
            bool isCompleted = false;
            tasks.Add(
                Task.Run(() =>
                {
                    var isStarted = PrinterInstance.Instance.Start();
                    if (!isStarted)
                    {
                        MessageBox.Show("No Mivolix SL-D printers are registered. Install the driver and connect a printer",
                        "No SL printers", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // Written from the worker task and read after WhenAny, so the result reflects
                    // whatever had happened by the time the first task finished.
                    isCompleted = true;
                }));
            tasks.Add(Task.Delay(30000));
            await Task.WhenAny(tasks);
            return isCompleted;
        }

        public string Title
        {
            get => _title;
            private set
            {
                if (_title == value)
                {
                    return;
                }
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Read from settings on every access; OnSettings raises the change after the dialog
        /// closes.
        /// </summary>
        public SLDPrintQuality D700Quality =>
            (SLDPrintQuality)Properties.Settings.Default.SLDPrintQuality;

        /// <summary>
        /// The setter writes the setting and forwards the value to the current OrderTimerManage if
        /// one exists; it is persisted only when Settings.Save runs later, as in OnClose or
        /// OnSettings.
        /// </summary>
        public bool AllowPrinterSelect
        {
            get => Properties.Settings.Default.AllowPrinterSelect;
            set
            {
                if (value == Properties.Settings.Default.AllowPrinterSelect)
                {
                    return;
                }

                Properties.Settings.Default.AllowPrinterSelect = value;
                if (OrderTimerManage is not null)
                    OrderTimerManage.AllowPrinterSelect = value;
                OnPropertyChanged(nameof(AllowPrinterSelect));
            }
        }

        /// <summary>
        /// Maps the reset state to text and logs it with an empty order. Add2List falls back to a
        /// lookup by MachineID only when printerName is empty.
        /// </summary>
        private void D700StatusD700Message(string printerName, Error d700Error)
        {
            var reset = d700Error.IsReset switch
            {
                ErrorReset.Reset => "Has been reset",
                ErrorReset.Waiting => "Waiting to be reset",
                _ => "Notify",
            };
            Add2List(d700Error.MachineID, "", printerName, $"{d700Error.ErrorString1}: {reset}");
            // A new error may be resettable, so the reset command's enabled state is refreshed (on the UI thread).
            Application.Current.Dispatcher.InvokeAsync(Reset);
        }

        private bool CanRescan()
        {
            return true;
        }

        /// <summary>
        /// Exceptions are caught here because one escaping an async void method would be raised on
        /// the dispatcher.
        /// </summary>
        private async void OnRescanAsync()
        {
            try
            {
                await ResetPrintersAsync();
                // ResetPrintersAsync replaces _orderProcessing, so the server is started again on the new one.
                await StopServer();
                await StartServer();
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot re-scan due to an error", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private bool CanSettings()
        {
            return Started;
        }

        /// <summary>
        /// The settings command stays disabled until this becomes true.
        /// </summary>
        public bool Started
        {
            get => _started;
            set
            {
                if (_started == value)
                {
                    return;
                }
                _started = value;
                SettingsCommand.NotifyCanExecuteChanged();
            }
        }

        private async void OnSettings()
        {
            await OnSettings(false);
        }

        /// <summary>
        /// The order timer is stopped first so no orders are taken while settings change. After the
        /// dialog the settings are re-applied in order: Ralreno data, ServiceManager, a rebuilt
        /// processor, the server, the re-enabled timer, XML polling, then refreshed bindings.
        /// </summary>
        private async Task OnSettings(bool isKiosk)
        {
            StopTimer();
            Settings? settings = new();
            try
            {
                // ShowDialog blocks until the dialog closes; the save is skipped if it throws.
                settings.ShowDialog();
                Properties.Settings.Default.Save();
            }
            catch (Exception)
            {
                MessageBox.Show("There was an error, try again later", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Runs even after a dialog error, storing whatever index and quality values are
            // current.
            await ((IRalrenoData)new RalrenoData()).AddRalrenoSettingsAsync(
                (IndexIdPrint)Properties.Settings.Default.IndexPrint,
                (SLDPrintQuality)Properties.Settings.Default.SLDPrintQuality);
            ServiceManager? serviceManager = ServiceManager.ServiceManagerInstance;
            serviceManager.Server = Properties.Settings.Default.ImageflowServer;
            serviceManager.Port = Properties.Settings.Default.ImageflowPort;
            serviceManager.IsEnabled = Properties.Settings.Default.EnableRemoteOrders;
            // StartTimer replaces _orderProcessing, so the server is started again on the new one.
            StartTimer(Properties.Settings.Default.NozzleCheck);
            // When StartServer is off, the server is stopped so it does not keep serving the
            // replaced processor.
            if (Properties.Settings.Default.StartServer)
            {
                await StopServer();
                await StartServer();
            }
            else
            {
                await StopServer();
            }
            // The new OrderTimerManage from StartTimer is enabled only after the server has been
            // handled.
            if (OrderTimerManage is not null)
                OrderTimerManage.TimerEnabled = true;
            await StartXml();
            OnPropertyChanged(nameof(AllowPrinterSelect));
            OnPropertyChanged(nameof(D700Quality));
        }

        /// <summary>
        /// Does nothing when the setting is off or before the first StartTimer call has created a
        /// processor. ServiceManager is refreshed here too, so the rescan path also uses the
        /// current settings.
        /// </summary>
        public async Task StartServer()
        {
            if (Properties.Settings.Default.StartServer && _orderProcessing is not null)
            {
                ServiceManager? serviceManager = ServiceManager.ServiceManagerInstance;
                serviceManager.Server = Properties.Settings.Default.ImageflowServer;
                serviceManager.Port = Properties.Settings.Default.ImageflowPort;
                serviceManager.IsEnabled = Properties.Settings.Default.EnableRemoteOrders;
                await ServerStarter.ServerStarterInstance.StartServer(_orderProcessing);
            }
        }

        public async Task StopServer()
        {
            // Unconditional, so it is safe to call whether or not the server was started.
            await ServerStarter.ServerStarterInstance.StopServer();
        }

        private bool CanNozzleCheck()
        {
            // Nozzle checks are blocked while anything is queued or printing.
            return !IsPrinting;
        }

        private async void WakeUp()
        {
            // Runs the wake-up on a pool thread so the UI stays responsive.
            await Task.Run(() => XmlCommands.WakeUp());
        }

        private bool CanReset()
        {
            // Enabled while EventClass still holds events awaiting a reset.
            return EventClass.NotifyEventArgsToReset.Any();
        }

        private void OnReset()
        {
            // Clears the events first so CanReset then returns false.
            EventClass.ResetEvents();
            Reset();
        }

        private void Reset()
        {
            ResetCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// The whole body runs on a pool thread. When printers are already open, it stops the
        /// status and order timers, clears the rows, closes the printers and empties both
        /// controller lists, so OpenPrinters in StartTimer starts from nothing. It then rebuilds
        /// the processor, re-adds the rows with the saved disabled flags and re-enables the order
        /// timer.
        /// </summary>
        public async Task ResetPrintersAsync()
        {
            await Task.Run(async () =>
            {
                // On the first scan no printers are open, so the teardown is skipped.
                if (GarveVex.SldPrintController.OpenPrinterList.Any())
                {
                    GetCurrentStatus.StopTimer();

                    if (OrderTimerManage is not null)
                        OrderTimerManage.TimerEnabled = false;

                    // Awaited, so the old rows are gone before AddPrinters2Main adds new ones.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        PrinterStatuses.Clear();
                    });
                    if (!PrinterManager.ClosePrinters(10000))
                    {
                        MessageBox.Show("Could not close a priinter successfully", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    GarveVex.SldPrintController.OpenPrinterList.Clear();
                    GarveVex.SldPrintController.PrintControllerList.Clear();
                }
                try
                {
                    // A failure is reported but the rebuild continues with whatever printers were
                    // opened.
                    StartTimer(Properties.Settings.Default.NozzleCheck);
                }
                catch (Exception e)
                {
                    MessageBox.Show($"Failed to start timer {Environment.NewLine} {e}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // A null setting yields an empty list; null entries are skipped.
                var disabled = new List<string>();

                if (Properties.Settings.Default.DisabledPrinters is not null)
                {
                    foreach (var d in Properties.Settings.Default.DisabledPrinters)
                    {
                        if (d is not null)
                            disabled.Add(d);
                    }
                }
                await AddPrinters2Main(disabled);
                if (OrderTimerManage is not null)
                    OrderTimerManage.TimerEnabled = true;
            });
        }

        /// <summary>
        /// Printers are added in key order, each on the UI dispatcher because PrinterStatuses is
        /// bound to the view. A printer whose name is in the disabled list has IsEnabled cleared as
        /// its row is built.
        /// </summary>
        private async Task AddPrinters2Main(IList<string> disabled)
        {
            var printers = GarveVex.SldPrintController.OpenPrinterList.OrderBy(p => p.Key);
            foreach (var item in printers)
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    PrinterPrintingStatus printerStatus = new();
                    printerStatus.PrinterHandle = item.Value.Handle;
                    printerStatus.PrinterModelEnum = item.Value.PrinterModelEnum;
                    printerStatus.Message = item.Value.Status.ToString();
                    printerStatus.printerStatusSelection = item.Value;
                    printerStatus.IsMetric = Properties.Settings.Default.IsMetric;
                    if (disabled.Contains(printerStatus.printerStatusSelection.Name))
                    {
                        printerStatus.printerStatusSelection.IsEnabled = false;
                    }
                    PrinterStatuses.Add(printerStatus);
                });
            }
        }

        public void StartTimer(bool nozzleCheck)
        {
            // OpenPrinters runs inside this call and fills OpenPrinterList, which GetMedias reads
            // next, so the order matters.
            SetOrderProcessingOpenPrinters(nozzleCheck);

            GetCurrentStatus.GetCurrentStatusInstance.StartTimer();
            GetMedias();
        }

        /// <summary>
        /// Builds a processor from the temp path, the sRGB profile, the logo file and the metric
        /// setting. It subscribes to both of its events, opens the printers with the nozzle-check
        /// flag, then wraps it in a new OrderTimerManage with the stored quality.
        /// </summary>
        private void SetOrderProcessingOpenPrinters(bool nozzleCheck)
        {
            string tempPath = PrepareOrder.GetTempPath();
            _orderProcessing = new SldControl.OrderProcessing(
                tempPath, ImageManage.ProfileSource.sRGB, Properties.Settings.Default.LogoFile,
                Properties.Settings.Default.IsMetric);

            // now this is send to mainviewdata OrderStatusEvent, and the rest of the functions it calls the Server
            _orderProcessing.OrderProcessingStatusEvent += _orderProcessing_OrderStatusEvent;
            _orderProcessing.PrinterStatusEvent += _orderProcessing_SldPrinterStatus;

            _orderProcessing.OpenPrinters(nozzleCheck);

            OrderTimerManage = new SLDConnector.OrderTimer.OrderTimerManage(_orderProcessing, Properties.Settings.Default.AllowPrinterSelect);
            OrderTimerManage.Quality = (SLDPrintQuality)Properties.Settings.Default.SLDPrintQuality;
        }

        private void GetMedias()
        {
            // Each open printer becomes a name, model and handle tuple for the media query.
            var data = GarveVex.SldPrintController.OpenPrinterList.Select(p =>
                    (p.Value.Name, p.Value.PrinterModelEnum, p.Value.Handle)).ToList();

            // With no open printers the query is skipped and MediaPrinters keeps its previous
            // value.
            if (data.Any())
            {
                try
                {
                    MediaData.MediaPrinters = GarveVex.PicInterop.GetMedias(data);
                }
                catch (Exception)
                {
                    MessageBox.Show("Media failure", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// With kiosk mode on and folders configured, it loads the stored index and quality into
        /// the XML manager before starting its timers, so the first scan already uses them.
        /// </summary>
        public async Task StartXml()
        {
            var xmlInstance = XmlManage.XmlManageInstance();
            // Detached first, so the handler is attached once however often this runs.
            xmlInstance._xmlOrderProcessing.OrderMessageNotify -= _orderProcessing_OrderStatusEvent;
            xmlInstance._xmlOrderProcessing.OrderMessageNotify += _orderProcessing_OrderStatusEvent;
            if (!Properties.Settings.Default.EnableRalrenoKiosk)
            {
                // The status handler stays attached even when the timers are stopped.
                xmlInstance.StopTimers(true);
                return;
            }
            List<string> folders = await ((IRalrenoData)new RalrenoData()).GetRalrenoFolderListAsync();
            // With no folders configured, the timers are stopped, so a folder removed last is not read.
            if (!folders.Any())
            {
                xmlInstance.StopTimers(true);
                return;
            }
            var (indexIdPrint, sLDPrintQuality) = await ((IRalrenoData)new RalrenoData()).GetRalrenoIndexQualityAsync();
            xmlInstance.SetIndexQuality(indexIdPrint, sLDPrintQuality);
            xmlInstance.StartTimers(folders);
        }

        /// <summary>
        /// Async void handler: updates the waiting row, refreshes Cancel and Remove, then updates
        /// the printer row matched on both handle and model. Exceptions from the lookup or the
        /// update are swallowed.
        /// </summary>
        public async void _orderProcessing_OrderStatusEvent(object? sender, PrinterOrderStatus orderStatus)
        {
            await UpdateWaitingStatusAsync(orderStatus);
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CancelCommand.NotifyCanExecuteChanged();
                RemoveCommand.NotifyCanExecuteChanged();
            });
            try
            {
                var printerStatus = PrinterStatuses.FirstOrDefault(p =>
                    p.PrinterHandle == orderStatus.Handle &&
                    p.PrinterModelEnum == orderStatus.PrinterModelEnum);
                // Returning here also skips the IsPrinting notification at the end.
                if (printerStatus is null)
                    return;

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    UpdatePrinterStatus(printerStatus, orderStatus);
                });
            }
            catch (Exception)
            {
            }
            OnPropertyChanged(nameof(IsPrinting));
        }

        /// <summary>
        /// Finds the row by SplitOrderId or creates one whose Count is the total page count. It
        /// updates the row, then the gRPC status keyed by the split id as a string, and, for kiosk
        /// senders, the XML status file.
        /// </summary>
        private static async Task UpdateWaitingStatusAsync(PrinterOrderStatus orderStatus)
        {
            var message = orderStatus.Message;
            WaitingOrderStatus? status = OrderStatuses.FirstOrDefault(p =>
                p.SplitOrderId == orderStatus.SplitOrderId);
            if (status is null)
            {
                status = new WaitingOrderStatus(orderStatus.SplitOrderId,
                        orderStatus.OrderNumber,
                        orderStatus.Sender,
                        orderStatus.OrderPath)
                {
                    Count = orderStatus.TotalPages
                };
                // Awaited, so status holds the row actually in the collection before its fields
                // are set below.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // An earlier event for the same split may have added its row since the lookup above.
                    if (OrderStatuses.FirstOrDefault(p => p.SplitOrderId == orderStatus.SplitOrderId) is { } added)
                    {
                        status = added;
                        return;
                    }
                    OrderStatuses.Add(status);
                    MainWindow.dataGridOrders.ScrollIntoView(status);
                });
            }
            // These assignments run on the caller's thread, not the dispatcher.
            status.Printer = orderStatus.Printer;
            status.Message = message;
            status.FinishType = orderStatus.OrderStatus;
            GrpcServerLibrary.OrderStatusManage.UpdateOrderStatus(orderStatus.SplitOrderId.ToString(), orderStatus.PagesPrinted,
                orderStatus.TotalPages, orderStatus.Message, orderStatus.OrderStatus);
            if (orderStatus.SenderType == SenderType.Kiosk)
            {
                UpdateRalrenoKiosk(orderStatus.OrderPath, orderStatus);
            }
        }

        /// <summary>
        /// True when every row with this order number is Finished, which includes the case of no
        /// rows at all. Example: order 123 split into two rows, one Finished and one in Process,
        /// gives false.
        /// </summary>
        private static bool GetOrderStatus(string orderNumber)
        {
            if (OrderStatuses.Where(p => p.OrderNumber == orderNumber)
                    .All(p => p.FinishType == SuccessStatus.Finished))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Machine reads as "letter: printer". Every status except Finished writes a progress
        /// record to the order's path; Finished writes a success report once all splits of the
        /// order are Finished.
        /// </summary>
        private static void UpdateRalrenoKiosk(string path, PrinterOrderStatus orderStatus)
        {
            SaveOrderStatus save = new()
            {
                Machine = $"{orderStatus.PrinterLetter}: {orderStatus.Printer}",
                OrderNumber = orderStatus.OrderNumber,
                Message = orderStatus.Message,
                Printed = orderStatus.PagesPrinted,
                Total = orderStatus.TotalPages
            };

            switch (orderStatus.OrderStatus)
            {
                case SuccessStatus.Succeeded:
                    SendXmlStatus.SaveOrderStatus(path, save);
                    break;

                case SuccessStatus.Cancelled:
                    SendXmlStatus.SaveOrderStatus(path, save);
                    break;
                case SuccessStatus.Finished:
                    // While other splits of the order are unfinished, this split's finish writes
                    // nothing.
                    if (!GetOrderStatus(orderStatus.OrderNumber))
                        return;

                    SendXmlStatus.SaveReport(path, XmlLibrary.FinishType.success, orderStatus.OrderNumber, orderStatus.Message, string.Empty);
                    break;
                case SuccessStatus.Undefined:
                    SendXmlStatus.SaveOrderStatus(path, save);
                    break;
                case SuccessStatus.Process:
                    SendXmlStatus.SaveOrderStatus(path, save);
                    break;
                case SuccessStatus.Failed:
                default:
                    SendXmlStatus.SaveOrderStatus(path, save);
                    break;
            }
        }

        /// <summary>
        /// Keeps each printer's list of splits in progress. Finished, Cancelled or Failed removes
        /// the split's entry, or adds none if it is absent; any other status creates or updates the
        /// entry with the time, message and page counts.
        /// </summary>
        private static void UpdatePrinterStatus(PrinterPrintingStatus printerStatus,
            PrinterOrderStatus orderStatus)
        {
            var isCancelledOrFinished = orderStatus.OrderStatus is SuccessStatus.Finished or SuccessStatus.Cancelled;
            var isFailed = orderStatus.OrderStatus == SuccessStatus.Failed;
            var status = printerStatus.PrintingOrderStatuses.FirstOrDefault(p => p.SplitOrderId == orderStatus.SplitOrderId);
            if (status is null)
            {
                if (isCancelledOrFinished || isFailed)
                    return;

                status = new PrintingOrderStatus(orderStatus.SplitOrderId, orderStatus.OrderNumber);
                printerStatus.PrintingOrderStatuses.Add(status);
            }
            else if ((isCancelledOrFinished || isFailed) && printerStatus.PrintingOrderStatuses.Contains(status))
            {
                printerStatus.PrintingOrderStatuses.Remove(status);
                return;
            }
            status.LastDateTime = DateTime.Now;
            status.Message = orderStatus.Message;
            status.Printed = orderStatus.PagesPrinted;
            status.Total = orderStatus.TotalPages;
        }

        /// <summary>
        /// Reports both the message and the model description for this printer under the local
        /// machine name.
        /// </summary>
        private void _orderProcessing_SldPrinterStatus(object? sender, PrinterStatusEventArgs printerStatus)
        {
            SldOrderService.UpdatePrinterStatus(printerStatus.PrinterDetail.PrinterName, Environment.MachineName, printerStatus.Message);
            SldOrderService.UpdatePrinterList(printerStatus.PrinterDetail.PrinterName, Environment.MachineName,
                BeltaLix.PrinterMedia.PrinterModelParse.GetDescription(printerStatus.PrinterDetail.PrinterModelEnum));
        }

        /// <summary>
        /// Only disables the timer; the instance is kept for StartTimer or Dispose.
        /// </summary>
        private void StopTimer()
        {
            if (OrderTimerManage is null)
            {
                return;
            }
            OrderTimerManage.TimerEnabled = false;
        }

        private void Initialise(bool nozzleCheck)
        {
            // A no-op before the first processor exists.
            _orderProcessing?.Initialise(nozzleCheck);
        }

        private bool CanCancel()
        {
            // Cancel needs a selected row whose status comes before Cancelling in the enum.
            if (SelectedWaitingOrderStatus is null)
                return false;
            if (SelectedWaitingOrderStatus.FinishType < SuccessStatus.Cancelling) // Cancelling is 5
            {
                return true;
            }
            return false;
        }

        private void OnCancel()
        {
            // Rechecked because the status may have changed since the button's state was last
            // refreshed.
            if (!CanCancel())
            {
                return;
            }
            if (SelectedWaitingOrderStatus is not null)
            {
                // Marking the row Cancelling first makes CanCancel false, so a second click cannot
                // cancel it again.
                SelectedWaitingOrderStatus.FinishType = SuccessStatus.Cancelling;
                var id = SelectedWaitingOrderStatus.SplitOrderId;
                Cancel(id);
            }
        }

        private void Cancel(Guid id)
        {
            // A default KeyValuePair with an empty Guid key means the split is not printing, so
            // the queue is searched next; if neither has it, nothing else happens and the row
            // stays Cancelling.
            var printingOrder = PrintingOrdersManage.GetPrintingOrderById(id);
            if (printingOrder.Key != Guid.Empty)
            {
                CancelPrintingOrder(printingOrder.Value);
            }
            else if (SelectedWaitingOrderStatus is not null)
            {
                var waitingOrder = QueueHandling.GetQueuedOrder(SelectedWaitingOrderStatus.SplitOrderId);
                if (waitingOrder is not null)
                    CancelWaitingOrder(waitingOrder);
            }
        }

        private void CancelPrintingOrder(SldOrder printingOrder)
        {
            // Only signals the token; the printing code observes it.
            printingOrder.CancellationTokenSource.Cancel();
            CancelCommand.NotifyCanExecuteChanged();
        }

        private void CancelWaitingOrder(WaitingOrder waitingOrder)
        {
            // The queued order is marked Cancelling before its token is cancelled.
            waitingOrder.SuccessStatus = SuccessStatus.Cancelling;
            waitingOrder.TokenSource.Cancel();
            // A waiting order never reaches a printer, so its row gets its final status here.
            _ = UpdateWaitingStatusAsync(new PrinterOrderStatus(waitingOrder.WaitingOrderId, waitingOrder.SenderType,
                waitingOrder.OrderNumber, waitingOrder.Sender, null, PrinterModelEnum.Unknown, waitingOrder.WorkingFolder,
                waitingOrder.PrintCount, SuccessStatus.Cancelled) { Message = "Cancelled" });
            CancelCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// True while any queued order's status comes before Finished in the enum, or while any
        /// busy print items remain. Example: an empty queue with two busy items gives true.
        /// </summary>
        public bool IsPrinting
        {
            get
            {
                // if orders are in the queue
                if (QueueHandling.QueuedOrders.Any())
                {
                    // if any are not finished or failed
                    if (QueueHandling.QueuedOrders.Any(p => p.Value.SuccessStatus < SuccessStatus.Finished))
                    {
                        return true;
                    }
                }
                // are any split orders, which make up the order being printed
                return ManageBusyOrders.GetBusyOrderPrintItemCount() > 0;
            }
        }

        public bool IndexPrintEnabled
        {
            // Derived from IdPrint, so it is false exactly when IdPrint is None.
            get => IdPrint != IndexIdPrint.None;
            set
            {
                if (value == _indexPrintEnabled)
                {
                    return;
                }

                _indexPrintEnabled = value;
                OnPropertyChanged(nameof(IndexPrintEnabled));
            }
        }

        public int IndexPrint
        {
            // Reports 0 while index printing is disabled, whatever value is stored.
            get => IndexPrintEnabled
                ? Properties.Settings.Default.IndexPrint
                : 0;
            set
            {
                if (Properties.Settings.Default.IndexPrint == value)
                {
                    return;
                }

                Properties.Settings.Default.IndexPrint = value;
                OnPropertyChanged(nameof(IndexPrint));
            }
        }

        partial void OnIdPrintChanged(IndexIdPrint value)
        {
            // Called by the generated IdPrint setter; the enum is stored as a byte.
            Properties.Settings.Default.IndexPrint = (byte)value;
        }

        /// <summary>
        /// Builds a message item and passes it to the monitor with the UI dispatcher. When
        /// printerName is empty, the name is looked up from the Ralreno code.
        /// </summary>
        private void Add2List(string ralrenoCode, string order, string printerName,
            string message)
        {
            if (string.IsNullOrEmpty(printerName))
                printerName = ConnectPrintStatic.GetNameFromRalrenoCode(ralrenoCode);

            var messageItem = new MessageItem()
            {
                Message = message,
                Order = order,
                PrinterCode = ralrenoCode,
                PrinterName = printerName
            };
            // Printer alerts arrive on the printer library's thread; the buttons are refreshed on the UI thread.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CancelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(IsPrinting));
            });
            ViewData.Monitor.AddMessage(messageItem, Application.Current.Dispatcher);
        }

        public void Dispose()
        {
            // Disposes only the current OrderTimerManage; it is left null-checked because no timer
            // may have been started.
            if (OrderTimerManage is not null)
                OrderTimerManage.Dispose();
        }
    }
