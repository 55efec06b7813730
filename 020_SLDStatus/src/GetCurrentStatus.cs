/*
 * Polls every registered printer on a 500 ms timer and copies its status, ink levels, maintenance
 * tank, paper and print counts into that printer's bar view data. Views sit in a static dictionary
 * keyed by printer name, and every instance shares it. The timer handler stops the timer, updates
 * all printers in parallel and then restarts it. Each printer update reads the status through the
 * D700 wrapper or the other model wrapper, builds a PrinterInfo and publishes a CurrentStatus
 * snapshot in PrinterStatusDict. It then fills the view and, when a server is set, sends paper
 * status and stores the data one printer at a time.
 */
using System.Collections.Concurrent;
using System.Linq;
using ClassLibraryNet6;
using D700D800Wrapper;
using D700D800Wrapper.Common;
using GrpcServerLibrary;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.PrinterMedia;
using SLDStatus.BarChart;
using SLDStatus.Info;
using SureLabInterfaces;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;
using D800Info = GarveVex.D800Info;
using Timer = System.Timers.Timer;

namespace SLDStatus;

public class GetCurrentStatus
{
    /// <summary>
    /// Holds the latest CurrentStatus snapshot for each handle and model pair. GetPrinterInfo
    /// replaces it on every successful poll, so readers see only the most recent values.
    /// </summary>
    public static readonly ConcurrentDictionary<PrinterStatusId, CurrentStatus>
        PrinterStatusDict = new();

    /// <summary>
    /// Registered views keyed by PrinterData.Name. UpdateData works on a copied list, so views
    /// added or removed during a poll take effect on the next tick.
    /// </summary>
    private static ConcurrentDictionary<string, BarViewData> PrinterDatas { get; } = new();
    /// <summary>
    /// A null value means polling is stopped. StartTimer only creates a timer while this is null,
    /// and StopTimer sets it back to null.
    /// </summary>
    private static Timer _timer;
    /// <summary>
    /// Has a count of one, so store calls from printers polled at the same time run one after
    /// another.
    /// </summary>
    private static readonly SemaphoreSlim manageSemaphore = new SemaphoreSlim(1);
    private static GetCurrentStatus _getCurrentStatusInstance;

    private GetCurrentStatus()
    {
    }

    /// <summary>
    /// The instance holds no fields of its own; all data lives in the static members, so every
    /// caller shares it.
    /// </summary>
    public static GetCurrentStatus GetCurrentStatusInstance =>
        _getCurrentStatusInstance ??= new GetCurrentStatus();

    /// <summary>
    /// Stops and disposes the timer and clears the field, so a later StartTimer builds a fresh one.
    /// If a tick is still awaiting UpdateData, it finds the field null afterwards and does not
    /// restart polling.
    /// </summary>
    public static void StopTimer()
    {
        if (_timer == null)
        {
            return;
        }

        _timer.Stop();
        _timer.Close();
        _timer = null;
    }

    private void AddViewData(BarViewData barViewData)
    {
        var name = barViewData.PrinterData.Name;
        // The update delegate returns the new view, so registering a second view with the same
        // name replaces the first.
        PrinterDatas.AddOrUpdate(name, barViewData, (k, v) => { return barViewData; });
    }

    public void StartViewData(BarViewData barViewData)
    {
        AddViewData(barViewData);
    }

    /// <summary>
    /// Removes by name through RemovePrinterData, so any view with the same name is dropped, not
    /// only this object.
    /// </summary>
    public void StopViewData(BarViewData barViewData)
    {
        RemovePrinterData(barViewData);
    }

    public void RemoveViewData(BarViewData barViewData)
    {
        var name = barViewData.PrinterData.Name;
        // A name that is not registered leaves the dictionary unchanged.
        if (PrinterDatas.ContainsKey(name))
        {
            PrinterDatas.TryRemove(name, out _);
        }
    }

    private static void RemovePrinterData(BarViewData barviewData)
    {
        // An empty dictionary returns at once. TryRemove of an absent name would also change
        // nothing.
        if (!PrinterDatas.Any())
        {
            return;
        }

        PrinterDatas.TryRemove(barviewData.PrinterData.Name, out _);
    }

