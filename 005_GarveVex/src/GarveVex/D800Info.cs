using System;
using BeltaLix;
using BeltaLix.Data;
using D700D800Wrapper;
using D700D800Wrapper.Define;
using D700D800Wrapper.Common;
using D700D800Wrapper.External;
using D700D800Wrapper.Ralreno;
using D700D800Wrapper.D800D1000D500;
using System.Runtime.InteropServices;

namespace GarveVex
{
    public static class D800Info
    {
        /// <summary>
        /// The element count is size / 736 and any remainder is dropped. For example, 2208 gives 3
        /// elements and 2300 also gives 3.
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
        /// Copies the array into one AllocHGlobal block, with elements placed back to back at a
        /// Marshal.SizeOf stride. The caller owns the block and must free it with
        /// Marshal.FreeHGlobal.
        /// </summary>
        private static unsafe nint MarshalPrinterArray(ref PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] bodies)
        {
            var size = Marshal.SizeOf(typeof(PSMSDKCommonDefines.PSM_REGISTEREDPRINTER));

            var pUnmanagedArray = Marshal.AllocHGlobal(size * bodies.Length);
            var pUnamangedElement = (byte*)pUnmanagedArray.ToPointer();
            for (var i = 0; i < bodies.Length; i++)
            {
                IntPtr structPtr = new IntPtr(pUnamangedElement);
                // false, because the block is freshly allocated and holds no old structures to
                // release.
                Marshal.StructureToPtr(bodies[i], structPtr, false);
                pUnamangedElement += size;
            }
            return pUnmanagedArray;
        }

        /// <summary>
        /// Reads exactly bodies.Length elements, so the block must hold at least that many
        /// structures.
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

        public static string GetPrintingInformation(PrinterModelEnum modelEnum, nint printerHandle, out int printSdk, out int printSpooler)
        {
            var printingInfo = new D8001000.PSM_PRINTING_INFO();

            // The out values are set even when this call fails; they then hold whatever the struct
            // was created with.
            var psmError = PSMSDKLib.PSM_GetPrintingInformation(printerHandle, ref printingInfo);

            printSdk = printingInfo.nSDKTotal;
            printSpooler = printingInfo.nInSpooler;
            return StatusHelper.GetError(psmError);
        }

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
        public static string GetPrinterInformation_PrinterLife(nint printerHandle, PrinterModelEnum modelEnum)
        {
            var printerInfoLife = new D8001000.PSM_INFO_PRINTER_LIFE();

            // Queries the last-printing report. The caller receives only the error text.
            return StatusHelper.GetError(PSMSDKLib.PSM_GetPrinterLifeInformation(printerHandle, PSMSDKCommonDefines.PSM_INFO_ID.PSM_INFO_ID_REPORT_LAST_PRINTING, ref printerInfoLife));
        }
    }
}
