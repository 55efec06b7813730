/*
 * Extends PrinterStatusDetail with a PSM status, roll and cassette media, and spooler and print
 * counts. The public constructor copies the identifying fields from an existing detail and builds
 * PrinterIdentity from the copied handle and model. IsReady and ReadyStatus both derive from
 * Status.
 */
using D700D800Wrapper.Common;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;


namespace GarveVex
{
    public class PrinterStatusSelection : PrinterStatusDetail
    {
        /// <summary>
        /// Public field that holds the enum's default value until a caller sets it.
        /// </summary>
        public Psm_Status Status;

        private PrinterStatusSelection()
        {

        }


        public PrinterStatusSelection(PrinterStatusDetail printerStatusDetail)
        {
            Handle = printerStatusDetail.Handle;
            Name = printerStatusDetail.Name;
            RalrenoCode = printerStatusDetail.RalrenoCode;
            Serial = printerStatusDetail.Serial;
            PrinterModelEnum = printerStatusDetail.PrinterModelEnum;
            ModelName = printerStatusDetail.ModelName;
            // Reads Handle after it has been copied above, so this line must stay after that
            // assignment.
            PrinterIdentity = new(Handle, printerStatusDetail.PrinterModelEnum);
        }

        public PrinterMedia PrinterMediaRoll { get; set; } = new PrinterMedia();

        public PrinterMedia PrinterMediaCassette { get; set; } = new PrinterMedia();

        public SldPrintController.PrinterIdentity PrinterIdentity { get; }

        public int SpoolerCount { get; set; }
        public uint PrintCount { get; set; }

        /// <summary>
        /// Only error, offline and firmware update count as not ready; every other status,
        /// including printing and busy, counts as ready.
        /// </summary>
        public bool IsReady
        {
            get
            {
                switch (Status)
                {
                    case Psm_Status.PSM_STATUS_ERROR:
                    case Psm_Status.PSM_STATUS_OFFLINE:
                    case Psm_Status.PSM_STATUS_FIRMUPDATE:
                        return false;
                }

                return true;
            }
            
        }

        /// <summary>
        /// Codes are 0 for standby or sleep, 1 for printing, 2 for operating, busy or firmware
        /// update, and 10 for error, offline or any other value; busy, for example, gives 2 while
        /// IsReady is true.
        /// </summary>
        public byte ReadyStatus
        {
            get
            {
                switch (Status)
                {
                    case Psm_Status.PSM_STATUS_STANDBY:
                    case Psm_Status.PSM_STATUS_SLEEP:
                        return 0;
                    case Psm_Status.PSM_STATUS_PRINTING:
                        return 1;
                    case Psm_Status.PSM_STATUS_OPERATING:
                    case Psm_Status.PSM_STATUS_BUSY:
                    case Psm_Status.PSM_STATUS_FIRMUPDATE:
                        return 2;
                    case Psm_Status.PSM_STATUS_ERROR:
                    case Psm_Status.PSM_STATUS_OFFLINE:
                        return 10;
                    default:
                        return 10;
                }
            }
        }
    }
}
