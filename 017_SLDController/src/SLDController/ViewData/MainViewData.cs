using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarveVex;
using GrpcServerLibrary;
using HotFolderSettings;
using ImageManage;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using SLDController.HotFolder;
using SLDController.OrderTimer;
using SLDController.Properties;
using SLDController.Server;
using SLDController.Types;
using SLDController.Views;
using SldControl;
using SLDOutput;
using SLDOutput.Event;
using SLDStatus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BeltaLix.Message;
using Settings = SLDController.Properties.Settings;

namespace SLDController.ViewData;

/// <summary>
/// Main Viewer
/// </summary>
public class MainViewData : ObservableObject, IDisposable
{
    
    public RelayCommand CloseCommand { get; set; }
    public RelayCommand CancelCommand { get; set; }
    public RelayCommand NozzleCheckCommand { get; set; }
    public RelayCommand SettingsCommand { get; set; }
    public RelayCommand RescanCommand { get; set; }
    public RelayCommand RemoveCommand { get; set; }
    public ObservableCollection<PrinterPrintingStatus> PrinterStatuses { get; set; } =
        new ObservableCollection<PrinterPrintingStatus>();
    
    public event EventHandler closeEvent;
    
    /// <summary>
    /// A unique ID for the program
    /// </summary>
    private Guid MyGuid = Guid.NewGuid();

    /// <summary>
    /// this class manages the status of the order, passing them round the program
    /// </summary>
    private OrderManage orderManage = null;

    /// <summary>
    ///  this class manages hotfolder orders
    /// </summary>
    private HotFolderSettings.HotFolder hotfolder = null;

    /// <summary>
    ///  a list of paths if missing. This is used to stop monitor popups being display for each print event
    /// </summary>
    private IList<string> missingChannelsList = new List<string>();

    /// <summary>
    ///  the manager of orders, whether files handed from the system or via the java software.
    /// </summary>
    private IOrderProcessing _orderProcessing = null;

    /// <summary>
    /// Manages the printing order timers Singleton
    /// </summary>
    public static OrderTimerManage OrderTimerManage = null;

    private string title = "velmeLor SLDController";

    /// <summary>
    /// Static, like OrderStatuses, so the selection is shared by every instance of this class.
    /// </summary>
    private static WaitingOrderStatus _selectedWaitingOrderStatus;

    private bool waitingHotfolder = false;

    /// <summary>
    /// Constructor override sets up commands
    /// </summary>
    public MainViewData()
    {
        SettingsCommand = new RelayCommand(OnSettingsAsync, CanSettings);
        CancelCommand = new RelayCommand(OnCancel, CanCancel);
        NozzleCheckCommand = new RelayCommand(WakeUp, CanNozzleCheck);
        RescanCommand = new RelayCommand(OnRescanAsync, CanRescan);
        CloseCommand = new RelayCommand(OnClose, CanClose);
        RemoveCommand = new RelayCommand(OnRemove, CanRemove);

        // A static event, so the handler keeps this instance referenced for as long as the
        // subscription exists.
        ManageBusyOrders.PrintItemEvent += CommonLookups_PrintItemEvent;
    }

    /// <summary>
    /// Returns true if any orders are completed
    /// </summary>
    /// <returns>True if an order is completed</returns>
    private bool CanRemove()
    {
        return OrderStatuses.Any(p => p.FinishType == SuccessStatus.Successful);
    }

