/*
 * Keeps the latest status of each printer in per-printer dictionaries and sends changed records to
 * a status server through a gRPC client. ManageData is the entry point: it makes sure every
 * dictionary has an entry for the printer, copies the incoming bar view data into those records
 * through StoreData, and calls SendData when any record is flagged as changed and sending is
 * enabled. SendData sends settings, status, paper, ink and maintenance records in that order and
 * clears a record's IsChanged flag once the server accepts it. One shared instance holds all this
 * state, and a semaphore keeps sends from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using SLDStatus.BarChart;
using SLDStatus.ServiceMonitor;

using static SLDStatus.ServiceMonitor.MonitorSetting;

namespace SLDStatus;

public class ServiceManager
{
    private static ServiceManager _serviceManagerInstance;
    private static readonly object padlock = new object();

    public string Server { get; set; }
    public string Port { get; set; }

    /// <summary>
    /// Created on first access. The null check and the construction both sit inside the lock, so
    /// two threads racing on first use cannot build two instances, and every caller shares the same
    /// dictionaries.
    /// </summary>
    public static ServiceManager ServiceManagerInstance
    {
        get
        {
            lock (padlock)
            {
                if (_serviceManagerInstance == null)
                {
                    _serviceManagerInstance = new ServiceManager();
                }
            }
            return _serviceManagerInstance;
        }
    }

    /// <summary>
    /// Flags every cached record as changed, so the next ManageData call with sending enabled sends
    /// the full state again, not just the records that changed.
    /// </summary>
    public void Reset()
    {

        foreach (var item in localPrinterSettingsDict)
        {
            item.Value.IsChanged = true;
        }

        foreach (var item in localPrinterStatusDict)
        {
            item.Value.IsChanged = true;
        }

        foreach (var item in LocalPaperStatusDict)
        {
            foreach (var sub in item.Value)
            {
                sub.IsChanged = true;
            }
        }

        foreach (var item in LocalInkStatusDict)
        {
            foreach (var sub in item.Value)
            {
                sub.IsChanged = true;
            }
        }

        foreach (var item in LocalMaintStatusDict)
        {
            item.Value.IsChanged = true;
        }
    }

    /// <summary>
    /// Holds the gRPC client, which SendData creates on first use, and makes the per-record send
    /// calls used by the Send methods below.
    /// </summary>
    MonitorSetting MonitorSetting = new MonitorSetting();

    /// <summary>
    /// Every dictionary is keyed by printer name. Paper keeps one record per media source and ink
    /// keeps one record per color, and each record carries the IsChanged flag that decides whether
    /// it is sent.
    /// </summary>
    readonly Dictionary<string, LocalPrinterSettings> localPrinterSettingsDict = new Dictionary<string, LocalPrinterSettings>();
    readonly Dictionary<string, LocalPrinterStatus> localPrinterStatusDict = new Dictionary<string, LocalPrinterStatus>();
    readonly Dictionary<string, List<LocalPaperStatus>> LocalPaperStatusDict = new Dictionary<string, List<LocalPaperStatus>>();
    readonly Dictionary<string, List<LocalInkStatus>> LocalInkStatusDict = new Dictionary<string, List<LocalInkStatus>>();
    readonly Dictionary<string, LocalMaintStatus> LocalMaintStatusDict = new Dictionary<string, LocalMaintStatus>();
    /// <summary>
    /// Private so that ServiceManagerInstance is the only way to get an instance.
    /// </summary>
    private ServiceManager() { }

    /// <summary>
    /// Must run before StoreData, which indexes the printer status and maintenance dictionaries
    /// directly and would throw KeyNotFoundException for a printer that has no entry yet.
    /// </summary>
    private void SetDictionaries(string printer)
    {

        GetlocalPrinterSettingsDict(printer);
        GetLocalPrinterStatusDict(printer);
        GetlocalPaperStatusDict(printer);
        GetLocalInkStatusDict(printer);
        GetLocalMaintStatusDict(printer);
    }

    /// <summary>
    /// Seeds exactly one record per ink color, which is why the SingleOrDefault lookups in GetInk
    /// cannot find duplicates.
    /// </summary>
    private void GetLocalInkStatusDict(string item)
    {
        if (!LocalInkStatusDict.ContainsKey(item))
        {
            LocalInkStatusDict.Add(item, new List<LocalInkStatus>
            {
                      new LocalInkStatus(ProtoLibrary.ImageflowServices.GInkColor.IkBk),
                      new LocalInkStatus(ProtoLibrary.ImageflowServices.GInkColor.IkC),
                      new LocalInkStatus(ProtoLibrary.ImageflowServices.GInkColor.IkLC),
                      new LocalInkStatus(ProtoLibrary.ImageflowServices.GInkColor.IkLM),
                      new LocalInkStatus(ProtoLibrary.ImageflowServices.GInkColor.IkM),
                      new LocalInkStatus(ProtoLibrary.ImageflowServices.GInkColor.IkY),

            });
        }
    }

    /// <summary>
    /// Seeds one record for the upper media source and one for the lower; GetPaper ignores any
    /// other source.
    /// </summary>
    private void GetlocalPaperStatusDict(string item)
    {
        if (!LocalPaperStatusDict.ContainsKey(item))
        {
            LocalPaperStatusDict.Add(item, new List<LocalPaperStatus> {
                      new LocalPaperStatus (BeltaLix.Enums.MediaSource.Upper),
                      new LocalPaperStatus (BeltaLix.Enums.MediaSource.Lower),

            });
        }
    }

    private void GetLocalMaintStatusDict(string item)
    {
        if (!LocalMaintStatusDict.ContainsKey(item))
        {
            LocalMaintStatusDict.Add(item, new LocalMaintStatus());
        }
    }

    /// <summary>
    /// TryAdd leaves an existing entry and its flags untouched when a printer is seen again.
    /// </summary>
    private void GetlocalPrinterSettingsDict(string item)
    {
        localPrinterSettingsDict.TryAdd(item, new LocalPrinterSettings());
    }
    private void GetLocalPrinterStatusDict(string item)
    {
        localPrinterStatusDict.TryAdd(item, new LocalPrinterStatus());
    }

    /// <summary>
    /// When false, ManageData still stores incoming data but returns before sending, so flagged
    /// records build up until sending is enabled again.
    /// </summary>
    public bool IsEnabled { get; set; } = true;
    (bool isActive, DateTime? dateTime) currentServiceState = (false, null);

    /// <summary>
    /// One permit, so only one SendData pass at a time reads and clears IsChanged flags.
    /// </summary>
    private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Last count that parsed successfully, returned when the file cannot be read or its value
    /// cannot be parsed.
    /// </summary>
    private static int LastCount { get; set; } = 0;
    public static long LastOcQueueSize { get; set; }
    /// <summary>
    /// Path found by the first successful directory search, kept so later calls skip the search
    /// while the file still exists.
    /// </summary>
    private static string OperationInfoFile;

    /// <summary>
    /// read the current print count
    /// </summary>
    private static int PrintCount()
    {
        try
        {
            // The directory is searched again when nothing is cached yet or the cached file has
            // been removed.
            if (string.IsNullOrWhiteSpace(OperationInfoFile) || !File.Exists(OperationInfoFile))
            {
                OperationInfoFile = Directory.EnumerateFiles(@"C:\MIVOLIX\MIVOLIX SL-D3000\Data\Controller", @"OperationInfo*.dat").FirstOrDefault();
            }
            if (OperationInfoFile == null)
            {
                // No matching file means no count, so 0 is returned rather than LastCount.
                return 0;
            }
            var printAccumCountLine = File.ReadAllLines(OperationInfoFile).FirstOrDefault(p => p.StartsWith("PrintAccumCount"));
            if (printAccumCountLine != null)
            {
                // For a line "PrintAccumCount=1234" the text after '=' parses to 1234. With no '='
                // IndexOf gives -1, Substring(0) keeps the whole line, TryParse fails, and
                // LastCount is returned.
                int idx = printAccumCountLine.IndexOf('=');
                if (int.TryParse(printAccumCountLine.Substring(idx + 1), out int count))
                {
                    LastCount = count;
                    return count;
                }
            }
        }
        catch (Exception)
        {
            return LastCount;
        }
        return LastCount;
    }
    /// <summary>
    /// read OcQueueSize
    /// </summary>
    private static long OcQueueSize()
    {
        return 0;
    }

    /// <summary>
    /// Stops at the first flagged record in any dictionary; only true or false matters to
    /// ManageData, not how many records changed.
    /// </summary>
    private bool IsChanged()
    {
        if (localPrinterSettingsDict.Any(p => p.Value.IsChanged)) { return true; }

        if (localPrinterStatusDict.Any(p => p.Value.IsChanged)) { return true; }

        foreach (var item in LocalPaperStatusDict.Values)
        {
            foreach (var sub in item)
            {
                if (sub.IsChanged) { return true; }
            }
        }

        foreach (var item in LocalInkStatusDict.Values)
        {
            foreach (var sub in item)
            {
                if (sub.IsChanged) { return true; }
            }
        }

        if (LocalMaintStatusDict.Any(p => p.Value.IsChanged))
        {
            return true;
        }

        return false;
    }

    public async Task<(bool isActive, DateTime? dateTime)> ManageData(IBarViewData allData)
    {
        // With no server configured nothing is stored or sent, and the caller sees an inactive
        // state.
        if (string.IsNullOrWhiteSpace(Server))
        {
            return (false, null);
        }
        // Dictionary entries for this printer must exist before StoreData writes into them.
        ServiceManager.ServiceManagerInstance.SetDictionaries(allData.PrinterData.Name);

        try
        {
            if (!StoreData(allData)) { return (false, null); }
        }
        catch (Exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Data, $"Failed to store data");
            return (false, null);
        }

        // (true, null) means the data was stored but there was nothing new to send.
        if (!IsChanged())
        {
            return (true, null);
        }

        if (!IsEnabled) { return (true, null); }

        // The result is also kept in currentServiceState.
        currentServiceState = await SendData(Server);
        MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Data, $"Send data success {currentServiceState.isActive} at {currentServiceState.dateTime }");

        return currentServiceState;
    }

    private async Task<(bool isSuccess, DateTime? dateTime)> SendData(string server)
    {
        // The client is built once, using the Port of the shared instance, and its error event is
        // routed to the message log.
        if (MonitorSetting.gRpcClient == null)
        {
            MonitorSetting.gRpcClient = new GRpcClient.RpcClient(Environment.MachineName, ServiceManager.ServiceManagerInstance.Port);
            MonitorSetting.gRpcClient.ReportErrorEvent += GRpcClient_ReportErrorEvent;
        }
        // The channel is set on every call, so a Server value changed between calls is used on the
        // next send.
        MonitorSetting.gRpcClient.SetChannel(server);

        await semaphoreSlim.WaitAsync();
        try
        {
            // Each step returns null on failure, which skips every later step. false means nothing
            // needed sending and still lets the pass continue, because only HasValue is checked.
            bool? b = await SendPrinterSettings();
            if (!b.HasValue) { return (false, null); }

            bool? c = await SendPrinterstatus();

            if (!c.HasValue) { return (false, null); }

            bool? s = await SendPaperData();
            if (!s.HasValue) { return (false, null); }

            // After a completed paper pass the records that cannot be sent (no surface) are marked
            // unchanged. A record the server rejected stays flagged and is sent again on the next
            // pass.
            foreach (var item in LocalPaperStatusDict.Values)
            {
                foreach (var localPaperStatus in item)
                {
                    if (localPaperStatus.PaperSurface == null) localPaperStatus.IsChanged = false;
                }
            }
            bool? iData = await SendInkData();
            if (!iData.HasValue) { return (false, null); }

            bool? maintData = await SendMaintData();
            if (!maintData.HasValue) { return (false, null); }


            // Success is timestamped here even if some paper, ink or maintenance records were
            // rejected and are still flagged.
            return (true, DateTime.Now);
        }
        catch (Exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Failed to send data to server");
            return (false, null);
        }
        finally
        {
            semaphoreSlim.Release();
        }
    }

    private void GRpcClient_ReportErrorEvent(object sender, string error)
    {
        MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Server error {error}");
    }

    /// <summary>
    /// Store status data
    /// </summary>
    private bool StoreData(IBarViewData allStatus)
    {
        // Updates the record whose color matches; an unknown printer or color is ignored, not
        // added.
        void GetInk(string printerName, ProtoLibrary.ImageflowServices.GInkColor color, int state, byte percent)
        {
            if (!LocalInkStatusDict.ContainsKey(printerName))
            {
                return;
            }

            var item = LocalInkStatusDict[printerName].SingleOrDefault(v => v.Color == color);
            if (item == null) { return; }
            item.PrinterId = printerName;
            item.InkState = (ProtoLibrary.ImageflowServices.GInkState)state;
            item.Percent = percent;
        }

        // Updates the record whose media source matches; sources other than the two seeded ones
        // are skipped.
        void GetPaper(string printerName, BeltaLix.Enums.MediaSource source, byte state, string paperSurface, double widthMm)
        {
            if (!LocalPaperStatusDict.ContainsKey(printerName))
            {
                return;
            }

            var item = LocalPaperStatusDict[printerName].SingleOrDefault(by => by.MediaSource == source);
            if (item == null) { return; }

            item.PrinterId = printerName;
            item.PaperState = state;
            item.PaperSurface = paperSurface;
            item.PaperWidthMm = widthMm;
        }

        try
        {

            // local printer seting
            string printerName = allStatus.PrinterData.Name;

            if (!localPrinterSettingsDict.ContainsKey(printerName))
            {
                localPrinterSettingsDict.Add(printerName, new LocalPrinterSettings());
            }

            localPrinterSettingsDict[printerName].PrinterName = printerName;
            localPrinterSettingsDict[printerName].PrinterModel = allStatus.PrinterData.Model;
            localPrinterSettingsDict[printerName].HasUpper = false;

            // This cast throws unless printerStatusSelection really is a PrinterStatusDetail. The
            // outer catch then logs the error and returns false, so ManageData sends nothing.
            localPrinterSettingsDict[printerName].IsEnabled = ((BeltaLix.Status.PrinterStatusDetail)allStatus.printerStatusSelection).IsEnabled;
            localPrinterSettingsDict[printerName].PrinterMessage = "";

            //Printer status

            localPrinterStatusDict[printerName].PrinterState = ConvertStatus(allStatus.PrinterStatus);
            // This line and the maintenance lines below index the dictionaries without a check,
            // relying on SetDictionaries having added this printer.
            localPrinterStatusDict[printerName].PrintCount = (int)allStatus.PrinterData.PrintCount;
            localPrinterStatusDict[printerName].PrinterId = printerName;

            if (allStatus.Papers.Any())
            {
                foreach (var item in allStatus.Papers)
                {
                    GetPaper(printerName, item.Source, item.Status, item.SurfaceName, item.WidthMm);
                }
            }
            else
            {
                // With no paper reported, the record whose source equals the enum's zero value, if
                // there is one, gets state 0 and width 0.
                GetPaper(printerName, 0, 0, "", 0);
            }

            // The state integer is cast straight to the protocol's ink state enum, so the two
            // numbering schemes must agree.
            GetInk(printerName, ProtoLibrary.ImageflowServices.GInkColor.IkBk, allStatus.InkStatusBlack.Status, allStatus.InkStatusBlack.Percent);
            GetInk(printerName, ProtoLibrary.ImageflowServices.GInkColor.IkC, allStatus.InkStatusCyan.Status, allStatus.InkStatusCyan.Percent);
            GetInk(printerName, ProtoLibrary.ImageflowServices.GInkColor.IkLC, allStatus.InkStatusLCyan.Status, allStatus.InkStatusLCyan.Percent);
            GetInk(printerName, ProtoLibrary.ImageflowServices.GInkColor.IkM, allStatus.InkStatusMagenta.Status, allStatus.InkStatusMagenta.Percent);
            GetInk(printerName, ProtoLibrary.ImageflowServices.GInkColor.IkLM, allStatus.InkStatusLMagenta.Status, allStatus.InkStatusLMagenta.Percent);
            GetInk(printerName, ProtoLibrary.ImageflowServices.GInkColor.IkY, allStatus.InkStatusYellow.Status, allStatus.InkStatusYellow.Percent);

            LocalMaintStatusDict[printerName].PrinterId = allStatus.PrinterData.Name;
            LocalMaintStatusDict[printerName].State = (ProtoLibrary.ImageflowServices.GInkState)allStatus.MaintTankStatus.Status;
            LocalMaintStatusDict[printerName].Usage = allStatus.MaintTankStatus.Percent;

            // The queue size is stored on the printer status and also copied to the static
            // LastOcQueueSize for other readers.
            localPrinterStatusDict[printerName].OrderControllerSize = OcQueueSize();
            LastOcQueueSize = localPrinterStatusDict[printerName].OrderControllerSize;

        }

        catch (Exception ex)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Data, "Failed to get data" + ex.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Maps the printer SDK status onto the fewer interface states: busy and cleaning become Busy,
    /// idle and printing become Printing, stop becomes Stopped, cooling and error become Error.
    /// </summary>
    private SureLabInterfaces.PrinterState ConvertStatus(D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS PrinterStatus)
    {
        switch (PrinterStatus)
        {
            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_BUSY:
            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_CLEANING:
                return SureLabInterfaces.PrinterState.Busy;

            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_IDLE:
            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_PRINTING:
                return SureLabInterfaces.PrinterState.Printing;

            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_STOP:
                return SureLabInterfaces.PrinterState.Stopped;

            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_COOLING:
            case D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ERROR:
                return SureLabInterfaces.PrinterState.Error;

            // Any status not listed, including values added to the SDK later, is reported as Busy.
            default:
                return SureLabInterfaces.PrinterState.Busy;
        }
    }

    /// <summary>
    /// Stops at the first rejected record, leaving it and every later record flagged for the next
    /// pass.
    /// </summary>
    private async Task<bool?> SendPrinterSettings()
    {
        foreach (var item in localPrinterSettingsDict)
        {
            if (item.Value.IsChanged)
            {
                if (await MonitorSetting.SendPrinterSettings(item.Value))
                {
                    item.Value.IsChanged = false;
                }
                else
                {
                    // Waits two seconds before giving up on the pass after a rejected settings
                    // record.
                    await Task.Delay(2000);
                    return null;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same stop-at-first-rejection rule as SendPrinterSettings, without the delay.
    /// </summary>
    private async Task<bool?> SendPrinterstatus()
    {
        foreach (var item in localPrinterStatusDict)
        {
            if (item.Value.IsChanged)
            {
                if (await MonitorSetting.SendPrinterStatus(item.Value))
                {
                    item.Value.IsChanged = false;
                }
                else
                {
                    return null;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Flags only the paper records for resending, unlike Reset, which flags every dictionary.
    /// </summary>
    private void ResetPaperData()
    {
        foreach (var item in LocalPaperStatusDict)
        {
            foreach (var sub in item.Value)
            {
                sub.IsChanged = true;
            }
        }
    }

    /// <summary>
    /// Collects flagged paper records from all printers, then sends them one at a time.
    /// </summary>
    private async Task<bool?> SendPaperData()
    {
        var dataToSend = new List<LocalPaperStatus>();

        foreach (var item in LocalPaperStatusDict)
        {
            var data = item.Value.Where(p => p.IsChanged).ToList();

            if (data.Any())
            {
                dataToSend.AddRange(data);
            }
        }

        // false reports an empty batch, which SendData treats as success.
        if (!dataToSend.Any()) { return false; }

        foreach (var item in dataToSend)
        {
            try
            {
                bool? b = await MonitorSetting.SendPaperStatus(item);
                // A false or null reply leaves the record flagged and the loop goes on to the next
                // record; only an exception ends the batch.
                if (b.HasValue && b.Value)
                {
                    item.IsChanged = false;
                }
            }
            catch (Exception exc)
            {
                MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Failed to save data to host" + exc.Message);
                // An exception ends the batch, so records after the failing one stay flagged.
                return null;
            }
        }



        return true;
    }

    /// <summary>
    /// Same batching and retry rules as SendPaperData, applied to ink records.
    /// </summary>
    private async Task<bool?> SendInkData()
    {
        var dataToSend = new List<LocalInkStatus>();

        foreach (var item in LocalInkStatusDict)
        {
            var data = item.Value.Where(p => p.IsChanged).ToList();

            if (data.Any())
            {
                dataToSend.AddRange(data);
            }
        }

        if (!dataToSend.Any()) { return false; }

        foreach (var item in dataToSend)
        {
            try
            {
                bool? b = await MonitorSetting.SendInkStatus(item);
                if (b.HasValue && b.Value)
                {
                    item.IsChanged = false;
                }
            }
            catch (Exception exc)
            {
                MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Failed to save data to host" + exc.Message);
                return null;
            }
        }



        return true;
    }

    /// <summary>
    /// Same rules again for the single maintenance record of each printer.
    /// </summary>
    private async Task<bool?> SendMaintData()
    {
        var dataToSend = LocalMaintStatusDict.Where(p => p.Value.IsChanged).ToList();

        if (!dataToSend.Any()) { return false; }

        foreach (var item in dataToSend)
        {
            try
            {
                bool? b = await MonitorSetting.SendMaintStatus(item.Value);
                if (b.HasValue && b.Value)
                {
                    item.Value.IsChanged = false;
                }
            }
            catch (Exception exc)
            {
                MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Failed to save data to host" + exc.Message);
                return null;
            }
        }
        return true;
    }
}