    /// <summary>
    /// Start Timer to get update printer status data
    /// </summary>
    public void StartTimer()
    {
        // Only one timer exists at a time, so repeated calls while polling is running do nothing.
        if (_timer != null)
        {
            return;
        }

        // System.Timers.Timer raises Elapsed on a thread-pool thread. The 500 ms interval counts
        // from each restart in Timer_Elapsed.
        _timer = new Timer(500); // every 500ms
        _timer.Elapsed += Timer_Elapsed;
        _timer.Start();
    }

    /// <summary>
    /// The timer is stopped before the await so a poll that takes longer than 500 ms cannot overlap
    /// the next one. The ?. calls cover StopTimer clearing the field mid-poll.
    /// </summary>
    private static async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        if (_timer == null)
        {
            return;
        }

        // turn off timer
        _timer?.Stop();

        // update printer data
        await UpdateData();

        // turn on timer
        _timer?.Start();
    }

    /// <summary>
    /// Returns true when any registered key equals the serial of the given view. The keys are
    /// compared as plain strings.
    /// </summary>
    private static bool ComparePrinterDatas(ConcurrentDictionary<string, BarViewData> barViewDatas,
        BarViewData barViewData2)
    {
        return barViewDatas
            .Where(p => p.Key == barViewData2.PrinterData.Serial)
            .Any();
    }

    /// <summary>
    /// Reads the model and serial once through the model's wrapper. On success the status is empty.
    /// On any SDK error, serial and model come back empty and status holds the text from
    /// StatusHelper.GetError.
    /// </summary>
    private static (string serial, string model, string status) UpdateInitialData(
        IBarViewData barViewData)
    {
        var handle = barViewData.PrinterData.Handle;
        var s = barViewData.PrinterData.PrinterModelEnum;
        string serial;
        string model;
        PSMERROR psmerror;
        if (s == PrinterModelEnum.D700)
        {
            psmerror = D700Info.GetPrinterInformation_Printer_D700(handle, out model, out serial);
        }
        else
        {
            psmerror = D800Info.GetPrinterInformation_Printer_D800(s, handle, out model, out serial);
        }

        if (psmerror == PSMERROR.PSMERR_NoErr)
        {
            return (serial, model, string.Empty);
        }

        var status = StatusHelper.GetError(psmerror);

        return (string.Empty, string.Empty, status);
    }

    /// <summary>
    /// Update Printer Status data
    /// </summary>
    private static async Task UpdateData()
    {
        // Takes a snapshot of the registered views and starts one update per printer, so slow
        // printers do not delay the others. WhenAll returns after every update has finished.
        var barViewDatas = PrinterDatas.Select(p => p.Value).ToList();
        IList<Task> tasks = new List<Task>();
        foreach (var barViewData in barViewDatas)
        {
            tasks.Add(UpdateData(barViewData));
        }

        await Task.WhenAll(tasks);
    }

    /// <summary>
    /// Returns false and puts an error text in Online when the status or the info cannot be read.
    /// Otherwise it fills the view, decides from readiness whether to refresh ink and paper, and
    /// stores through ManageData when a server is configured.
    /// </summary>
    private static async Task<bool> UpdateData(IBarViewData barViewData)
    {
        var handle = barViewData.PrinterData.Handle;
        var printerModelEnum = barViewData.PrinterData.PrinterModelEnum;
        // A failed SDK call gives no status, and its error is shown.
        var psmPrinterStatus = GetPrinterStatus(handle, printerModelEnum, out var status);
        if (psmPrinterStatus == null)
        {
            barViewData.PrinterData.Online = ($"Error {status}");
            return false;
        }

        var printerStatusInfo = GetPrinterInfo(handle, printerModelEnum, psmPrinterStatus.Value);
        if (printerStatusInfo == null)
        {
            barViewData.PrinterData.Online = "Error";
            return false;
        }

        // for initial printer data, model empty which does not get from UpdatePrinterStatus
        if (string.IsNullOrEmpty(barViewData.PrinterData.Model) &&
            psmPrinterStatus != PSM_STATUS.PSM_STATUS_NOT_USABLE)
        {
            // The identity is read only while Model is still empty and the printer is usable. A
            // successful read fills Model, so later polls skip this step. A failure leaves the
            // fields empty and the read is tried again on the next poll.
            var (serial, model, stat) = UpdateInitialData(barViewData);
            if (string.IsNullOrWhiteSpace(stat))
            {
                barViewData.PrinterData.Serial = serial;
                barViewData.PrinterData.Model = model;
                barViewData.PrinterData.Online = stat;
            }
        }

        // The Online text written at 195 is replaced here by the readable status. The isReady flag
        // produced here decides whether ink and paper data are refreshed.
        barViewData.PrinterStatus = psmPrinterStatus.Value;
        barViewData.PrinterState = SetStatus(psmPrinterStatus.Value);
        barViewData.PrinterData.Online = GetPrinterResultStatus(psmPrinterStatus, out var isReady);
        barViewData.PrinterData.PrintCount = printerStatusInfo.TotalPrints;


        // Ready covers standby, print, sleep, operating and error. For completed, firmware update,
        // offline or unknown, only the state name is sent as paper status, and only when a server
        // is set.
        if (isReady)
        {
            UpdateBarData(barViewData, printerStatusInfo);
        }
        else if (!string.IsNullOrWhiteSpace(ServiceManager.ServiceManagerInstance.Server))
        {
            // update PaperStatus even though getting printer data is failed
            SldOrderService.UpdatePaperStatus(barViewData.PrinterData.Name,
                barViewData.PrinterState.ToString());
        }

        // The status handed on is the PSM status stored in PrinterInfo. It is the same value that
        // was passed to GetPrinterInfo at 179.
        if (!string.IsNullOrWhiteSpace(ServiceManager.ServiceManagerInstance.Server))
        {
            await ManageData(barViewData, printerStatusInfo.PrinterStatus);
        }
        return true;
    }

    /// <summary>
    /// Builds one InkJetStatus per ink, all with the same timestamp. Each Color code equals that
    /// ink's slot in InkRemaining: yellow 0, light cyan 1, cyan 2, light magenta 3, black 4,
    /// magenta 5. The byte cast of a negative level such as -1 gives 255 in Percent, while Status
    /// records NotExists.
    /// </summary>
    private static void UpdateBarData(IBarViewData barViewData, PrinterInfo printerStatusInfo)
    {
        var dateTime = DateTime.Now;
        var yellowPercent = new InkJetStatus
        {
            Color = 0,
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.InkLevel.YellowPercent,
            Status = (int)GetInkStatus(printerStatusInfo.InkLevel.YellowPercent),
            DateTime = dateTime,
        };
        barViewData.InkStatusYellow = yellowPercent;

        var lcryanPercent = new InkJetStatus
        {
            Color = 1,
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.InkLevel.LCyanPercent,
            Status = (int)GetInkStatus(printerStatusInfo.InkLevel.LCyanPercent),
            DateTime = dateTime,
        };
        barViewData.InkStatusLCyan = lcryanPercent;

        var cyanPercent = new InkJetStatus
        {
            Color = 2,
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.InkLevel.CyanPercent,
            Status = (int)GetInkStatus(printerStatusInfo.InkLevel.CyanPercent),
            DateTime = dateTime,
        };
        barViewData.InkStatusCyan = cyanPercent;

        var lmagentaPercent = new InkJetStatus
        {
            Color = 3,
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.InkLevel.LMagentaPercent,
            Status = (int)GetInkStatus(printerStatusInfo.InkLevel.LMagentaPercent),
            DateTime = dateTime,
        };
        barViewData.InkStatusLMagenta = lmagentaPercent;

        var magentaPercent = new InkJetStatus
        {
            Color = 5,
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.InkLevel.MagentaPercent,
            Status = (int)GetInkStatus(printerStatusInfo.InkLevel.MagentaPercent),
            DateTime = dateTime,
        };
        barViewData.InkStatusMagenta = magentaPercent;

        var blackPercent = new InkJetStatus
        {
            Color = 4,
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.InkLevel.BlackPercent,
            Status = (int)GetInkStatus(printerStatusInfo.InkLevel.BlackPercent),
            DateTime = dateTime,
        };
        barViewData.InkStatusBlack = blackPercent;

        // Color is not set here, so it keeps its default. The free percentage uses the same
        // thresholds as the inks.
        var maintTankStatus = new InkJetStatus
        {
            SerialNo = barViewData.PrinterData.Serial,
            Percent = (byte)printerStatusInfo.MaintTankFree,
            Status = (int)GetInkStatus(printerStatusInfo.MaintTankFree),
            DateTime = dateTime,
        };

        barViewData.MaintTankStatus = maintTankStatus;

        // D700 and D800 report the AutoSelect source, D1000 reports both sources, and D820 reports
        // only the spool. Any other model leaves the paper status untouched.
        switch (barViewData.PrinterData.PrinterModelEnum)
        {
            case PrinterModelEnum.D700:
            case PrinterModelEnum.D800:
                UpdatePaperStatus(barViewData, printerStatusInfo.PaperInfos, MediaSource.AutoSelect);
                break;
            case PrinterModelEnum.D1000:
                UpdatePaperStatus(barViewData, printerStatusInfo.PaperInfos, MediaSource.AutoSelect);
                UpdatePaperStatus(barViewData, printerStatusInfo.PaperInfos, MediaSource.Spool);
                break;
            case PrinterModelEnum.D820:
                UpdatePaperStatus(barViewData, printerStatusInfo.PaperInfos, MediaSource.Spool);
                break;
        }
    }

    /// <summary>
    /// Updates the view's media object for one source and sends it on through SldOrderService.
    /// Status is set to 2, and a null surface keeps the previous name. When paperInfos has no entry
    /// for the source, nothing changes and nothing is sent.
    /// </summary>
    private static void UpdatePaperStatus(IBarViewData barViewData, Dictionary<MediaSource, PaperInfo> paperInfos,
        MediaSource mediaSource)
    {
        var paperStatus = barViewData.GetMediaType(mediaSource);

        if (paperInfos.TryGetValue(mediaSource, out var paperInfo))
        {
            //update data pending order to send the server
            paperStatus.Remaining = paperInfo.paperRemaining;
            if (paperInfo.paperSurface != null)
            {
                paperStatus.SurfaceName = paperInfo.paperSurface;
            }

            paperStatus.Status = (byte)2;
            paperStatus.WidthMmx10 = paperInfo.paperWidth.WidthMmx10;
            paperStatus.LengthMmx10 = paperInfo.paperWidth.LengthMmx10;
            var printstatus = StatusConverter.PrinterStatusConversion(barViewData.PrinterStatus);
            SldOrderService.UpdatePaperStatus(barViewData.PrinterData.Name, printstatus, paperStatus.SurfaceName,
                paperStatus.WidthMmx10, paperStatus.Remaining);
        }
    }

    /// <summary>
    /// The common status update runs outside the semaphore. The store itself is serialised, and
    /// Release sits in finally so a throwing store cannot block later polls. An inactive result or
    /// an exception is reported to MessageMonitor instead of being rethrown.
    /// </summary>
    private static async Task ManageData(IBarViewData barViewData, PSM_STATUS printerStatus)
    {
        ClassLibraryNet6.CommonPrinterStatus.UpdatePrinterStatuses(barViewData.PrinterData.Name, (long)printerStatus);
        await manageSemaphore.WaitAsync();
        try
        {
            var recentUpdateTime = await ServiceManager.ServiceManagerInstance.ManageData(barViewData);
            if (!recentUpdateTime.isActive)
            {
                MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Data, $"Failed to store data {recentUpdateTime.dateTime}");
            }
        }
        catch (Exception e)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Data, "Failed to store data, error " + e.Message);
        }
        finally
        {
            manageSemaphore.Release();
        }
    }

    /// <summary>
    /// Standby, print and sleep all count as PaperOk. Any status not listed here maps to None.
    /// </summary>
    private static PrinterState SetStatus(PSM_STATUS printerStatus)
    {
        switch (printerStatus)
        {
            case PSM_STATUS.PSM_STATUS_STANDBY:
            case PSM_STATUS.PSM_STATUS_PRINT:
            case PSM_STATUS.PSM_STATUS_SLEEP:
                return PrinterState.PaperOk;
            case PSM_STATUS.PSM_STATUS_ERROR:
                return PrinterState.PrinterError;
            case PSM_STATUS.PSM_STATUS_OPERATING:
                return PrinterState.Working;
            case PSM_STATUS.PSM_STATUS_NOT_USABLE:
                return PrinterState.Offline;
            case PSM_STATUS.PSM_STATUS_COMPLETED:
                return PrinterState.Completed;
            case PSM_STATUS.PSM_STATUS_FIRMWUP:
                return PrinterState.Update;
            default:
                return PrinterState.None; //  like unknow or maintenance
        }
    }

    /// <summary>
    /// Returns display text plus readiness. For example, PSM_STATUS_SLEEP gives "Sleeping" with
    /// ready true, and PSM_STATUS_COMPLETED gives "Printer is busy" with ready false. Error and
    /// operating also count as ready, so ink and paper data still refresh in those states.
    /// </summary>
    private static string GetPrinterResultStatus(PSM_STATUS? psmPrinterstatus, out bool isReady)
    {
        if (psmPrinterstatus == null)
        {
            isReady = false;
            return "error";
        }

        isReady = false;
        if (psmPrinterstatus != null)
        {
            switch (psmPrinterstatus)
            {
                case PSM_STATUS.PSM_STATUS_COMPLETED:
                    return "Printer is busy";
                case PSM_STATUS.PSM_STATUS_ERROR:
                    isReady = true;
                    return "ERROR";
                case PSM_STATUS.PSM_STATUS_FIRMWUP:
                    return "Firmware is updating";
                case PSM_STATUS.PSM_STATUS_NOT_USABLE:
                    return "Offline";
                case PSM_STATUS.PSM_STATUS_OPERATING:
                    isReady = true;
                    return "Operating";
                case PSM_STATUS.PSM_STATUS_PRINT:
                    isReady = true;
                    return "Printing";
                case PSM_STATUS.PSM_STATUS_SLEEP:
                    isReady = true;
                    return "Sleeping";
                case PSM_STATUS.PSM_STATUS_STANDBY:
                    isReady = true;
                    return "Standby";
            }
        }

        return "unknown";
    }

    /// <summary>
    /// Returns true for the same five statuses that GetPrinterResultStatus marks as ready.
    /// </summary>
    private static bool GetStatus(PSM_STATUS status)
    {
        switch (status)
        {
            case PSM_STATUS.PSM_STATUS_STANDBY:
            case PSM_STATUS.PSM_STATUS_PRINT:
            case PSM_STATUS.PSM_STATUS_ERROR:
            case PSM_STATUS.PSM_STATUS_OPERATING:
            case PSM_STATUS.PSM_STATUS_SLEEP:
                return true;
            default:
                // also ignore of Offline, Completed, Firmware update, Unknown state
                return false;
        }
    }

    /// <summary>
    /// The members take the values 0 to 3, and UpdateBarData stores them as ints. Reordering the
    /// members would change the stored numbers.
    /// </summary>
    private enum EPSInkState
    {
        EPSInkState_Normal,
        EPSInkState_InkLow,
        EPSInkState_InkEnd,
        EPSInkState_NotExists
    }

    /// <summary>
    /// Worked values: -1 gives NotExists (3), 0 gives InkEnd (2), 9 gives InkLow (1), and 10 or
    /// more gives Normal (0).
    /// </summary>
    private static EPSInkState GetInkStatus(int percent)
    {
        if (percent < 0)
        {
            return EPSInkState.EPSInkState_NotExists;
        }

        if (percent == 0)
        {
            return EPSInkState.EPSInkState_InkEnd;
        }

        if (percent < 10)
        {
            return EPSInkState.EPSInkState_InkLow;
        }

        return EPSInkState.EPSInkState_Normal;
    }

    /// <summary>
    /// Uses the PrinterStatus saved for the named view on its last successful poll. With no
    /// matching view, the enum's default value is compared instead.
    /// </summary>
    public static bool IsPrinterStatusFirmwareUpdate(string printerName)
    {
        return PrinterDatas.Where(p => p.Value.PrinterData.Name == printerName).Select(p => p.Value.PrinterStatus).FirstOrDefault() ==
               PSM_STATUS.PSM_STATUS_FIRMWUP;
    }

    /// <summary>
    /// Passes the SDK error or status text through and discards the readiness flag that
    /// GetPsmStatus also produces.
    /// </summary>
    private static PSM_STATUS? GetPrinterStatus(nint handle, PrinterModelEnum printerModelEnum, out string status)
    {
        return GetPsmStatus(printerModelEnum, handle, out _, out status);
    }

    /// <summary>
    /// Paper data for one media source. paperRemaining holds the raw SDK count divided by 100, and
    /// paperWidth holds sizes in tenths of a millimetre.
    /// </summary>
    private class PaperInfo
    {
        public PaperInfo(MediaSource mediaSource)
        {
            MediaSource = mediaSource;
        }

        public string paperSurface { get; set; }
        public int paperNumber { get; set; }
        public int paperRemaining;
        public MediaSource MediaSource;
        public PaperWidth paperWidth;
    }

    /// <summary>
    /// Results of one poll. PrinterStatus is fixed at construction, and SetPrinterInfo fills the
    /// remaining fields and the PaperInfos entries.
    /// </summary>
    private class PrinterInfo
    {
        public long Status;
        public readonly PSM_STATUS PrinterStatus;
        public InkLevel InkLevel;
        public int MaintTankFree;

        public uint TotalPrints;
        public readonly Dictionary<MediaSource, PaperInfo> PaperInfos = new();

        public PrinterInfo(PSM_STATUS printerStatus1)
        {
            PrinterStatus = printerStatus1;
            InkLevel = new InkLevel();
            MaintTankFree = 0;
            TotalPrints = 0;
        }
    }

    /// <summary>
    /// Exceptions from SetPrinterInfo are caught, and its bool result is ignored. Values it could
    /// not read stay at their reset defaults and are still published. A missing AutoSelect or Spool
    /// entry becomes an empty surface, number 0 and a new PaperWidth in the snapshot.
    /// </summary>
    private static PrinterInfo GetPrinterInfo(nint handle, PrinterModelEnum printerModelEnum,
        PSM_STATUS printerStatus)
    {
        var printerInfo = new PrinterInfo(printerStatus);
        try
        {
            SetPrinterInfo(printerInfo, printerModelEnum, handle);
        }
        catch (Exception)
        {
        }

        string paperSurface1 = string.Empty;
        int paperNumber1 = 0;
        PaperWidth psPaperInfo = new PaperWidth();
        if (printerInfo.PaperInfos.TryGetValue(MediaSource.AutoSelect, out var paperInfo))
        {
            paperSurface1 = paperInfo.paperSurface ?? string.Empty;
            paperNumber1 = paperInfo.paperNumber;
            psPaperInfo = paperInfo.paperWidth;
        }

        string paperSurface2 = string.Empty;
        int paperNumber2 = 0;
        PaperWidth psPaperInfo2 = new PaperWidth();
        if (printerInfo.PaperInfos.TryGetValue(MediaSource.Spool, out var paperInfo2))
        {
            paperSurface2 = paperInfo2.paperSurface ?? string.Empty;
            paperNumber2 = paperInfo2.paperNumber;
            psPaperInfo2 = paperInfo2.paperWidth;
        }

        var spoolerCount = GetSpoollerCount(handle, printerModelEnum);

        var current = new CurrentStatus(paperSurface1, paperNumber1, psPaperInfo,
            paperSurface2, psPaperInfo2, paperNumber2, printerStatus,
            printerInfo.TotalPrints, spoolerCount);

        var printerStatusId = new PrinterStatusId(handle, printerModelEnum);
        PrinterStatusDict.AddOrUpdate(printerStatusId, current, (h, s) => { return current; });

        return printerInfo;
    }

    /// <summary>
    /// Adds the remaining count and the cut counter; for example, 3 and 2 give 5. The wrapper
    /// calls' return values are not checked here.
    /// </summary>
    private static int GetSpoollerCount(nint handle, PrinterModelEnum modelEnum)
    {
        int remainCount;
        int nCutCounter;
        if (modelEnum == PrinterModelEnum.D700)
        {
            D700Info.GetPrintingInformation(handle, out remainCount, out nCutCounter);
        }
        else
        {
            D800Info.GetPrintingInformation(modelEnum, handle, out remainCount, out nCutCounter);
        }

        return remainCount + nCutCounter;
    }

    /// <summary>
    /// On an SDK error the status is null and the text is the error's enum name. On success the
    /// text and readiness come from StatusHelper.
    /// </summary>
    private static PSM_STATUS? GetPsmStatus(PrinterModelEnum printerModelEnum, nint handle, out bool isReady,
        out string status)
    {
        PSM_STATUS? printerStatus;
        (PSM_PRINTERSTATUS psmPrinterStatus, PSMERROR statusError) result;
        if (printerModelEnum == PrinterModelEnum.D700)
        {
            result = D700Info.GetPrinterStatusD700(handle);
        }
        else
        {
            result = D800Info.GetPrinterStatus_D800(printerModelEnum, handle);
        }

        // On an SDK error no status is returned; the error text goes out through status.
        if (result.statusError != PSMERROR.PSMERR_NoErr)
        {
            printerStatus = null;
            status = result.statusError.ToString();
            isReady = false;
        }
        else
        {
            printerStatus = result.psmPrinterStatus.Status;
            status = StatusHelper.GetPrinterResultStatus(result.psmPrinterStatus, out isReady);
        }

        return printerStatus;
    }

    /// <summary>
    /// Resets ink, tank and count first, so a failed read leaves zeros rather than the previous
    /// poll's values. An empty status string means success. For models other than D700 and D800,
    /// the paper-source call's status replaces the pack status before the check.
    /// </summary>
    private static bool SetPrinterInfo(PrinterInfo printerInfo, PrinterModelEnum printerModel, nint handle)
    {
        printerInfo.InkLevel = new InkLevel();
        printerInfo.MaintTankFree = 0;
        printerInfo.TotalPrints = 0;

        InfoPack1 psmPack;
        IList<InfoPaper> paperInfos = null;

        string status;
        if (printerModel == PrinterModelEnum.D700)
        {
            status = D700Info.GetPrinterInformation_Pack1_D700(handle, out psmPack);
        }
        else
        {
            status = D800Info.GetPrinterInformation_Pack1(printerModel, handle, out var pack1);
            psmPack = InfoPack1.FromD800(pack1);
            if (printerModel != PrinterModelEnum.D800)
            {
                status = D1000Info.GetD1000PaperSourceInfo(handle, out paperInfos);
            }
        }

        // get pattern1 status
        if (!string.IsNullOrEmpty(status))
        {
            return false;
        }

        // InkRemaining is read by fixed index: yellow, light cyan, cyan, light magenta, black,
        // magenta.
        var inkRemaining = psmPack.InkRemaining;
        printerInfo.InkLevel.YellowPercent = inkRemaining[0];
        printerInfo.InkLevel.LCyanPercent = inkRemaining[1];
        printerInfo.InkLevel.CyanPercent = inkRemaining[2];
        printerInfo.InkLevel.LMagentaPercent = inkRemaining[3];
        printerInfo.InkLevel.BlackPercent = inkRemaining[4];
        printerInfo.InkLevel.MagentaPercent = inkRemaining[5];

        printerInfo.MaintTankFree = psmPack.MaintTankRemaining;

        // D700 and D800 carry one InfoPaper inside the pack. Other models use the list from
        // GetD1000PaperSourceInfo.
        if (printerModel == PrinterModelEnum.D700 || printerModel == PrinterModelEnum.D800)
        {
            if (psmPack.InfoPaper != null)
            {
                SetD700Paper(printerModel);
            }
        }
        else if (paperInfos != null)
        {
            SetD1000Paper(printerModel);
        }

        // The print count is stored even when its read reports an error, and the method then
        // returns false.
        uint totalPrints;
        if (printerModel == PrinterModelEnum.D700)
        {
            status = D700Info.GetPrinterInformation_PrintCount_D700(handle, out totalPrints);
        }
        else
        {
            status = D800Info.GetPrinterInformation_PrintCount_D800(printerModel, handle, out totalPrints);
        }

        printerInfo.TotalPrints = totalPrints;

        if (status != string.Empty)
        {
            return false;
        }

        return true;

        // Creates the entry for the pack's media source if needed. Integer division truncates the
        // remaining count, so 2599 becomes 25. Surface name and number change only when a media
        // printer matches.
        void SetD700Paper(PrinterModelEnum printerModelEnum)
        {
            var ms = psmPack.InfoPaper.MediaSource;
            if (!printerInfo.PaperInfos.ContainsKey(ms))
            {
                printerInfo.PaperInfos.Add(ms, new PaperInfo(ms));
            }

            var paper1 = printerInfo.PaperInfos.First(p => p.Key == ms);

            paper1.Value.paperRemaining = psmPack.InfoPaper.PaperRemaining / 100; // Round
            var paperSurface = GetPaperSurface(handle, printerModelEnum, psmPack.InfoPaper);

            if (paperSurface != null)
            {
                paper1.Value.paperSurface = paperSurface.Value.mediaName;
                paper1.Value.paperNumber = paperSurface.Value.mediaNumber;
            }

            paper1.Value.paperWidth = GetPaperWidth(psmPack.InfoPaper);
        }

        // Handles every reported source. For AutoSelect only the width is copied, so a new entry
        // keeps its default length. The spool source copies both width and length.
        void SetD1000Paper(PrinterModelEnum printerModelEnum)
        {
            foreach (var paperInfo in paperInfos)
            {
                var ms = paperInfo.MediaSource;
                if (!printerInfo.PaperInfos.ContainsKey(ms))
                {
                    printerInfo.PaperInfos.Add(ms, new PaperInfo(ms));
                }

                printerInfo.PaperInfos.TryGetValue(ms, out var paper);

                if (paper != null)
                {
                    paper.paperRemaining = paperInfo.PaperRemaining / 100; // Round
                    var paperSurface = GetPaperSurface(handle, printerModelEnum, paperInfo);

                    if (paperSurface != null)
                    {
                        paper.paperSurface = paperSurface.Value.mediaName;
                        paper.paperNumber = paperSurface.Value.mediaNumber;
                    }

                    if (paperInfo.MediaSource == MediaSource.AutoSelect)
                    {
                        paper.paperWidth.WidthMmx10 = paperInfo.PaperWidthMmx10;
                    }
                    else
                    {
                        paper.paperWidth.WidthMmx10 = paperInfo.PaperWidthMmx10;
                        paper.paperWidth.LengthMmx10 = paperInfo.PaperLengthMmx10;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the registered media printer by handle and model. It returns the name for PaperType
    /// together with that type number, or null when none matches.
    /// </summary>
    private static (string mediaName, int mediaNumber)? GetPaperSurface(nint handle,
        PrinterModelEnum printerModelEnum, InfoPaper infoPaper)
    {
        var media = MediaData.MediaPrinters.FirstOrDefault(p => p.Handle == handle && p.ModelEnum == printerModelEnum);
        if (media != null)
        {
            return (media.GetMediaName(infoPaper.PaperType), infoPaper.PaperType);
        }

        return null;
    }

    /// <summary>
    /// Copies width and length in tenths of a millimetre; 1524 means 152.4 mm.
    /// </summary>
    private static PaperWidth GetPaperWidth(InfoPaper infoPaper)
    {
        return new PaperWidth
        {
            WidthMmx10 = infoPaper.PaperWidthMmx10,
            LengthMmx10 = infoPaper.PaperLengthMmx10
        };
    }

    /// <summary>
    /// Builds the same width and length copy as GetPaperWidth.
    /// </summary>
    private static PaperWidth GetPaperWidthx10(InfoPaper infoPaper)
    {
        return new PaperWidth
        {
            WidthMmx10 = infoPaper.PaperWidthMmx10,
            LengthMmx10 = infoPaper.PaperLengthMmx10
        };
    }

    // int is Mm x10
    private static double GetInchFromMmx10(int papersizex10)
    {
        // Divides by 254 tenths of a millimetre per inch and rounds to two decimals. For example,
        // 2540 gives 10.0 and 1016 gives 4.0.
        return Math.Round(((double)papersizex10 / (25.4 * 10)), 2);
    }

    /// <summary>
    /// Returns the wrapper's status string. The firmware output is OK, older, newer or unknown,
    /// taken from VersionStatus even when the status reports an error.
    /// </summary>
    public static string GetPrinterFirmware(PrinterModelEnum printerModelEnum, nint _handle, out string firmware)
    {
        PSM_INFO_FIRMWAREVERSION info;
        string status;
        if (printerModelEnum == PrinterModelEnum.D700)
        {
            status = D700Info.GetPrinterInformation_FirmwareD700(_handle, out info);
            switch (info.VersionStatus)
            {
                case PSM_FIRMWARE_VERSION.PSM_FIRMWARE_VERSION_OK:
                    firmware = "OK";
                    break;
                case PSM_FIRMWARE_VERSION.PSM_FIRMWARE_VERSION_OLD:
                    firmware = "older";
                    break;
                case PSM_FIRMWARE_VERSION.PSM_FIRMWARE_VERSION_NEW:
                    firmware = "newer";
                    break;
                default:
                    firmware = "unknown";
                    break;
            }

            return status;
        }

        status = D800Info.GetPrinterInformation_Firmware(printerModelEnum, _handle, out var info2);
        switch (info2.VersionStatus)
        {
            case PSM_FIRMWARE_VERSION.PSM_FIRMWARE_VERSION_OK:
                firmware = "OK";
                break;
            case PSM_FIRMWARE_VERSION.PSM_FIRMWARE_VERSION_OLD:
                firmware = "older";
                break;
            case PSM_FIRMWARE_VERSION.PSM_FIRMWARE_VERSION_NEW:
                firmware = "newer";
                break;
            default:
                firmware = "unknown";
                break;
        }

        return status;
    }
}
