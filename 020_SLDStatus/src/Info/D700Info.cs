/*
 * Reads status and information from D700-family printers through the PSM_SDKD700 native wrapper,
 * given a printer handle. Each method creates an empty SDK struct, passes it by ref with the
 * handle, then copies the fields it needs into out parameters or an app-level InfoPack1. Out
 * values are filled whether or not the call succeeded. Most methods turn the PSMERROR into a
 * string via StatusHelper.GetError, but the status and printer-identity methods return the raw
 * PSMERROR. GetSpoolerCount is the one method that chooses a model path, sending non-D70 models to
 * D800Info.
 */
using D700D800Wrapper;
using D700D800Wrapper.Common;
using D700D800Wrapper.Define.D700;
using D700D800Wrapper.D700;
using BeltaLix.Data;
using BeltaLix.Enums;
using System.Runtime.Versioning;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;
using D800Info = GarveVex.D800Info;

namespace SLDStatus.Info
{
    [SupportedOSPlatform("windows")]
    public static class D700Info
    {
        public static string GetPrinterInformation_Pack1_D700(nint printerHandle, out InfoPack1 infoPaper)
        {
            PSM_INFO_PACK1 psmPack1D700 = new();
            var error = PSM_SDKD700.PSM_GetPack1Information(printerHandle, PSM_INFO_ID.PSM_INFOID_PACK1, ref psmPack1D700);

            // This local function reads the captured psmPack1D700, so it must run after the SDK
            // call has filled that struct. MediaSource is always set to Auto rather than read from
            // the printer. PaperWidth is multiplied by 10 for PaperWidthMmx10, so 152 becomes
            // 1520.
            InfoPack1 GetInfoPaper()
            {
                var infoPaper = new InfoPack1
                {
                    InfoPaper = new()
                    {
                        MediaSource = MediaSource.Auto
                    ,
                        PaperRemaining = psmPack1D700.InfoPaper.PaperRemaining
                    ,
                        PaperType = psmPack1D700.InfoPaper.PaperType
                    ,
                        PaperWidthMmx10 = psmPack1D700.InfoPaper.PaperWidth * 10
                    },
                    InkRemaining = psmPack1D700.InfoInkCartridge.InkRemainingAmount,
                    MaintTankRemaining = psmPack1D700.InfoMaintenanceTank.MaintenanceTank
                };

                return infoPaper;
            }

            infoPaper = GetInfoPaper();

            return StatusHelper.GetError(error);
        }

        /// <summary>
        /// Only PrinterModelEnum.D70 uses this class's GetPrintingInformation; every other model
        /// goes to D800Info with the model passed along.
        /// </summary>
        public static int GetSpoolerCount(nint printerHandle, PrinterModelEnum modelEnum)
        {
            int printSdk;
            int printSpooler;
            if (modelEnum == PrinterModelEnum.D70)
                GetPrintingInformation(printerHandle, out printSdk, out printSpooler);
            else
                D800Info.GetPrintingInformation(modelEnum, printerHandle, out printSdk, out printSpooler);

            // The error from either call is discarded, so the sum is taken from whatever the out
            // values hold. Example: 3 SDK jobs plus 2 spooled gives 5.
            return printSdk + printSpooler;
        }

        /// <summary>
        /// Returns the raw PSMERROR with the struct so the caller can test the code directly.
        /// </summary>
        public static (PSM_PRINTERSTATUS, PSMERROR) GetPrinterStatusD700(nint printerHandle)
        {
            PSM_PRINTERSTATUS pSM_PRINTERSTATUS = new PSM_PRINTERSTATUS();
            var ret = PSM_SDKD700.PSM_GetPrinterStatus(printerHandle, ref pSM_PRINTERSTATUS);

            return (pSM_PRINTERSTATUS, ret);
        }

        public static PSMERROR GetPrinterInformation_Printer_D700(nint printerHandle, out string modelName, out string serialNumber)
        {
            PSM_INFO_PRINTER pSM_INFO_PRINTER = new PSM_INFO_PRINTER();
            var ret = PSM_SDKD700.PSM_GetPrinterInformation(printerHandle, PSM_INFO_ID.PSM_INFOID_PRINTER, ref pSM_INFO_PRINTER);
            modelName = pSM_INFO_PRINTER.ModelName;
            serialNumber = pSM_INFO_PRINTER.SerialNumber;

            return ret;
        }

        public static string GetPrinterInformation_FirmwareD700(nint printerHandle, out PSM_INFO_FIRMWAREVERSION Firmware)
        {
            // The out parameter has to be assigned before it can be passed by ref to the SDK call.
            Firmware = new PSM_INFO_FIRMWAREVERSION();
            var error = PSM_SDKD700.PSM_GetFirmwareVesion(printerHandle, PSM_INFO_ID.PSM_INFOID_FIRMWAREVERSION, ref Firmware);

            return StatusHelper.GetError(error);
        }

        public static string GetPrinterInformation_PrintCount_D700(nint printerHandle, out uint printCount)
        {
            PSM_INFO_TOTALNUMBERPRINT pSM_INFO_TOTALNUMBERPRINT = new PSM_INFO_TOTALNUMBERPRINT();
            var error = PSM_SDKD700.PSM_GetTotalNumberPrintInformation(printerHandle, PSM_INFO_ID.PSM_INFOID_TOTALNUMBERPRINT, ref pSM_INFO_TOTALNUMBERPRINT);
            printCount = pSM_INFO_TOTALNUMBERPRINT.TotalNumberPrint;

            return StatusHelper.GetError(error);
        }

        public static string GetPrintingInformation(nint printerHandle, out int printSdk, out int printSpooler)
        {
            PSMSDKCommonDefines.PSM_PRINTING_INFO pSM_INFO_TOTALCOUNT = new();
            var error = PSM_SDKD700.PSM_GetPrintingInformation(printerHandle, ref pSM_INFO_TOTALCOUNT);
            // nSDKTotal and nInSpooler are returned separately, and GetSpoolerCount adds them
            // together.
            printSdk = pSM_INFO_TOTALCOUNT.nSDKTotal;
            printSpooler = pSM_INFO_TOTALCOUNT.nInSpooler;

            return StatusHelper.GetError(error);
        }

        public static string GetPrinterInformation_PrinterLife(nint printerHandle)
        {
            PSM_INFO_PRINTER_LIFE life = new();
            var error = PSM_SDKD700.PSM_GetPrinterLifeInformation(printerHandle, PSM_INFO_ID.PSM_INFOID_PRINTERLIFE, ref life);

            return StatusHelper.GetError(error);
        }
    }
}
