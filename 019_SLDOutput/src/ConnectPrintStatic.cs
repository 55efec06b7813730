/*
 * Lists the printers registered with the SDK, reports the state of the open printers, and keeps a
 * map from printer name to code. GetPrinters reads the registered printers and gives each one a
 * one-letter code by its position. PrintersStatus and GetEnabledPrinterStatuses walk
 * SldPrintController.OpenPrinterList and refresh each entry through GetStatus from the cached
 * GetCurrentStatus.PrinterStatusDict. PrintersStatus then turns the SDK state into a status code
 * and text. JobCodes is shared static state, written by AddJobCode and read by
 * GetNameFromRalrenoCode. FakeErrorString and FakeError return one fixed sample error.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GarveVex;
using D700D800Wrapper.Common;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;
using BeltaLix;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using System.Threading;
using SLDStatus;
using XmlLibrary;

namespace SLDOutput;

public static class ConnectPrintStatic
{
    /// <summary>
    /// Keyed by printer name with the code as the value, so looking up by code has to search the
    /// values.
    /// </summary>
    private static readonly Dictionary<string, string> JobCodes = new();

    public static List<PrinterStatusDetail> GetPrinters()
    {
        var printStatus = GetPrintersList1();

        // An empty list is returned as it is; otherwise codes follow the enumeration order.
        if (!printStatus.Any()) return printStatus;

        var count = 0;
        foreach (var status in printStatus)
        {
            // The post-increment gives the first printer "A" and the second "B"; from the
            // thirteenth printer on, the code is empty.
            status.RalrenoCode = GetPrinterCode(count++);
        }

        return printStatus;
    }

    public static MachineSpec GetMachineSpec(PrinterStatusSelection printerStatus, bool isCassette)
    {
        return new MachineSpec(printerStatus.RalrenoCode, isCassette);
    }

    /// <summary>
    /// Reports the status of each enabled printer
    /// </summary>
    /// <returns></returns>
    public static PrinterStatusList PrintersStatus()
    {
        var printerList = new PrinterStatusList();

        foreach (var printerStatus in SldPrintController.OpenPrinterList)
        {
            var details = printerStatus.Value;

            // Disabled printers are left out of the report and are not refreshed.
            if (!details.IsEnabled) continue;

            // Refreshes the entry in place so the switch below sees the cached state; an entry
            // missing from the cache reads as Offline.
            GetStatus(details);

            string printStatus;
            StatusCode statusCode;
            switch (details.Status)
            {
                case Psm_Status.Psm_Sts_Sleep_Mode:
                    statusCode = StatusCode.Ok;
                    printStatus = "Sleep";
                    break;
                case Psm_Status.Psm_Sts_Idle:
                    statusCode = StatusCode.Ok;
                    printStatus = "Standby";
                    break;
                case Psm_Status.Psm_Sts_Printing:
                    statusCode = StatusCode.Ok;
                    printStatus = "Printing";
                    break;
                // A paper type mismatch is reported as Busy, not as an error.
                case Psm_Status.Psm_Prt_NonMatch_PaperType:
                case Psm_Status.Psm_Sts_Busy:
                case Psm_Status.Psm_Sts_Restructure:
                    statusCode = StatusCode.Busy;
                    printStatus = "Busy";
                    break;
                case Psm_Status.Psm_Sts_Error:
                    statusCode = StatusCode.Error;
                    printStatus = "Error";
                    break;
                case Psm_Status.Psm_Sts_OffLine:
                    statusCode = StatusCode.Offline;
                    printStatus = "Offline";
                    break;
                // Any state not listed, including a number cast from the cache that matches no
                // case, is shown as Error.
                default:
                    statusCode = StatusCode.Error;
                    printStatus = "Error";
                    break;
            }

            // Example: a roll model at Standby with roll number 0 shows "Standby (No Roll)".
            // Non-roll models never get that suffix. The surface name is looked up only for roll
            // models; the others get an empty MediaName.
            var printer = new Printer
            {
                PrinterName = details.Name,
                ID = details.RalrenoCode,
                Code = (byte) statusCode,
                PaperWidth = details.PrinterMediaRoll.WidthMmx10,
                Status = printStatus + (details.PrinterMediaRoll.MediaRollNo == 0 && PrinterModelParse.GetPrinterInfo(details.PrinterModelEnum).IsRoll == true ? " (No Roll)": ""),
                MediaCode = details.PrinterMediaRoll.MediaRollNo,
                MediaName = PrinterModelParse.GetPrinterInfo(details.PrinterModelEnum).IsRoll ? MediaData.SurfaceName(details.PrinterMediaRoll.MediaRollNo) : ""
            };

            printerList.Printers.Add(printer);
        }

        return printerList;
    }

    public static void Cancel()
    {
        PrintingOrdersManage.CancelAll();
    }

    public static void AddJobCode(string machine, string printerName)
    {
        // A printer name holds one code, so a second call replaces the earlier code.
        if (JobCodes.ContainsKey(printerName))
        {
            JobCodes[printerName] = machine;
        }
        else
        {
            JobCodes.Add(printerName, machine);
        }
    }

    public static string GetNameFromRalrenoCode(string? ralrenoCode)
    {
        if (ralrenoCode == null) return string.Empty;
        // This is a reverse lookup over the values. If several names share the code, the first in
        // enumeration order wins; when none matches, the default pair's Key, null, is returned.
        return JobCodes
            .FirstOrDefault(p => p.Value == ralrenoCode)
            .Key;
    }

    /// <summary>
    /// Only twelve codes exist, A to L; a count of 12 or more gives an empty string.
    /// </summary>
    private static string GetPrinterCode(int count)
    {
        if (count >= 12) return string.Empty;

        var letters = new[] {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L"};
        return letters.ElementAt(count);
    }

    private static List<PrinterStatusDetail> GetPrintersList1()
    {
        var detail = new List<PrinterStatusDetail>();

        // Only model, printer name and serial are set here from the SDK's registered printers;
        // status fields are filled by a later GetStatus.
        var enumRegisteredPrinters = PrinterController.PrinterInstance.Instance.EnumRegisteredPrinters();
        foreach (PSM_REGISTEREDPRINTER p in enumRegisteredPrinters)
        {
            var pDetail = new PrinterStatusDetail
            {
                ModelName = p.szModelName,
                PrinterModelEnum = PrinterModelParse.GetPrinterModel(p.szModelName),
                Name = p.szPrinterName,
                Serial = p.szSerialNo
            };

            detail.Add(pDetail);
        }

        return detail;
    }

    public static IList<PrinterStatusSelection> GetEnabledPrinterStatuses()
    {
        // ToList takes a snapshot, so the loop refreshes a fixed set of enabled entries.
        var details = SldPrintController.OpenPrinterList.Values.Where(p => p.IsEnabled).ToList();

        foreach (var detail in details)
        {
            GetStatus(detail);
        }

        return details;
    }

    private static PrinterStatusSelection GetPrinterStatus(string printerName)
    {
        var details = SldPrintController.OpenPrinterList.Values.FirstOrDefault(p => p.Name == printerName);

        // Returns null when no open printer has that name.
        if (details != null) GetStatus(details);

        return details;
    }

    public static IList<string> GetAllPrinters()
    {
        IList<string> printers = new List<string>();

        // Includes disabled printers, unlike the two status methods.
        var details = SldPrintController.OpenPrinterList.Values.ToList();
        foreach (var detail in details)
        {
            printers.Add(detail.Name);
        }

        return printers;
    }

    private static void GetStatus(PrinterStatusSelection printerStatusSelection)
    {
        CurrentStatus? currentStatus = null;

        var retryCount = 2;
        var printerStatusId = new PrinterStatusId(printerStatusSelection.Handle, printerStatusSelection.PrinterModelEnum);
        // A printer the status cache has never seen is reported Offline without any waiting.
        if (!GetCurrentStatus.PrinterStatusDict.ContainsKey(printerStatusId))
        {
            printerStatusSelection.Status = Psm_Status.Psm_Sts_OffLine;
            return;
        }

        // The key was just found, so this loop covers an entry that cannot be read right after
        // that check. It retries up to two times, 500 ms apart, which blocks for about 1 s at
        // most.
        while (!GetCurrentStatus.PrinterStatusDict.TryGetValue(printerStatusId, out currentStatus) && retryCount > 0)
        {
            Thread.Sleep(500);
            retryCount--;
        }

        // If the entry still cannot be read, or holds null, the printer is treated as Idle and its
        // media fields keep their earlier values.
        if (currentStatus == null)
        {
            printerStatusSelection.Status = Psm_Status.Psm_Sts_Idle;
            return;
        }

        printerStatusSelection.PrintCount = currentStatus.TotalPrints;
        printerStatusSelection.PrinterMediaRoll.WidthMmx10 = currentStatus.PaperWidthRoll.WidthMmx10;
        printerStatusSelection.PrinterMediaRoll.MediaRollNo = currentStatus.PaperSurfaceRollNumber;
        printerStatusSelection.PrinterMediaRoll.PaperSurfaceName = currentStatus.PaperSurfaceRollName;
        printerStatusSelection.PrinterMediaCassette.WidthMmx10 = currentStatus.PaperWidthCassette.WidthMmx10;
        // The cassette length is read from the same PaperWidthCassette object as the width.
        printerStatusSelection.PrinterMediaCassette.LengthMmx10 = currentStatus.PaperWidthCassette.LengthMmx10;
        printerStatusSelection.PrinterMediaCassette.MediaRollNo = currentStatus.PaperSurfaceCassetteNumber;
        printerStatusSelection.PrinterMediaCassette.PaperSurfaceName = currentStatus.PaperSurfaceCassetteName;
        // The cached number is cast straight to Psm_Status; a value with no matching case falls to
        // the Error default in PrintersStatus.
        printerStatusSelection.Status = (Psm_Status)currentStatus.PrinterStatus;
        printerStatusSelection.SpoolerCount = currentStatus.SpoolerCount;
    }

    /// <summary>
    /// Returns a fixed sample error as an XML string: machine A, W-1304, top cover open.
    /// </summary>
    public static string FakeErrorString()
    {
        return
            "<?xml version=\"1.0\"?><Error><ErrorLevel>2</ErrorLevel>\n<MachineID>A</MachineID>\n<WarningCode>Top cover open.</WarningCode><ErrorString1>Top cover open.</ErrorString1><ErrorString2>Close the top cover.</ErrorString2><ErrorString3>Error 3 </ErrorString3><ErrorNo>W-1304</ErrorNo><Recovery>0</Recovery></Error>";
    }

    /// <summary>
    /// Builds the same sample error as an Error object.
    /// </summary>
    public static Error FakeError()
    {
        var error = new Error
        {
            MachineID = "A",
            ErrorLevel = "5",
            ErrorNo = "W-1304",
            WarningCode = "Top cover open.",
            ErrorString1 = "Top cover open.",
            ErrorString2 = "Close the top cover.",
            ErrorString3 = "Error 3",
            Recovery = "0",
        };

        return error;
    }
}