    /// <summary>
    /// Removes completed items
    /// </summary>
    private void OnRemove()
    {
        // ToList takes a copy first. Removing items from the collection while it is being
        // enumerated would throw.
        foreach (WaitingOrderStatus orderStatus in OrderStatuses.Where(orderStatuse =>
                     orderStatuse.FinishType == SuccessStatus.Successful).ToList())
            OrderStatuses.Remove(orderStatus);

        // Asks CanRemove again so the button is disabled once no finished orders remain.
        RemoveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Passes through the status of a print on a channel.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the channel index</param>
    private void CommonLookups_PrintItemEvent(object sender, int e)
    {
        // IsPrinting is computed on each read, so it has to be raised by hand whenever print items
        // change.
        OnPropertyChanged("IsPrinting");
    }

    /// <summary>
    /// Saves the settings and closes the application
    /// </summary>
    private async void OnClose()
    {
        // Setting this first disables the close command, so a second click cannot start another
        // close.
        isClosing = true;
        await Task.Delay(0);
        Settings.Default.Save();
        closeEvent?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns true if close is allowed
    /// </summary>
    /// <returns>True if close is allowed</returns>
    private bool CanClose()
    {
        return !isClosing;
    }

    private bool isClosing1 = false;

    /// <summary>
    /// Flag set when closing
    /// </summary>
    private bool isClosing
    {
        get { return isClosing1; }
        set
        {
            isClosing1 = value;
            CloseCommand.NotifyCanExecuteChanged();
        }
    }


    /// <summary>
    /// Starts up the controller. Starts up the timer and the controllers in all printers.
    /// </summary>
    /// <returns>True If started OK</returns>
    public async Task<bool> StartMainViewDataAsync()
    {
        Title = "velmeLor SLD Controller";

        EventClass.D700Message += D700StatusD700Message;

        List<Task> taskList = new List<Task>();

        bool isCompleted = false;
        taskList.Add(Task.Run(() =>
        {
            // Started on a pool thread so the window stays responsive while printers are found.
            if (!PrinterController.PrinterInstance.Instance.Start())
            {
                MessageBox.Show(
                    "No Mivolix SL-D printers are registered. Install the driver and connect a printer",
                    "No SL-D printers", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            isCompleted = true;
        }));

        taskList.Add(Task.Delay(30000));

        // Whichever task finishes first ends the wait. If Start is still running, or its message
        // box is still open, after 30 seconds, this returns false while the start carries on in
        // the background. The result is true only when Start returned true within that time.
        await Task.WhenAny(taskList);
        return isCompleted;
    }

    /// <summary>
    /// Gets the error alerts and sends them to the logger
    /// </summary>
    /// <param name="printerName">the printer's name</param>
    /// <param name="d700Error">the error</param>
    private void D700StatusD700Message(string printerName, XmlLibrary.Error d700Error)
    {
        string message = d700Error.IsReset switch
        {
            XmlLibrary.ErrorReset.Waiting => "Waiting to be reset",
            XmlLibrary.ErrorReset.Reset => "Has been reset",
            _ => "Notify"
        };
        // No order applies to a printer alert. Add2List looks up the name by code if printerName
        // is empty.
        Add2List(d700Error.MachineID, "", printerName, d700Error.ErrorString1 + ": " + message);
    }

    /// <summary>
    /// Returns if can re-scan
    /// </summary>
    /// <returns>if can re-scan</returns>
    private bool CanRescan()
    {
        return true;
    }

    /// <summary>
    /// Re-scans the printers for connection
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

    /// <summary>
    /// Returns true if it is OK to carry out Settings
    /// </summary>
    /// <returns></returns>
    private bool CanSettings()
    {
        return true;
    }

    /// <summary>
    /// Brings up Settings UI when pressed
    /// </summary>
    private async void OnSettingsAsync()
    {
        await OnSettingsAsync(false);
    }

    /// <summary>
    /// Alerts the manager that at least one channel folder is missing. Opens the monitor
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="missingChannels">List of missing folders</param>
    private void OrderManage_missingChannels(object sender, List<string> missingChannels)
    {
        foreach (string missingChannel in missingChannels)
        {
            // Each missing folder is reported only once. This class only adds to the list and
            // never clears it.
            if (!missingChannelsList.Contains(missingChannel))
            {
                missingChannelsList.Add(missingChannel);
                // Shown on a pool thread so the caller is not blocked while the box is open.
                Task.Run(() => MessageBox.Show("This folder is not set" + Environment.NewLine + missingChannel,
                    "Hot folder missing", MessageBoxButton.OK, MessageBoxImage.Warning));
            }
        }
    }

    /// <summary>
    /// Stops the hotfolder attached to the channel
    /// </summary>
    private void StopHotFolder()
    {
        // The hot folder is only ever created after orderManage, so a null orderManage means
        // nothing has been started.
        if (orderManage == null)
            return;

        hotfolder?.StopPoller();

        orderManage.missingChannels -= OrderManage_missingChannels;
        orderManage.alertOrder -= OrderManage_alertOrder;
        // A later StartHotFolder builds and subscribes both again.
        orderManage = null;
        hotfolder = null;
    }

    /// <summary>
    /// Sets the hotfolder waiting flag and passes on the order status
    /// </summary>
    /// <param name="PrintingStatus">Establishes whether hotfolder is done OK</param>
    private void OrderManage_alertOrder(PrinterOrderStatus PrintingStatus)
    {
        // A null status means the hot folder is waiting. Any real status clears the flag and is
        // handled like a printer event.
        if (PrintingStatus == null)
        {
            WaitingHotfolder = true;
            return;
        }

        WaitingHotfolder = false;
        _orderProcessing_OrderStatusEvent(this, PrintingStatus);
    }

    /// <summary>
    /// Starts the hot folder process, which controls orders coming in via the selected hot folder
    /// </summary>
    /// <param name="hotFolder">The folder to monitor</param>
    /// <param name="enable">Whether to enable it</param>
    /// <param name="deleteHotFolder">whether to delete the file after it is processed</param>
    public void StartHotFolder(string hotFolder, bool enable, bool deleteHotFolder)
    {
        // If the folder is disabled or blank, nothing happens and an existing poller is left
        // running.
        if (!enable || string.IsNullOrWhiteSpace(hotFolder) )
            return;

        if (orderManage == null)
        {
            orderManage = new OrderManage();
            orderManage.missingChannels += OrderManage_missingChannels;
            orderManage.alertOrder += OrderManage_alertOrder;
        }

        //Order of hotfolder processing.
        if (hotfolder == null)
        {
            // Files are processed oldest-modified first, so orders print in the order they
            // arrived.
            HotfolderSort hotfolderSort = new HotfolderSort()
                { SortMode = HotfolderSortMode.ModifiedDateTime, SortOrder = HotfolderSortOrder.Ascending };
            hotfolder = new HotFolderSettings.HotFolder(hotfolderSort, deleteHotFolder);
            // The hot folder is created once until it is stopped. Later calls reuse it and only
            // update DeleteFolder before restarting the poller.
            hotfolder.AlertOrders += orderManage.Hotfolder_AlertOrders;
        }

        hotfolder.DeleteFolder = deleteHotFolder;
        hotfolder.StartPoller(MyGuid, hotFolder, 5);
    }

    /// <summary>
    /// Does the settings process. Starts timers etc
    /// </summary>
    /// <param name="isKiosk">whether the program is in kiosk mode</param>
    /// <returns>Task</returns>
    private async Task OnSettingsAsync(bool isKiosk)
    {
        Views.Settings settings = new Views.Settings(missingChannelsList);
        settings.ShowDialog();

        // Settings are saved however the dialog was closed.
        Settings.Default.Save();

        ServiceManager serviceManager = ServiceManager.ServiceManagerInstance;
        serviceManager.Server = Settings.Default.ImageflowServer;
        serviceManager.Port = Settings.Default.ImageflowPort;
        serviceManager.IsEnabled = Settings.Default.EnableRemoteOrders;

        // The server is started or stopped to match the setting every time the dialog closes,
        // whether or not the setting changed.
        if (Settings.Default.StartServer)
            await StartServer();
        else
            await StopServer();

        if (Settings.Default.EnableHotFolder)
            StartHotFolder(Settings.Default.HotFolderFolder, true, Settings.Default.HotFolderDelete);
        else
            StopHotFolder();

        // These properties read Settings directly and have no backing field, so they are raised by
        // hand after the dialog.
        OnPropertyChanged("AllowPrinterSelect");
        OnPropertyChanged("D700Quality");
    }

    /// <summary>
    /// Starts the tcp server if enabled
    /// </summary>
    /// <returns>Task</returns>
    public Task StartServer()
    {
        // _orderProcessing exists only after StartTimer has run, so calling this earlier does
        // nothing.
        if (Settings.Default.StartServer && _orderProcessing != null)
            return ServerStarter.ServerStarterInstance.StartServer(_orderProcessing);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops the tcp server
    /// </summary>
    /// <returns>the Task</returns>
    private async Task StopServer()
    {
        await ServerStarter.ServerStarterInstance.StopServer();
    }


    /// <summary>
    /// Returns true if a nozzle check can be carried out i.e. not busy
    /// </summary>
    /// <returns>true if a nozzle check can be carried out</returns>
    private bool CanNozzleCheck()
    {
        return !IsPrinting;
    }

    /// <summary>
    /// wake up the printers from idle state
    /// </summary>
    private async void WakeUp()
    {
        await Task.Run(() => { XmlCommands.WakeUp(); });
    }

    /// <summary>
    /// Resets the printers for when a new printer is added.
    /// </summary>
    public Task ResetPrintersAsync()
    {
        // The whole rescan runs on a pool thread. Each change to PrinterStatuses is sent to the
        // dispatcher because the collection is bound to the UI.
        return Task.Run(async () =>
        {
            // On the first scan no printers are open yet, so there is nothing to close.
            if (SldPrintController.OpenPrinterList.Any())
            {
                // Status polling and the order timer are paused before the printer handles are
                // closed. The timer is turned back on at the end of the rescan.
                GetCurrentStatus.StopTimer();
                if (OrderTimerManage != null) OrderTimerManage.TimerEnabled = false;

                await Application.Current.Dispatcher.InvokeAsync(() => { PrinterStatuses.Clear(); });

                if (!PrinterManager.ClosePrinters(10000))
                    MessageBox.Show("Could not close a priinter successfully", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                // Both lists are cleared even when ClosePrinters reports a failure, so the rescan
                // always starts from an empty printer set.
                SldPrintController.OpenPrinterList.Clear();
                SldPrintController.PrintControllerList.Clear();
            }

            try
            {
                StartTimer(true, Settings.Default.NozzleCheck);
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to start timer", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Rows are added in key order so the printer panel keeps a stable order across
            // rescans. The list is read after StartTimer has reopened the printers.
            var orderedList = SldPrintController.OpenPrinterList.OrderBy(p => p.Key);

            foreach (KeyValuePair<string, PrinterStatusSelection> item in orderedList)
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    PrinterPrintingStatus printerStatus = new PrinterPrintingStatus();
                    printerStatus.PrinterHandle = item.Value.Handle;
                    printerStatus.PrinterModelEnum = item.Value.PrinterModelEnum; 
                    printerStatus.Message = item.Value.Status.ToString();
                    printerStatus.printerStatusSelection = item.Value;
                    PrinterStatuses.Add(printerStatus);
                });
            }

            try
            {
                Initialise(Settings.Default.NozzleCheck);
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to Initialise", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // This is re-enabled even if Initialise failed, so queued orders continue to be picked
            // up.
            if (OrderTimerManage != null) OrderTimerManage.TimerEnabled = true;
        });
    }

    /// <summary>
    /// starts up timer objects and directories
    /// </summary>
    /// <param name="force">whether to force new folders</param>
    /// <param name="nozzleCheck">whether nozzle check is ok</param>
    public void StartTimer(bool force, bool nozzleCheck)
    {
        string tempPath = PrepareOrder.GetTempPath();
        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(tempPath);

        _orderProcessing = new OrderProcessing(tempPath, (ProfileSource)Settings.Default.InputProfile,
            Settings.Default.LogoFile, false);
        _orderProcessing.OrderProcessingStatusEvent += _orderProcessing_OrderStatusEvent;

        _orderProcessing.PrinterStatusEvent += _orderProcessing_SldPrinterStatus;

        _orderProcessing.OpenPrinters(nozzleCheck);

        // A rescan with no printer open has not stopped the earlier timer.
        OrderTimerManage?.Dispose();
        OrderTimerManage = new OrderTimerManage(_orderProcessing);
        OrderTimerManage.Quality = (SLDPrintQuality
            )Settings.Default.SLDPrintQuality;

        GetCurrentStatus.GetCurrentStatusInstance.StartTimer();


        List<(string printerName, PrinterModelEnum printerModelEnum, nint handle)> printerInfoList =
            SldPrintController.OpenPrinterList.Select(p => (p.Value.Name, p.Value.PrinterModelEnum, p.Value.Handle))
                .ToList();

        // The media query is skipped when no printer is open.
        if (printerInfoList.Any())
        {
            try
            {
                MediaData.MediaPrinters = PicInterop.GetMedias(printerInfoList);
                ProfileSettingsViewData.AddIccProfilesAsync().Wait();
            }
            catch (Exception)
            {
                MessageBox.Show("Media failure", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Sets the order status on receiving events from the printers
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="orderStatus">the printer's order status</param>
    private async void _orderProcessing_OrderStatusEvent(object sender, PrinterOrderStatus orderStatus)
    {
        // The waiting list is updated first, then the printer row. This handler can be raised from
        // any thread, so all collection changes go through the dispatcher.
        await Application.Current.Dispatcher.InvokeAsync(async () => { await UpdateWaitingStatusAsync(orderStatus); });

        // Failures while updating the printer row are ignored so that IsPrinting is still raised
        // below.
        try
        {
            PrinterPrintingStatus printerStatus = PrinterStatuses.FirstOrDefault(p =>
                p.PrinterHandle == orderStatus.Handle && p.PrinterModelEnum == orderStatus.PrinterModelEnum);

            // Events for a printer with no row are dropped after the waiting list has been
            // updated, for example while a rescan has cleared PrinterStatuses.
            if (printerStatus == null) return;

            await Application.Current.Dispatcher.InvokeAsync(() => { UpdatePrinterStatus(printerStatus, orderStatus); });
        }
        catch (Exception)
        {
        }

        OnPropertyChanged("IsPrinting");
    }

    /// <summary>
    /// Updates the waiting status based on the parameter. Adds one if does not exist.
    /// </summary>
    /// <param name="orderStatus">the order status</param>
    private async Task UpdateWaitingStatusAsync(PrinterOrderStatus orderStatus)
    {
        await UpdateStatus(orderStatus);
        CancelCommand.NotifyCanExecuteChanged();

        OrderStatusManage.UpdateOrderStatus(
            orderStatus.SplitOrderId.ToString(), // backward compatibility
            orderStatus.PagesPrinted,
            orderStatus.TotalPages,
            orderStatus.Message,
            orderStatus.OrderStatus);
    }

    /// <summary>
    /// Updates the order's status based on the parameter
    /// </summary>
    /// <param name="orderStatus">the order status</param>
    private async Task UpdateStatus(PrinterOrderStatus orderStatus)
    {
        // One row per split order. Later events for the same SplitOrderId update that row rather
        // than adding another.
        WaitingOrderStatus? status = OrderStatuses.FirstOrDefault(p => p.SplitOrderId == orderStatus.SplitOrderId);

        if (status == null)
        {
            status = new WaitingOrderStatus(
                orderStatus.SplitOrderId, orderStatus.OrderNumber, orderStatus.Sender, orderStatus.OrderPath);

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

        // This runs on the UI thread, because the caller invokes it through the dispatcher. It
        // applies to new rows and existing rows alike.
        status.Printer = orderStatus.Printer;
        status.Message = orderStatus.Message;
        status.FinishType = orderStatus.OrderStatus;
        status.Count = orderStatus.TotalPages;
        
        RemoveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Updates the printers' status message
    /// </summary>
    /// <param name="printerStatus">a printer's status</param>
    /// <param name="orderStatus">the order status</param>
    private void UpdatePrinterStatus(PrinterPrintingStatus printerStatus, PrinterOrderStatus orderStatus)
    {
        // SuccessStatus is compared by its order here, in CanCancel and in IsPrinting. Any status
        // at or after Successful counts as finished, so reordering that enum changes all three
        // checks.
        bool isFinished = orderStatus.OrderStatus >= SuccessStatus.Successful;
        PrintingOrderStatus? orderStatusInPrinter = printerStatus.PrintingOrderStatuses
            .FirstOrDefault(p => p.SplitOrderId == orderStatus.SplitOrderId);

        if (orderStatusInPrinter == null)
        {
            // A finished order with no row in this printer has nothing to remove, so no row is
            // created for it.
            if (isFinished) return;

            orderStatusInPrinter = new PrintingOrderStatus(orderStatus.SplitOrderId, orderStatus.OrderNumber);
            printerStatus.PrintingOrderStatuses.Add(orderStatusInPrinter);
        }
        else if (isFinished && printerStatus.PrintingOrderStatuses.Contains(orderStatusInPrinter))
        {
            printerStatus.PrintingOrderStatuses.Remove(orderStatusInPrinter);
            return;
        }

        // Updated on every event, so it records the last time this printer reported on the order.
        orderStatusInPrinter.LastDateTime = DateTime.Now;
        orderStatusInPrinter.Message = orderStatus.Message;
        orderStatusInPrinter.Printed = orderStatus.PagesPrinted;
        orderStatusInPrinter.Total = orderStatus.TotalPages;
    }

    public void UpdatePrinters()
    {
    }

    /// <summary>
    /// update the printer's dynamic variables
    /// </summary>
    /// <param name="sender">SLD printer</param>
    /// <param name="printerStatus">printer status</param>
    private void _orderProcessing_SldPrinterStatus(object sender, PrinterStatusEventArgs printerStatus)
    {
        // The machine name identifies this controller to the remote service.
        GrpcServerLibrary.SldOrderService.UpdatePrinterStatus(printerStatus.PrinterDetail.PrinterName, Environment.MachineName, printerStatus.Message);
        GrpcServerLibrary.SldOrderService.UpdatePrinterList(printerStatus.PrinterDetail.PrinterName, Environment.MachineName, PrinterModelParse.GetDescription(printerStatus.PrinterDetail.PrinterModelEnum));
    }

    /// <summary>
    /// Stops the timers
    /// </summary>
    public void StopTimer()
    {
        if (OrderTimerManage == null) return;

        OrderTimerManage.TimerEnabled = false;
    }

    /// <summary>
    /// Initialises the printers
    /// </summary>
    private void Initialise(bool nozzleCheck)
    {
        _orderProcessing?.Initialise(nozzleCheck);
    }

    /// <summary>
    /// Returns if the selected item in the waiting orders queue is cancelable
    /// </summary>
    /// <returns>Whether order is cancellable</returns>
    private bool CanCancel()
    {
        // Only an existing selection can be cancelled, and only while its status is still before
        // Cancel.
        if (_selectedWaitingOrderStatus == null) return false;

        if (_selectedWaitingOrderStatus.FinishType < SuccessStatus.Cancel) return true;

        return false;
    }

    /// <summary>
    /// Handles the selected item on cancel button
    /// </summary>
    private void OnCancel()
    {
        // This is checked again because the command can run before its CanExecute state has been
        // refreshed.
        if (!CanCancel()) return;

        if (SelectedWaitingOrderStatus != null)
        {
            // The row is marked cancelled before the order itself is stopped, which disables the
            // cancel button for it.
            SelectedWaitingOrderStatus.FinishType = SuccessStatus.Cancel;
            Guid id = SelectedWaitingOrderStatus.SplitOrderId;
            Cancel(id);
        }
    }

    /// <summary>
    /// Stops the order if printing and removes if in queue.
    /// </summary>
    /// <param name="id">the id of the order</param>
    private void Cancel(Guid id)
    {
        KeyValuePair<Guid, SldOrder> printingOrder = PrintingOrdersManage.GetPrintingOrderById(id);

        // An order that is already printing is cancelled through its token. Otherwise the queue is
        // searched.
        if (printingOrder.Key != Guid.Empty)
        {
            CancelPrintingOrder(printingOrder.Value);
            return;
        }

        if (SelectedWaitingOrderStatus == null) return;

        // This is the same id as the one passed in when Cancel is called from OnCancel.
        WaitingOrder waitingOrder = QueueHandling.GetQueuedOrder(SelectedWaitingOrderStatus.SplitOrderId);
        if (waitingOrder != null)
        {
            CancelWaitingOrder(waitingOrder);
            return;
        }
    }

    /// <summary>
    /// Cancels a printing order
    /// </summary>
    /// <param name="printingOrder">the printing order root</param>
    private void CancelPrintingOrder(SldOrder printingOrder)
    {
        printingOrder.CancellationTokenSource.Cancel();

        CancelCommand.NotifyCanExecuteChanged();

        // The temporary image files of a cancelled printing order are deleted right away.
        foreach (SldPrint print in printingOrder.SldPrints)
        {
            ManageImageFile.DeleteImageTempFile(print.PrintImageFilename);
        }
    }

    /// <summary>
    /// Cancels a waiting order
    /// </summary>
    /// <param name="waitingOrder">the waiting order root</param>
    private void CancelWaitingOrder(WaitingOrder waitingOrder)
    {
        waitingOrder.SuccessStatus = SuccessStatus.Cancel;
        waitingOrder.TokenSource.Cancel();

        // A waiting order never reached a printer, so no printer sends an event for it. A status
        // of OrderCompleted with the message "Cancelled" is raised through the normal handler so
        // that the waiting list, the cancel button and IsPrinting all update.
        _orderProcessing_OrderStatusEvent(null,
            new PrinterOrderStatus(waitingOrder.WaitingOrderId, waitingOrder.SenderType, waitingOrder.OrderNumber,
                "", null, 0, string.Empty, waitingOrder.PrintCount, SuccessStatus.OrderCompleted)
            {
                Message = "Cancelled"
            });
        CancelCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Property representing if the controller is printing or not.
    /// </summary>
    public bool IsPrinting
    {
        get
        {
            // Any queued order that has not yet succeeded counts as printing, as do any busy print
            // items.
            if (QueueHandling.QueuedOrders.Any())
                if (QueueHandling.QueuedOrders.Any(p => p.Value.SuccessStatus < SuccessStatus.Successful))
                    return true;

            return ManageBusyOrders.GetBusyOrderPrintItemCount() > 0;
        }
    }

    /// <summary>
    /// Static, so every instance of this class shares the same order list.
    /// </summary>
    public static ObservableCollection<WaitingOrderStatus> OrderStatuses { get; set; } =
        new ObservableCollection<WaitingOrderStatus>();

    /// <summary>
    /// Property representing if the controller is awaiting hotfolder access for a print
    /// </summary>
    public bool WaitingHotfolder
    {
        get { return waitingHotfolder; }
        set
        {
            // Equal values raise no change notification.
            if (waitingHotfolder == value) return;

            waitingHotfolder = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Property representing the selected waiting order status
    /// </summary>
    public WaitingOrderStatus SelectedWaitingOrderStatus
    {
        get => _selectedWaitingOrderStatus;
        set
        {
            _selectedWaitingOrderStatus = value;
            CancelCommand.NotifyCanExecuteChanged();
        }
    }


    /// <summary>
    /// Title of the window 
    /// </summary>
    public string Title
    {
        get => title;
        set
        {
            if (title == value) return;

            title = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Print quality as a value
    /// </summary>
    public SLDPrintQuality D700Quality => (SLDPrintQuality)Settings.Default.SLDPrintQuality;

    /// <summary>
    /// True if Printer Select in UI is enabled.
    /// </summary>
    public bool AllowPrinterSelect
    {
        get => Settings.Default.AllowPrinterSelect;
        set
        {
            if (value == Settings.Default.AllowPrinterSelect) return;

            Settings.Default.AllowPrinterSelect = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the Index Print value
    /// </summary>
    public IndexIdPrint IdPrint
    {
        get => (IndexIdPrint)Settings.Default.IndexPrint;
        set
        {
            // IndexPrintEnabled and IndexPrint both derive from the same setting, so they are
            // raised with it.
            if (Settings.Default.IndexPrint == (int)value) return;

            Settings.Default.IndexPrint = (byte)value;
            OnPropertyChanged(nameof(IdPrint));
            OnPropertyChanged(nameof(IndexPrintEnabled));
            OnPropertyChanged(nameof(IndexPrint));
        }
    }

    /// <summary>
    /// True if indexing is enabled.
    /// </summary>
    public bool IndexPrintEnabled
    {
        get => IdPrint != IndexIdPrint.None;
        set
        {
            if (value == IndexPrintEnabled) return;

            // Stored through IdPrint, which the getter reads; switching on starts with an index print first.
            IdPrint = value ? IndexIdPrint.FirstIndex : IndexIdPrint.None;
        }
    }

    /// <summary>
    /// If Index printing is enabled will provide a setting of the index print else 0.
    /// </summary>
    public int IndexPrint
    {
        get
        {
            // When index printing is off, this returns 0 whatever value is stored.
            if (IndexPrintEnabled) return Settings.Default.IndexPrint;

            return 0;
        }
        set
        {
            if (Settings.Default.IndexPrint == value) return;

            Settings.Default.IndexPrint = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Adds a printer message
    /// </summary>
    /// <param name="ralrenoCode">the ralreno code of the printer</param>
    /// <param name="order">the current order</param>
    /// <param name="printerName">the printer name</param>
    /// <param name="message">the message</param>
    private void Add2List(string ralrenoCode, string order, string printerName, string message)
    {
        // An empty name falls back to the name registered for the code.
        if (string.IsNullOrEmpty(printerName)) printerName = ConnectPrintStatic.GetNameFromRalrenoCode(ralrenoCode);

        MessageItem messageItem = new MessageItem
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
            OnPropertyChanged("IsPrinting");
        });

        // The dispatcher is passed so the monitor can add the message on the UI thread.
        Monitor.AddMessage(messageItem, Application.Current.Dispatcher);
    }

    /// <summary>
    /// The UI thread's context (the window creates this view data), where the nozzle-check button is refreshed.
    /// </summary>
    private readonly SynchronizationContext? _uiContext = SynchronizationContext.Current;

    /// <summary>
    /// The nozzle check is allowed while not printing; RelayCommand asks CanNozzleCheck again only when told.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(IsPrinting))
            _uiContext?.Post(_ => NozzleCheckCommand.NotifyCanExecuteChanged(), null);
    }

    public void Dispose()
    {
        OrderTimerManage?.Dispose();
    }
}
