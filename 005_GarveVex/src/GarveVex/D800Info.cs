/*
 * Thin static wrappers over the PSM SDK that take a printer handle. Each call fills a fresh SDK
 * struct by ref and copies the wanted fields to out values or a tuple. Most turn the SDK error
 * code into text through StatusHelper.GetError, while GetPrinterInformation_Printer_D800 and
 * GetPrinterStatus_D800 return the raw PSMERROR. Three private helpers size a registered-printer
 * array from a byte count and copy it to and from an unmanaged block, and UnMarshalPrinterArray
 * reads back the layout that MarshalPrinterArray writes.
 */
using System;
using BeltaLix;
using BeltaLix.Data;
using D700D800Wrapper;
using D700D800Wrapper.Define;
using D700D800Wrapper.Common;
using D700D800Wrapper.D800D1000D500;
using D8001000 = D700D800Wrapper.Define.D8001000;
using System.Runtime.InteropServices;

namespace GarveVex
{
    public static class D800Info
    {
        /// <summary>
        /// The element count is the byte size divided by 736 with the remainder dropped: 2208 gives
        /// 3, 1500 gives 2, and a size of 0 gives an empty array.
        /// </summary>
        private static PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] CreatePrinterArray(uint size, out uint arraySize)
        {
            arraySize = size / 736;
            var printers = new PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[arraySize];
            foreach (var unused in printers)
            {
            }

            return printers;
        }



