/*
 * Drives order printing on connected printers and reports progress through two events.
 * OpenPrinters waits briefly for busy printers, opens each discovered printer into the shared
 * SldPrintController.OpenPrinterList keyed by RalrenoCode, and then initializes any controllers
 * still uninitialized. PrintOrder looks up the order's machine id in that shared list and converts
 * the waiting order into an SldOrder. It then picks cassette or roll media, builds color profile
 * and driver settings, and hands the job to PrintSld. Order progress leaves through
 * ConnectPrintOrderStatusEvent (preparing, progress, finish) and printer state through
 * ConnectPrintPrinterStatus, so printers must be opened before PrintOrder can find them.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using D700D800Wrapper.Common;
using GarveVex;
using ImageManage;
using ImageManage.Profile;
using Microsoft.Win32;
using PrinterController;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using SLDOutput.DevMode;

namespace SLDOutput
{
    /// <summary>
    /// Handles printing, checking for Order, and Printer status.
    /// </summary>
    public sealed class ConnectPrint
    {
        /// <summary>
        /// Working folder handed to PrintSld.WritePrintOrder for each order's temporary files.
        /// </summary>
        private readonly string _tempFolder;

        /// <summary>
        /// Logo path and metric flag are copied into every IndexParameter built in PrintListPrints.
        /// </summary>
        private readonly string _logoFile;
        private readonly bool _isMetric;
        /// <summary>
        /// Stamped into ProfileSettings only when an order is color managed; orders without color
        /// management ignore it.
        /// </summary>
        private ProfileSource _profileSource;


        /// <summary>Sends information about an Order status change</summary>
        public event EventHandler<PrinterOrderStatus>? ConnectPrintOrderStatusEvent;

        /// <summary>Sends information about an Printer status change</summary>
        public event EventHandler<PrinterStatusEventArgs>? ConnectPrintPrinterStatus;


        /// <summary>
        /// Handle printing,
        /// used with and to call ConnectPrint
        /// </summary>
        private ConnectPrint()
        {
        }

        /// <summary>
        /// Handle printing,
        /// used with and to call ConnectPrint
        /// </summary>
        /// <param name="tempFolder">The folder to write temporary working information for the Order</param>
        public ConnectPrint(string tempFolder, ProfileSource profileSource, string logoFile, bool isMetric)
        {
            // Values are stored as given; no argument is checked here.
            _tempFolder = tempFolder;
            _logoFile = logoFile;
            _isMetric = isMetric;
            _profileSource = profileSource;
        }

        /// <summary>
        /// Open found printers
        /// </summary>
        public void OpenPrinters(bool nozzleCheck)
        {
            // Gives already open printers up to about fifteen seconds to leave busy or paused
            // states before the printer list is read.
            WaitForPrintersReady();
            List<PrinterStatusDetail> foundPrinters = ConnectPrintStatic.GetPrinters();
            if (!foundPrinters.Any())
                return;

            foreach (PrinterStatusDetail p in foundPrinters)
            {
                ISldPrintController? controller;
                try
                {
                    controller = GetControllerOpenPrinter(p, nozzleCheck);
                }
                catch (Exception)
                {
                    // A printer that throws while opening is skipped so the rest of the list still
                    // opens, and it gets no Opened event.
                    continue;
                }

                // A null controller means the open did not succeed, so no event is raised for it.
                if (controller != null)
                    OnPrinterStatus(new PrinterStatusEventArgs(controller.PrinterDetail, "Opened"));
            }

            // Runs when the shared open list holds any printer, including ones opened by earlier
            // calls; Initialize itself only picks controllers whose Initialized flag is still
            // false.
            if (SldPrintController.OpenPrinterList.Any())
                Initialize(false, nozzleCheck);
        }

        /// <summary>
        /// This will block until paused or started
        /// </summary>
        public void Initialize(bool retry, bool nozzleCheck)
        {
            // Reads the shared controller registry, so a printer already initialized is never
            // re-run here, and an empty selection returns at once.
            List<SldPrintController> uninitalizedPrinters = SldPrintController.PrintControllerList.Values
                .Where(p => p.Initialized == false).ToList();

            if (!uninitalizedPrinters.Any())
                return;

            // One token source is handed to every initializer, so all of them share a single
            // cancellation source.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            // Parallel.ForEach returns only after every printer's initialization has ended, which
            // is why this method blocks; InitEvent callbacks can arrive on several thread-pool
            // threads at once, so ConnectPrintPrinterStatus subscribers may see them concurrently.
            Parallel.ForEach(
                uninitalizedPrinters,
                sldPrintController =>
                {
                    SldInitialize initializer = new SldInitialize(sldPrintController);
                    // Each initializer's events are forwarded only during its own Initialize call,
                    // after which the handler is removed.
                    initializer.InitEvent += SldInitialize_InitEvent;
                    initializer.Initialize(cancellationTokenSource.Token, nozzleCheck, retry);
                    initializer.InitEvent -= SldInitialize_InitEvent;
                });
        }

        public SuccessStatus PrintOrder(WaitingOrder waitingOrder, IndexIdPrint indexIdPrint, SLDPrintQuality quality,
            bool colorManage, double border, double borderLess)
        {
            double w = waitingOrder.WidthIn;
            // The size label is width by the first print's height, e.g. WidthIn 6 and HeightInOrMm
            // 8 give "6x8"; First() throws if the order has no prints.
            string size =  $"{w}x{waitingOrder.Prints.First().HeightInOrMm}"; 
            string sender = waitingOrder.Sender;
            // Requested total before conversion, used in the early failure reports.
            int total = waitingOrder.Prints.Sum(p => p.Quantity);
            SenderType senderType = waitingOrder.SenderType;


            // Without a machine spec there is no printer to look up, so a Failed finish is sent
            // through the short overload, giving a message such as "1001 Error  Invalid printer"
            // with an empty printer name.
            if (waitingOrder.MachineSpec == null) 
            {
                GetFinishStatus(waitingOrder, size, "Invalid printer", SuccessStatus.Failed, PagesPrinted, total, sender, senderType);
                return SuccessStatus.Failed;
            }

            // The lookup matches the machine id against the open list, whose keys are the
            // printers' RalrenoCode values.
            PrinterStatusSelection? printer = GetPrinter(waitingOrder.MachineSpec!.MachineId);
            // Not found means no opened printer has a RalrenoCode equal to this machine id.
            if (printer == null)
            {
                GetFinishStatus(waitingOrder, size, "Invalid printer, not found", SuccessStatus.Failed, PagesPrinted, total, sender, senderType);
                return SuccessStatus.Failed;
            }

            // Announces Preparing before conversion, with the order's PrintCount as total and zero
            // printed.
            OnSldOderStatus(
                waitingOrder.WorkingFolder, senderType,
                waitingOrder.WaitingOrderId,
                printer.PrinterModelEnum,
                printer.Handle,
                printer.Name,
                printer.RalrenoCode, waitingOrder.OrderNumber, waitingOrder.PrintCount, 0, SuccessStatus.Preparing,
                $"Preparing {waitingOrder.Prints.Count} prints...", sender);

            // The per-printer count is raised for the span of conversion and printing and lowered
            // once PrintListPrints returns.
            OrderCount.IncrementCount(printer.Name);
            SldOrder sldOrder = GetSldOrder(waitingOrder, indexIdPrint, quality, colorManage);

            PrintingResult pr;
            // Cassette machines take media number and width from the printer's cassette media,
            // others from its roll media; the matching media object must be present on the
            // selection.
            if (waitingOrder.MachineSpec.IsCassette)
            {
                pr = PrintListPrints(sldOrder, printer.Name,
                    printer.PrinterMediaCassette!.MediaRollNo,
                    printer.PrinterMediaCassette.WidthMmx10, waitingOrder.Sender,
                    _logoFile, _isMetric, border, borderLess);
            }
            else
            {
                pr = PrintListPrints(sldOrder, printer.Name,
                    printer.PrinterMediaRoll!.MediaRollNo,
                    printer.PrinterMediaRoll.WidthMmx10, waitingOrder.Sender,
                    _logoFile, _isMetric, border, borderLess);
            }

            OrderCount.DecrementCount(printer.Name);

            total = sldOrder.SldPrints.Sum(p => p.Quantity); // it could have been split up

            // Maps the printing result to the final status and raises the finish event; this
            // return value is the method's result.
            SuccessStatus printStatus =
                GetFinishStatus(waitingOrder, printer.Name, size, pr.Message, pr.Response,
                    printer.PrinterModelEnum, printer.Handle,
                    (int)pr.Printed, total, sender, senderType);

            return printStatus;
        }

        private static PrinterStatusSelection? GetPrinter(string machineId)
        {
            // FirstOrDefault on a sequence of KeyValuePair yields a default pair with a null Key
            // when nothing matches, which the IsNullOrEmpty check turns into null.
            KeyValuePair<string, PrinterStatusSelection> p = SldPrintController.OpenPrinterList
                .FirstOrDefault(p => p.Key == machineId);
            return string.IsNullOrEmpty(p.Key) ? null : p.Value;
        }

        private static SldOrder GetSldOrder(WaitingOrder waitingOrder, IndexIdPrint indexIdPrint,
            SLDPrintQuality quality, bool colorManage)
        {
            // Quality and the color-management flag travel on the returned SldOrder and are read
            // back from it in PrintListPrints.
            SldOrder sldOrder = BeltaLix.OrderStatus.ConvertSplitOrder.Convert2SldOrder(waitingOrder, indexIdPrint, quality, colorManage);

            return sldOrder;
        }

        // just used for sending status information
        private void GetFinishStatus(WaitingOrder waitingOrder, string product, string message,
            SuccessStatus printingSuccesses, int printed, int total, string sender, SenderType senderType)
        {
            // Fills the printer name with empty text, the model with Mc400 and the handle with
            // zero, because no printer was resolved.
            GetFinishStatus(waitingOrder, "", product, message, printingSuccesses, PrinterModelEnum.Mc400,
                IntPtr.Zero, printed, total, sender, senderType);
        }


        private SuccessStatus GetFinishStatus(WaitingOrder waitingOrder, string printerName, 
            string product, string message, SuccessStatus printingSuccess, PrinterModelEnum printerModel, 
            IntPtr handle, int printed, int total, string sender, SenderType senderType)
        {
            Guid orderId = waitingOrder.WaitingOrderId;
            string orderNumber = waitingOrder.OrderNumber;

            SuccessStatus success;
            string msg;

            // Success and Cancelled pass through, while Failed and any other value, such as
            // Preparing, become Failed. For example, Success with product "6x8", 4 printed of 5
            // and order 1001 gives "6x8 Printed 4/5 Prints Order 1001".
            if (printingSuccess == SuccessStatus.Success)
            {
                success = SuccessStatus.Success;
                msg = $"{product} Printed {printed}/{total} Prints Order {orderNumber}";
            }
            else if (printingSuccess == SuccessStatus.Cancelled)
            {
                success = SuccessStatus.Cancelled;
                msg = orderNumber + " Cancelled";
            }
            else if (printingSuccess == SuccessStatus.Failed)
            {
                success = SuccessStatus.Failed;
                msg = $"{orderNumber} Error {printerName} {message}";
            }
            else
            {
                success = SuccessStatus.Failed;
                msg = $"Error on {printerName} {printerName} {message}";
            }

            // The finish event carries the mapped status and built message, not the incoming
            // status.
            OnSldOrderStatusFinish(waitingOrder.WorkingFolder, orderId, orderNumber, handle,
                printerModel, printerName, msg,
                success, printed, total, senderType, sender);

            return success;
        }

        private PrintingResult PrintListPrints(SldOrder sldOrder, string printerName,
            int media, int pageWidthMmx10, string sender,
            string logoFile, bool isMetric, double border, double borderless)
        {
            bool orderBorder = sldOrder.Border;

            // SetPrintOrder must succeed before any printer work; on failure its message is
            // returned with zero printed.
            if (!PrepareOrder.SetPrintOrder(sldOrder, out string errorMsg))
                return new PrintingResult(SuccessStatus.Failed, 0, errorMsg, 0);

            ISldPrintController sldPrintController = PrinterManager.GetPrintController(printerName);

            // Media is set on the order only after preparation succeeds, and later steps read it
            // back from sldOrder.MediaNo.
            sldOrder.MediaNo = media; // final media setting
            sldOrder.PrinterDetail = sldPrintController.PrinterDetail;

            // Get Profile
            (bool drivercolorManage, ProfileSettings result) = GetProfileSettings(
                sldOrder.ColorManage,
                _profileSource, printerName, media);

            // Driver settings get each distinct print length once, e.g. lengths 152, 152 and 203
            // give [152, 203]; a false return stops the order before any job is created.
            if (!DevModeManager.FillDevMode(sldOrder.SldPrints.Select(p => p.LengthMm).Distinct().ToList(),
                printerName, sldPrintController.PrinterDetail.PrinterModelEnum, pageWidthMmx10, sldOrder.MediaNo,
                sldOrder.Quality, drivercolorManage, orderBorder))
                return new PrintingResult(SuccessStatus.Failed, 0, "Failed printer setup", 0);

            IndexParameter indexParameter = new IndexParameter(sldOrder.IndexIdPrint,
                logoFile, isMetric);

            // Border and borderless values travel with the controller, media and quality in
            // PrintParameters.
            PrintParameters printParameter = new PrintParameters(
                sender, 
                sldOrder.Id,
                sldPrintController,
                sldPrintController.PrinterDetail,
                pageWidthMmx10,
                sldOrder.MediaNo,
                sldOrder.Quality,
                0, null, indexParameter, border, borderless);

            // Reached only after order preparation, profile lookup and driver setup all succeeded.
            return PrintOrder(sldOrder, drivercolorManage, orderBorder, result, printParameter);
        }

        private (bool driverColorManagement, ProfileSettings profileSettings) GetProfileSettings(
            bool colorManage, ProfileSource sourceProfile, string printerName, int media)
        {
            bool driverColorManagement;
            ProfileSettings? result;
            // With color management, the ICC lookup for this printer and media decides who manages
            // color: a found profile is applied by the application with driver management off,
            // while no profile leaves color to the driver.
            if (colorManage)
            {
                (result, driverColorManagement) = GetProfile(IccProfileManage.GetIccProfile(printerName, media));

                result.AddProfile = false; // D800

                // The profile source is set only on this branch.
                result.ProfileSource = sourceProfile;
            }
            else
            {
                // Without color management, neither the driver nor an ICC profile manages color.
                driverColorManagement = false;
                result = new ProfileSettings { AddProfile = false, UseIccProfile = ProfileOption.NoProfile };
            }

            return (driverColorManagement, result);
        }

        private static (ProfileSettings, bool driverColorManagement) GetProfile(string iccProfile)
        {
            ProfileSettings result = new ProfileSettings();
            bool driverColorManagement;

            // A null or empty path means no custom profile exists for this printer and media.
            if (string.IsNullOrEmpty(iccProfile))
            {
                result.UseIccProfile = ProfileOption.NoProfile;
                driverColorManagement = true;
            }
            else
            {
                result.IccProfileUri = iccProfile;
                result.UseIccProfile = ProfileOption.UseCustomIccProfile;
                driverColorManagement = false;
            }

            return (result, driverColorManagement);
        }




        private void SldInitialize_InitEvent(object sender, PrinterStatusEventArgs initEventArgs)
        {
            OnPrinterStatus(initEventArgs);
        }

        private static void WaitForPrintersReady()
        {
            if (!SldPrintController.OpenPrinterList.Any())
                return;

            DateTime t = DateTime.Now.AddSeconds(15);
            // Polls every two seconds and tests the deadline after each sleep, so a printer busy
            // throughout is waited on for about sixteen seconds (sleeps ending at 2, 4, ... 16 s)
            // before the wait ends without error.
            while (SldPrintController.OpenPrinterList.Any(p => IsBusy((PSMSDKCommonDefines.PSM_STATUS)p.Value.Status)))
            {
                Thread.Sleep(2000);
                if (DateTime.Now > t)
                    break;
            }
        }

        private static ISldPrintController? GetControllerOpenPrinter(PrinterStatusDetail printerStatusDetail,
            bool nozzleCheck)
        {
            ISldPrintController? controller =
                PrinterManager.OpenAddSldPrintController(printerStatusDetail.Name, printerStatusDetail.RalrenoCode,
                    printerStatusDetail.PrinterModelEnum, nozzleCheck);
            // A null controller returns before anything is added to the shared lists.
            if (controller == null)
                return null;

            // Copies the opened handle into the detail so the selection built next carries it.
            printerStatusDetail.Handle = controller.PrinterDetail.Handle;

            PrinterStatusSelection printerStatusSelection = new PrinterStatusSelection(printerStatusDetail);
            // TryAdd keeps an existing entry for the same RalrenoCode, so a printer opened again
            // keeps its first selection.
            SldPrintController.OpenPrinterList.TryAdd(printerStatusDetail.RalrenoCode, printerStatusSelection);

            // Also registers the RalrenoCode with its printer name through AddJobCode.
            ConnectPrintStatic.AddJobCode(printerStatusDetail.RalrenoCode, printerStatusDetail.Name);

            return controller;
        }


        private static bool IsBusy(PSMSDKCommonDefines.PSM_STATUS psmPrinterstatus)
        {
            // Busy and the three pause states count as busy; every other status ends the wait.
            switch (psmPrinterstatus)
            {
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_BUSY:
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_PAUSE:
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_PAUSE_COVER_OPEN:
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_PAUSE_INK_ERROR:
                    return true;
                default:
                    return false;
            }
        }



        // Print functions
        private PrintingResult PrintOrder(
            SldOrder sldOrder,
            bool drivercolorManage,
            bool border,
            ProfileSettings profileSettings,
            PrintParameters printParameters)
        {
            // PrintSld is disposed when this method returns, and its cancellation comes from the
            // order's own token source, so cancelling that source stops this job.
            PrinterDetail printerDetail = printParameters.PrinterDetail;

            using IPrintSld print = new PrintSld(
                printParameters,
                drivercolorManage,
                border, profileSettings, sldOrder.CancellationTokenSource.Token);

            // Progress events are forwarded only while this job runs; the handler is removed
            // before the result is returned.
            print.MivolixProgress += Print_MivolixProgress;

            (bool validFiles, string validFilesMessage) = print.PrepareJob(sldOrder, printParameters.PageWidthMmx10, printerDetail.PrinterName);
            
            // Files that fail PrepareJob yield Failed with its message, and nothing is written.
            PrintingResult printingResult = validFiles ? print.WritePrintOrder(sldOrder, _tempFolder) 
                : new PrintingResult(SuccessStatus.Failed, 0, validFilesMessage, 0);

            print.MivolixProgress -= Print_MivolixProgress;

            return printingResult;
        }

        /// <summary>
        /// Reported as the printed count on the failure paths before printing; nothing in this
        /// class assigns it, so those reports show zero.
        /// </summary>
        private int PagesPrinted
        {
            get => pagesPrinted1;
            set
            {
                pagesPrinted1 = value;
            }
        }


        private int pagesPrinted1;


        // printing
        private void Print_MivolixProgress(object sender, PrinterOrderStatus printerOrderStatus)
        {
            // reporting Progress to the manager to handle updating the View with which order is printing etc
            ConnectPrintOrderStatusEvent?.Invoke(this, printerOrderStatus);
        }


        private void OnSldOrderStatusFinish(string orderPath, Guid ordrId, string orderNumber, IntPtr handle,
            PrinterModelEnum printerModel, string printer, string msg, SuccessStatus type, int printed, int total,
            SenderType senderType, string sender)
        {
            // Unlike the preparing status, the finish status sets no PrinterLetter.
            ConnectPrintOrderStatusEvent?.Invoke(
                this,
                new PrinterOrderStatus(ordrId, senderType, orderNumber, sender, handle, printerModel, orderPath, total, type)
                {
                    Printer = printer, Message = msg, PagesPrinted = printed
                });
        }

        private void OnPrinterStatus(PrinterStatusEventArgs printerStatusEventArgs) =>
            ConnectPrintPrinterStatus?.Invoke(this, printerStatusEventArgs);


        /// <summary>
        /// printerLetter is filled with the printer's RalrenoCode by the caller.
        /// </summary>
        private void OnSldOderStatus(string orderPath, SenderType senderType,
            Guid orderId, PrinterModelEnum printerModel, IntPtr? handle, string printer,
            string printerLetter,
            string orderNumber, int total, int printed, SuccessStatus successStatus, string message, string sender)
        {
            // PagesPrinted, Message and the printer fields are set after construction through the
            // initializer.
            PrinterOrderStatus sldOrderStatus = new PrinterOrderStatus(orderId, senderType, orderNumber, sender,
                    handle, printerModel, orderPath, total, successStatus)
            {
                Printer = printer,
                PrinterLetter = printerLetter,
                PagesPrinted = printed,
                Message = message
            };

            ConnectPrintOrderStatusEvent?.Invoke(this, sldOrderStatus);
        }


    }
}
