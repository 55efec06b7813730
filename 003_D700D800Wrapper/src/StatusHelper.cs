/*
 * Turns SDK result codes and printer states into short English text for display. GetError maps a
 * PSMERROR to a message and returns an empty string for success. GetPrinterResultStatus maps the
 * status inside a PSM_PRINTERSTATUS to a label and also reports through isReady whether that state
 * counts as ready. Both methods fall back to a generic text for any value without its own case.
 */
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace D700D800Wrapper
{
    public static class StatusHelper
    {
        /// <summary>
        /// Aliases in PSMERROR share values, so each case also matches its aliases; for example
        /// PSMERROR_ERR_BUSY and PSM_OPT_DEVICE_BUSY reach the busy case. Codes without a case,
        /// such as PSMERROR_MEMORY (-100) or the DLL codes from -2000, return Unknown error, as
        /// does any integer cast to PSMERROR that names no member.
        /// </summary>
        public static string GetError(PSMERROR success)
        {
            switch (success)
            {
                case PSMERROR.PSMERROR_NO_ERROR:
                    // Success is the only code that yields an empty string, so callers can tell
                    // success from failure by the text being empty.
                    return string.Empty;
                case PSMERROR.PSMERROR_INVALIDPRINTER:
                    return "Invalid printer.";
                case PSMERROR.PSMERROR_PRINT_SEQUENCE:
                    return "Print Sequence error.";
                case PSMERROR.PSMERROR_NOTPREPAREPRINT:
                    return "The function failed to prepare the print.";
                case PSMERROR.PSMERROR_BUSY:
                    return "The printer is busy.";
                case PSMERROR.PSMERROR_NOTINITIALIZE:
                    return "The initialization does not start.";
                case PSMERROR.PSMERROR_RUNNINGMAINTENANCE:
                    return "Maintenance or initializing process is still running.";
                case PSMERROR.PSMERROR_PARAMETER:
                    return "Not all required parameters have been set or invalid parameters are set";
                case PSMERROR.PSMERROR_DIFFERENT_STATUS:
                    return "The initialization cannot perform because it is not permitted at the current printer status";
                case PSMERROR.PSMERROR_OFFLINE:
                    return "The printer is off line or power off.";
                case PSMERROR.PSMERROR_EXIST_JOBS:
                    return "The initialization cannot perform because of print job(s) in the print queue.";
                case PSMERROR.PSMERROR_LOCK_REJECT_REQUEST:
                    return "The request is rejected because the printer is busy.";
                case PSMERROR.PSMERROR_LOCK_REJECT_REQUEST_MAINTENANCETOOL:
                    return "The request is rejected because the maintenance tool is running.";
                case PSMERROR.PSMERROR_NOTRESETEVENT:
                    return "The error could not be reset.";
                case PSMERROR.PSMERROR_AID_OFF:
                    return "AID is off";
                case PSMERROR.PSMERROR_ALREADYREGISTERED:
                    return "Specified printer has already been registered.";
                case PSMERROR.PSMERROR_NOTSUPPORT:
                    return "Input value is not supported.";
                case PSMERROR.PSMERROR_SEQUENCE:
                    return "Sequence error.";
                case PSMERROR.PSMERROR_NOTRESTORESETTING:
                    return "Failed to inherit printer settings.";
                case PSMERROR.PSMERROR_MULTI_LOGIN:
                    return "Cannot perform because multi login.";
                default:
                    return "Unknown error";
            }
        }

        /// <summary>
        /// isReady is true for standby, printing, sleep and operating. Busy, error, firmware
        /// update, offline, the negative placeholder states and any other value leave it false.
        /// </summary>
        public static string GetPrinterResultStatus(PSM_PRINTERSTATUS psmPrinterstatus, out bool isReady)
        {
            // Set first because an out parameter must be assigned on every path; only the four
            // ready cases overwrite it.
            isReady = false;
            switch (psmPrinterstatus.Status)
            {
                // PSM_STATUS_COMPLETED and the other aliases of 6 land here too.
                case PSM_STATUS.PSM_STATUS_BUSY:
                    return "Printer is busy";
                case PSM_STATUS.PSM_STATUS_ERROR:
                    return "ERROR";
                case PSM_STATUS.PSM_STATUS_FIRMUPDATE:
                    return "Firmware is updating";
                case PSM_STATUS.PSM_STATUS_OFFLINE:
                    return "Offline";
                case PSM_STATUS.PSM_STATUS_OPERATING:
                    isReady = true;
                    return "Operating";
                case PSM_STATUS.PSM_STATUS_PRINTING:
                    isReady = true;
                    return "Printing";
                case PSM_STATUS.PSM_STATUS_SLEEP:
                    isReady = true;
                    return "Sleeping";
                case PSM_STATUS.PSM_STATUS_STANDBY:
                    isReady = true;
                    return "Standby";
                // Reached by the negative states such as PSM_STATUS_PAUSE (-2) and by any
                // undeclared number, with isReady still false.
                default:
                    return "unknown";
            }
        }
    }
}