        /// <summary>
        /// Copies each struct into one HGlobal block, back to back at the Marshal.SizeOf stride;
        /// the caller owns the returned pointer and must release it with Marshal.FreeHGlobal.
        /// </summary>
        private static unsafe nint MarshalPrinterArray(ref PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] bodies)
        {
            var size = Marshal.SizeOf(typeof(PSMSDKCommonDefines.PSM_REGISTEREDPRINTER));

            var pUnmanagedArray = Marshal.AllocHGlobal(size * bodies.Length);
            var pUnamangedElement = (byte*)pUnmanagedArray.ToPointer();
            for (var i = 0; i < bodies.Length; i++)
            {
                IntPtr structPtr = new IntPtr(pUnamangedElement);
                // fDeleteOld is false because the freshly allocated memory holds no earlier
                // structure to free.
                Marshal.StructureToPtr(bodies[i], structPtr, false);
                pUnamangedElement += size;
            }
            return pUnmanagedArray;
        }

        /// <summary>
        /// Reads bodies.Length structs from the block at the same stride MarshalPrinterArray writes
        /// and replaces each array element; the block must hold at least that many and is not freed
        /// here.
        /// </summary>
        private static unsafe void UnMarshalPrinterArray(nint pUnmanagedBodies, ref PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] bodies)
        {
            var size = Marshal.SizeOf(typeof(PSMSDKCommonDefines.PSM_REGISTEREDPRINTER));
            var pUnamangedElement = (byte*)pUnmanagedBodies.ToPointer();

            for (var i = 0; i < bodies.Length; i++)
            {
                IntPtr structPtr = new IntPtr(pUnamangedElement);
                bodies[i] = ((PSMSDKCommonDefines.PSM_REGISTEREDPRINTER)(Marshal.PtrToStructure(structPtr, typeof(PSMSDKCommonDefines.PSM_REGISTEREDPRINTER))));
                pUnamangedElement += size;
            }
        }

        /// <summary>
        /// Reports the SDK total and in-spooler counts through the out values and returns the error
        /// as text; the counts are copied even when the call fails.
        /// </summary>
        public static string GetPrintingInformation(PrinterModelEnum modelEnum, nint printerHandle, out int printSdk, out int printSpooler)
        {
            var printingInfo = new D8001000.PSM_PRINTING_INFO();

            var psmError = PSMSDKLib.PSM_GetPrintingInformation(printerHandle, ref printingInfo);

            printSdk = printingInfo.nSDKTotal;
            printSpooler = printingInfo.nInSpooler;
            return StatusHelper.GetError(psmError);
        }

        /// <summary>
        /// model and serial are copied even when the SDK call fails; check the returned error first.
        /// </summary>
        public static PSMSDKCommonDefines.PSMERROR GetPrinterInformation_Printer_D800(PrinterModelEnum modelEnum, nint printerHandle, out string modelName, out string serialNumber)
        {
            PSMSDKCommonDefines.PSM_INFO_PRINTER psmInfoPrinter = new();
            var psmError = PSMSDKLib.PSM_GetPrinterInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_PRINTER, ref psmInfoPrinter);
            modelName = psmInfoPrinter.ModelName;
            serialNumber = psmInfoPrinter.SerialNumber;
            return psmError;
        }

        /// <summary>
        /// Returns the status struct together with the raw error, so the caller must check the
        /// error before trusting the status.
        /// </summary>
        public static (PSMSDKCommonDefines.PSM_PRINTERSTATUS, PSMSDKCommonDefines.PSMERROR) GetPrinterStatus_D800(PrinterModelEnum modelEnum, nint printerHandle)
        {
            PSMSDKCommonDefines.PSM_PRINTERSTATUS psmPrinterStatus = new();
            var psmError = PSMSDKLib.PSM_GetPrinterStatus(printerHandle, ref psmPrinterStatus);
            return (psmPrinterStatus, psmError);
        }

        /// <summary>
        /// The out value is filled from the struct even when the SDK call failed; check the
        /// returned error text first.
        /// </summary>
        public static string GetPrinterInformation_Pack1(PrinterModelEnum modelEnum, nint printerHandle, out InfoPack1 infoPack1)
        {
            D8001000.PSM_INFO_PACK1 psmPack1 = new();
            var psmError = PSMSDKLib.PSM_GetPack1Information(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_PACK1, ref psmPack1);
            infoPack1 = GetInfoPaper(psmPack1);
            return StatusHelper.GetError(psmError);
        }

        public static string GetPrinterInformation_PrintCount_D800(PrinterModelEnum modelEnum, nint printerHandle, out uint printCount)
        {
            PSMSDKCommonDefines.PSM_INFO_TOTALNUMBERPRINT psmInfoTotalnumberprint = new();
            var psmError = PSMSDKLib.PSM_GetTotalNumberPrintInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_TOTALNUMBERPRINT, ref psmInfoTotalnumberprint);
            // The count is copied from the struct whatever the error code is.
            printCount = psmInfoTotalnumberprint.TotalNumberPrint;
            return StatusHelper.GetError(psmError);
        }

        public static string GetPrinterInformation_Firmware(PrinterModelEnum modelEnum, nint printerHandle, out PSMSDKCommonDefines.PSM_INFO_FIRMWAREVERSION firmware)
        {
            // An out parameter must be definitely assigned before it can be passed by ref to the
            // SDK, hence the new().
            firmware = new();
            return StatusHelper.GetError(PSMSDKLib.PSM_GetFirmwareVesion(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_FIRMWAREVERSION, ref firmware));
        }

        /// <summary>
        /// Copies paper remaining, type and width, ink remaining and maintenance tank level into an
        /// InfoPack1 without converting any value.
        /// </summary>
        private static InfoPack1 GetInfoPaper(D8001000.PSM_INFO_PACK1 psmInfoPack1)
        {
            return new InfoPack1
            {
                InfoPaper = new InfoPaper
                {
                    PaperRemaining = psmInfoPack1.InfoPaper.PaperRemaining,
                    PaperType = psmInfoPack1.InfoPaper.PaperType,
                    PaperWidth = psmInfoPack1.InfoPaper.PaperWidth
                },
                InkRemaining = psmInfoPack1.InfoInkCartridge.InkRemainingAmount,
                MaintTankRemaining = psmInfoPack1.InfoMaintenanceTank.MaintenanceTank
            };
        }
        /// <summary>
        /// The SDK fills printerInfoLife, but only the error text reaches the caller.
        /// </summary>
        public static string GetPrinterInformation_PrinterLife(nint printerHandle, PrinterModelEnum modelEnum)
        {
            var printerInfoLife = new D8001000.PSM_INFO_PRINTER_LIFE();

            return StatusHelper.GetError(PSMSDKLib.PSM_GetPrinterLifeInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_REPORT_LAST_PRINTING, ref printerInfoLife));
        }
    }
}
