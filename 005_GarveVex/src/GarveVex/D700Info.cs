/*
 * Static helpers over the D700 SDK calls. Each query helper builds a default-initialized struct,
 * passes it by ref to a PSM_SDKD700 call, and copies fields into out parameters. Most helpers
 * return the SDK result as text through StatusHelper.GetError; the printer-information helper
 * returns the raw PSMERROR instead. The two GetPrinterResultStatus overloads turn a status into
 * display text and a readiness flag.
 */
using D700D800Wrapper;
using D700D800Wrapper.Common;
using D700D800Wrapper.D700;
using D700D800Wrapper.Define.D700;
using System;
using System.IO;

namespace GarveVex;

public static class D700Info
{
    /// <summary>
    /// No copy is made: the stream reads the native memory directly, so that memory must stay valid
    /// and hold at least length bytes for as long as the stream is used.
    /// </summary>
    public static Stream GetUnmanagedStream(IntPtr int_ptr, long length)
    {
        // Taking a raw byte pointer needs an unsafe context, so the project must allow unsafe
        // code.
        unsafe
        {
            Stream stream = new UnmanagedMemoryStream((byte*)int_ptr.ToPointer(), length);
            return stream;
        }
    }
    
    /// <summary>
    /// Reads only the Status field of the struct. isReady is true only for operating, printing,
    /// sleeping and standby; for example, PSM_SLEEPING gives "Sleeping" with isReady true. Busy,
    /// error, firmware update, offline and any unlisted value give false.
    /// </summary>
    public static String GetPrinterResultStatus(PSMSDKCommonDefines.PSM_PRINTERSTATUS psmPrinterstatus, out Boolean isReady)
    {
        // This is set before the switch so every branch, including default, leaves the out
        // parameter assigned; only the ready cases overwrite it.
        isReady = false;
        switch (psmPrinterstatus.Status)
        {
            case PSMSDKCommonDefines.PSM_STATUS.PSM_BUSY:
                return "Printer is busy";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_ERROR:
                return "ERROR";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_FIRMWARE:
                return "Firmware is updating";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_OFFLINE:
                return "Offline";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_OPERATING:
                isReady = true;
                return "Operating";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_PRINTING:
                isReady = true;
                return "Printing";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_SLEEPING:
                isReady = true;
                return "Sleeping";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_STANDBY:
                isReady = true;
                return "Standby";
            default:
                return "unknown";
        }
    }

    /// <summary>
    /// Same mapping as the overload above, but it takes the status value directly. Keep the two
    /// switches in step when a status is added.
    /// </summary>
    public static String GetPrinterResultStatus(PSMSDKCommonDefines.PSM_STATUS psmPrinterstatus, out Boolean isReady)
    {
        isReady = false;
        switch (psmPrinterstatus)
        {
            case PSMSDKCommonDefines.PSM_STATUS.PSM_BUSY:
                return "Printer is busy";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_ERROR:
                return "ERROR";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_FIRMWARE:
                return "Firmware is updating";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_OFFLINE:
                return "Offline";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_OPERATING:
                isReady = true;
                return "Operating";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_PRINTING:
                isReady = true;
                return "Printing";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_SLEEPING:
                isReady = true;
                return "Sleeping";
            case PSMSDKCommonDefines.PSM_STATUS.PSM_STANDBY:
                isReady = true;
                return "Standby";
            default:
                return "unknown";
        }
    }

    /// <summary>
    /// The model name and serial number are copied whatever the SDK returns, so callers should
    /// check the returned code before trusting them.
    /// </summary>
    public static PSMSDKCommonDefines.PSMERROR GetPrinterInformation_Printer_D700(IntPtr printerHandle, out String modelName, out String serialNumber)
    {
        PSMSDKCommonDefines.PSM_INFO_PRINTER psmInfoPrinter = new();
        var psmError = PSM_SDKD700.PSM_GetPrinterInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_PRINTER, ref psmInfoPrinter);
        modelName = psmInfoPrinter.ModelName;
        serialNumber = psmInfoPrinter.SerialNumber;
        return psmError;
    }

    /// <summary>
    /// Firmware is set to a default struct first because an out parameter must be assigned before
    /// it can be passed by ref to the SDK.
    /// </summary>
    public static String GetPrinterInformation_FirmwareD700(IntPtr printerHandle, out PSMSDKCommonDefines.PSM_INFO_FIRMWAREVERSION Firmware)
    {
        Firmware = new();
        return StatusHelper.GetError(PSM_SDKD700.PSM_GetFirmwareVesion(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_FIRMWAREVERSION, ref Firmware));
    }

    public static String GetPrinterInformation_PrintCount_D700(IntPtr printerHandle, out UInt32 printCount)
    {
        PSMSDKCommonDefines.PSM_INFO_TOTALNUMBERPRINT psmInfoTotalnumberprint = new();
        // PSM_INFO_ID_TOTALNUMBERPRINT tells the SDK which record to fill into the struct.
        var psmerror = PSM_SDKD700.PSM_GetTotalNumberPrintInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_TOTALNUMBERPRINT, ref psmInfoTotalnumberprint);   
        // This is read even when the call fails; in that case it holds whatever the struct
        // contains.
        printCount = psmInfoTotalnumberprint.TotalNumberPrint;
        return StatusHelper.GetError(psmerror);
    }

    public static String GetPrintingInformation(IntPtr printerHandle, out Int32 printSdk, out Int32 printSpooler)
    {
        PSMSDKCommonDefines.PSM_PRINTING_INFO psmPrintingInfo = new PSMSDKCommonDefines.PSM_PRINTING_INFO();
        var psmerror = PSM_SDKD700.PSM_GetPrintingInformation(printerHandle, ref psmPrintingInfo);
        // nSDKTotal and nInSpooler map to printSdk and printSpooler.
        printSdk = psmPrintingInfo.nSDKTotal;
        printSpooler = psmPrintingInfo.nInSpooler;
        return StatusHelper.GetError(psmerror);
    }

    /// <summary>
    /// This copies paper remaining, type and width, the ink levels and the maintenance tank value
    /// into an InfoPack1. TotalPrints and the paper's MediaSource keep their defaults.
    /// </summary>
    private static InfoPack1 GetInfoPaper(PSM_INFO_PACK1 psmInfoPack1)
    {
        return new InfoPack1
        {
            InfoPaper = new()
            {
                PaperRemaining = psmInfoPack1.InfoPaper.PaperRemaining,
                PaperType = psmInfoPack1.InfoPaper.PaperType,
                PaperWidth = psmInfoPack1.InfoPaper.PaperWidth
            },
            InkRemaining = psmInfoPack1.InfoInkCartridge.InkRemainingAmount,
            MaintTankRemaining = psmInfoPack1.InfoMaintenanceTank.MaintenanceTank
        };
    }

    public static String GetPrinterInformation_Pack1D700(IntPtr printerHandle, out PSM_INFO_PACK1 psmPack1D700)
    {
        psmPack1D700 = new();
        var psmError = PSM_SDKD700.PSM_GetPack1Information(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_PACK1, ref psmPack1D700);
        return StatusHelper.GetError(psmError);
    }

    /// <summary>
    /// Only the error text from StatusHelper.GetError reaches the caller.
    /// </summary>
    public static String GetPrinterInformation_PrinterLife(IntPtr printerHandle)
    {
        PSM_INFO_PRINTER_LIFE psmInfoPrinterLife = new();
        var psmerror = PSM_SDKD700.PSM_GetPrinterLifeInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_PRINTER_LIFE, ref psmInfoPrinterLife);
        return StatusHelper.GetError(psmerror);
    }
}
