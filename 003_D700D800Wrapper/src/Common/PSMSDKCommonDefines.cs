/*
 * Declares the result codes, flags, ids and fixed-size structures shared with the printer SDK, so
 * that managed and native code agree on each number and on each struct's memory layout. Error
 * codes, statuses, info ids and init flags have one primary member per value, plus alias members
 * set equal to a primary one. A test or switch case on the primary member therefore also matches
 * every alias. Structs with ByValTStr and ByValArray fields map to native buffers of a fixed size,
 * and those marked CharSet.Unicode store two bytes per character. StatusHelper turns PSMERROR and
 * PSM_STATUS values from here into display text.
 */
using System;
using System.Runtime.InteropServices;

namespace D700D800Wrapper.Common
{
    public class PSMSDKCommonDefines
    {
        /// <summary>
        /// Zero is success and every failure is negative, grouped by range: -1 to -33 for general
        /// calls, -100 for memory, -200 to -202 for printing, -1000 to -1002 for the lock and -2000
        /// to -2002 for DLL loading.
        /// </summary>
        public enum PSMERROR
        {
            PSMERROR_NO_ERROR = 0,
            PSMERROR_PARAMETER = -1,
            PSMERROR_INVALIDPRINTER = -2,
            PSMERROR_NOTOPENPRINTER = -3,
            PSMERROR_NOTCLOSEPRINTER = -4,
            PSMERROR_NOTGETSDKVER = -5,
            PSMERROR_NOTUSESTATUSMONITOR = -6,
            PSMERROR_NOTGETSTATUS = -7,
            PSMERROR_NOTGETINFORMATION = -8,
            PSMERROR_NOTPREPAREPRINT = -9,
            PSMERROR_NOTCANCELPREPAREPRINT = -10,
            PSMERROR_NOTRESETEVENT = -11,
            PSMERROR_NOTSETINFORMATION = -12,
            PSMERROR_NOTPERFORMMAINTENANCE = -13,
            PSMERROR_RUNNINGMAINTENANCE = -14,
            PSMERROR_NOTINITIALIZE = -15,
            PSMERROR_DIFFERENT_STATUS = -16,
            PSMERROR_NOTNEED_FIRMUPDATE = -17,
            PSMERROR_NOTENOUGH_INK = -18,
            PSMERROR_NOTENOUGH_MAINTEBOX = -19,
            PSMERROR_NOPAPER = -20,
            PSMERROR_OFFLINE = -21,
            PSMERROR_EXIST_JOBS = -22,
            PSMERROR_BUSY = -23,
            PSMERROR_AID_OFF = -24,
            PSMERROR_NOTINITINSTANCE = -25,
            PSMERROR_NOTEXITINSTANCE = -26,
            PSMERROR_NOTENUMPRINTERS = -27,
            PSMERROR_NOTSUPPORT = -28,
            PSMERROR_ALREADYREGISTERED = -29,
            PSMERROR_SEQUENCE = -30,
            PSMERROR_NOTRESTORESETTING = -31,
            PSMERROR_MULTI_LOGIN = -32,
            PSMERROR_NOTGETEVENTMESSAGE = -33,
            PSMERROR_MEMORY = -100,
            PSMERROR_PRINT_FAILED_REQUEST = -200,
            PSMERROR_PRINT_SEQUENCE = -201,
            PSMERROR_PRINT_FATAL = -202,
            PSMERROR_LOCK_REJECT_REQUEST = -1000,
            PSMERROR_LOCK_FILEMAPPING = -1001,
            PSMERROR_LOCK_REJECT_REQUEST_MAINTENANCETOOL = -1002,
            PSMERROR_DLL_LOADERROR = -2000,
            PSMERROR_DLL_ARCHIVEERROR = -2001,
            PSMERROR_DLL_FILEMOVEERROR = -2002,
            // Other names the callers use for the same codes.
            PSMERROR_NONE = PSMERROR_NO_ERROR, PSMERR_NoErr = PSMERROR_NO_ERROR, PSM_ERR_SUCCESS = PSMERROR_NO_ERROR,
            /// <summary>
            /// An alias shares its primary member's number, so ToString on such a value may print
            /// any of the names that carry it. A switch that lists both a primary member and one of
            /// its aliases does not compile, because the case labels repeat.
            /// </summary>
            PSM_ERROR_SUCCESS = PSMERROR_NO_ERROR, PSM_OPT_SUCCESS = PSMERROR_NO_ERROR,
            PSMERROR_ERR_INVALID_SETTING = PSMERROR_PARAMETER, PSMERROR_INVALID_PARAMETER = PSMERROR_PARAMETER,
            PSM_ERR_PARAM = PSMERROR_PARAMETER, PSM_OPT_PARAMETER = PSMERROR_PARAMETER,
            PSMERROR_ERR_INVALID_PRINTER = PSMERROR_INVALIDPRINTER, PSM_ERROR_PRINTER_ID = PSMERROR_INVALIDPRINTER,
            PSM_OPT_ILLEGAL_HANDLE = PSMERROR_INVALIDPRINTER,
            /// <summary>
            /// Both names here equal -9, the prepare-print code, so a check for PSM_OPT_OTHER_ERROR
            /// matches only -9 and no other failure.
            /// </summary>
            PSMERROR_ERR_NOT_READY = PSMERROR_NOTPREPAREPRINT, PSM_OPT_OTHER_ERROR = PSMERROR_NOTPREPAREPRINT,
            PSMERROR_ERR_CLEAR = PSMERROR_NOTRESETEVENT,
            PSMERROR_ERR_MNT_EXEC = PSMERROR_RUNNINGMAINTENANCE, PSM_ERR_MAINT = PSMERROR_RUNNINGMAINTENANCE,
            PSM_ERROR_MAINTENANCE = PSMERROR_RUNNINGMAINTENANCE,
            /// <summary>
            /// PSM_ERROR_CANCEL equals -15, so testing for it is testing for the code GetError
            /// reports as the initialization not starting.
            /// </summary>
            PSMERROR_ERR_NO_BADNOZZLE_DATA = PSMERROR_NOTINITIALIZE, PSM_ERROR_CANCEL = PSMERROR_NOTINITIALIZE,
            PSMERROR_ERR_INVALID_PRINTER_STATUS = PSMERROR_DIFFERENT_STATUS, PSM_ERROR_ERROR_STATUS = PSMERROR_DIFFERENT_STATUS,
            PSMERROR_ERR_NO_RESPONSE = PSMERROR_OFFLINE, PSM_ERROR_OFFLINE = PSMERROR_OFFLINE, PSM_OPT_NO_PRINTER_READY = PSMERROR_OFFLINE,
            PSMERROR_ERR_PRINT_EXEC = PSMERROR_EXIST_JOBS, PSM_ERROR_JOB_IN_PROGRESS = PSMERROR_EXIST_JOBS,
            PSMERROR_ERR_BUSY = PSMERROR_BUSY, PSMERROR_PRINTER_BUSY = PSMERROR_BUSY, PSM_ERROR_PRINTER_IF_COM = PSMERROR_BUSY,
            PSM_OPT_DEVICE_BUSY = PSMERROR_BUSY,
            PSMERROR_GENERAL_ERROR = PSMERROR_PRINT_FAILED_REQUEST,
            PSMERROR_ERR_PRINT_SEQUENCE = PSMERROR_PRINT_SEQUENCE,
            PSMERROR_ERR_REJECT = PSMERROR_LOCK_REJECT_REQUEST, PSM_ERR_LOCKREJECT = PSMERROR_LOCK_REJECT_REQUEST,
            PSM_ERROR_COMMUNICATION_INITIALIZATION = PSMERROR_LOCK_REJECT_REQUEST,
            PSMERROR_ERR_TOOL = PSMERROR_LOCK_REJECT_REQUEST_MAINTENANCETOOL, PSMERROR_MTADMIN_RUNNING = PSMERROR_LOCK_REJECT_REQUEST_MAINTENANCETOOL
        }
        /// <summary>
        /// Used for the two flag fields of PSM_EVENTINFO; a field may hold 2 as well as yes (1) and
        /// no (0), so a test for PSM_FLAG_YES alone does not match PSM_FLAG_NOTIFY_ONLY.
        /// </summary>
        public enum PSM_FLAG
        {
            PSM_FLAG_YES = 1,
            PSM_FLAG_NO = 0,
            PSM_FLAG_NOTIFY_ONLY = 2
        }
        public enum PSM_CLEANING
        {
            PSM_MAINTENANCE_TYPE_NORMALCLEANING,
            PSM_MAINTENANCE_TYPE_POWERCLEANING
        }
        /// <summary>
        /// UNKNOWN is -1 and the rest count up from 0: SAME and its alias OK are 0, OLD is 1 and
        /// NEW is 2. A zero-initialized PSM_INFO_FIRMWAREVERSION therefore reads as SAME.
        /// </summary>
        public enum PSM_FIRMWARE_VERSION : int
        {
            PSM_FIRMWARE_VERSION_UNKNOWN = -1,
            PSM_FIRMWARE_VERSION_SAME,
            PSM_FIRMWARE_VERSION_OLD,
            PSM_FIRMWARE_VERSION_NEW,
            PSM_FIRMWARE_VERSION_OK = PSM_FIRMWARE_VERSION_SAME
        }

        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PSM_INFO_FIRMWAREVERSION
        {

            /// <summary>
            /// ByValTStr with SizeConst 32 reserves 32 UTF-16 characters (64 bytes) inline; the
            /// marshaller keeps at most 31 characters plus a terminating null and cuts longer text.
            /// </summary>
            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string FirmwareVersion;

            public PSM_FIRMWARE_VERSION VersionStatus;
        }
        /// <summary>
        /// Ids are not contiguous: 5, 6, 8 and 10 are not declared, and the error history and paper
        /// source ids start at 1000.
        /// </summary>
        public enum PSM_INFO_ID
        {
            PSM_INFO_ID_PRINTER = 0,                // PSM_INFO_PRINTER
            PSM_INFO_ID_FIRMWAREVERSION = 1,        // PSM_INFO_FIRMWAREVERSION
            PSM_INFO_ID_PAPER = 2,                  // PSM_INFO_PAPER
            PSM_INFO_ID_INKCARTRIDGE = 3,           // PSM_INFO_INKCARTRIDGE
            PSM_INFO_ID_MAINTENANCETANK = 4,        // PSM_INFO_MAINTENANCETANK
            PSM_INFO_ID_TOTALNUMBERPRINT = 7,       // PSM_INFO_TOTALNUMBERPRINT
            PSM_INFO_ID_PACK1 = 9,                  // PSM_INFO_PACK1
            PSM_INFO_ID_PRINTER_LIFE = 11,          // PSM_INFO_PRINTERLIFE
            PSM_INFO_ID_PACK2 = 12,                 // PSM_INFO_PACK2
            PSM_INFO_ID_ERROR_HISTORY_NORMAL = 1000,            // error history normal
            PSM_INFO_ID_ERROR_HISTORY_FATAL = 1001,             // error history fatal
            PSM_INFO_ID_ERROR_HISTORY_PAPERJAM = 1002,          // error history paper jam
            PSM_INFO_ID_PAPERSOURCE = 1010,						// paper source
            // Other names the callers use for the same ids.
            PSM_INFOID_PRINTER = PSM_INFO_ID_PRINTER, PSM_INFOID_FIRMWAREVERSION = PSM_INFO_ID_FIRMWAREVERSION,
            PSM_INFOID_TOTALNUMBERPRINT = PSM_INFO_ID_TOTALNUMBERPRINT, PSM_INFOID_PACK1 = PSM_INFO_ID_PACK1,
            /// <summary>
            /// PSM_INFO_ID_REPORT_LAST_PRINTING is 11, the same id as the printer life query.
            /// </summary>
            PSM_INFOID_PRINTERLIFE = PSM_INFO_ID_PRINTER_LIFE, PSM_INFO_ID_REPORT_LAST_PRINTING = PSM_INFO_ID_PRINTER_LIFE,
            PSM_INFO_ID_PAPERSOURCE_INFO = PSM_INFO_ID_PAPERSOURCE,

        }
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PSM_INFO_PRINTER
        {

            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string ModelName;

            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string SerialNumber;
        }
        /// <summary>
        /// Has no StructLayout attribute, but C# structs default to sequential layout, so this is a
        /// single 4-byte unsigned count.
        /// </summary>
        public struct PSM_INFO_TOTALNUMBERPRINT
        {

            public uint TotalNumberPrint;
        }
        // global define enum values
        public enum PSM_INITIALIZE_FLAG : ushort
        {
            PSM_INIT_STANDARD = 0,            // standard init
            PSM_INIT_PREPAREPRINT_NOZZLECHECK_OFF = 2, // preparePrint, no nozzle check
            PSM_INIT_PREPAREPRINT_NOZZLECHECK_ON = 4, // preparePrint, run nozzle check
            /// <summary>
            /// PSM_INIT_FINISH equals 0, the standard init, while PSM_INIT_NONE equals 2 (prepare
            /// print without nozzle check), not 0. This enum is ushort but
            /// PSM_INITIALIZECOMPLETEINFO.InitializeFlag is uint, so comparing them needs a cast.
            /// </summary>
            PSM_INIT_FINISH = PSM_INIT_STANDARD, PSM_INIT_NONE = PSM_INIT_PREPAREPRINT_NOZZLECHECK_OFF,
            PSM_INIT_NOZZLECHECK = PSM_INIT_PREPAREPRINT_NOZZLECHECK_ON,
        }
        /// <summary>
        /// Implicit values: OK is 0, NG is 1 and UNKNOWN is 2, so a zero-initialized result reads
        /// as OK.
        /// </summary>
        public enum PSM_NOZZLECHECK
        {
            PSM_NOZZLECHECK_OK = 0,       // Nozzle check's Result is OK
            PSM_NOZZLECHECK_NG,                  // Nozzle check's Result is NG
            PSM_NOZZLECHECK_UNKNOWN              // no execute nozzle check
        }
        /// <summary>
        /// Each value is the named width in whole millimetres: 3.5 inch × 25.4 = 88.9, rounded to
        /// 89; 6 inch gives 152.4, rounded to 152; and A4 is 210 mm wide.
        /// </summary>
        public enum PSM_PAPERWIDTH
        {
            PSM_PAPERWIDTH_0 = 0,
            PSM_PAPERWIDTH_3_5INCH = 89,
            PSM_PAPERWIDTH_4INCH = 102,
            PSM_PAPERWIDTH_5INCH = 127,
            PSM_PAPERWIDTH_6INCH = 152,
            PSM_PAPERWIDTH_8INCH = 203,
            PSM_PAPERWIDTH_A4 = 210
        }
        public struct PSM_PRINTERSTATUS
        {
            public PSM_STATUS Status;
        }
        /// <summary>
        /// Reserve is marshalled as exactly 32 inline bytes, and an array of another length makes
        /// marshalling throw, so assign new byte[32] before passing the struct to native code.
        /// </summary>
        public struct PSM_PRINTING_INFO
        {
            public IntPtr pPrinterHandle;
            public int nSDKTotal;
            public int nInSpooler;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }
        public enum PSM_PRINT_IMAGE_SOURCE : int
        {
            PSM_PRINT_IMAGE_SOURCE_FILE = 0,
            PSM_PRINT_IMAGE_SOURCE_STREAM
        }
        /// <summary>
        /// Fixed native size: (256 + 32 + 32 + 32) characters × 2 bytes = 704 bytes of text, plus
        /// 32 reserved bytes, 736 in all. The printer name keeps at most 255 characters and the
        /// other strings at most 31.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PSM_REGISTEREDPRINTER
        {

            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szPrinterName;


            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szModelName;


            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szSerialNo;


            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szUSBID;


            [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }
        /// <summary>
        /// Numbering starts at 1 and button A equals 1, so the default value 0 matches no member.
        /// </summary>
        public enum PSM_REPLY_BUTTON
        {
            PSM_REPLY_BUTTON_1 = 1,
            PSM_REPLY_BUTTON_2,
            PSM_REPLY_BUTTON_3,
            PSM_REPLY_BUTTON_4,
            PSM_REPLY_BUTTON_A = PSM_REPLY_BUTTON_1
        }
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PSM_SDKVERSIONINFO
        {

            /// <summary>
            /// Holds at most 15 characters of version text plus the terminating null.
            /// </summary>
            [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string SDKVersionInfo;
        }
        /// <summary>
        /// States reported by the SDK are 0 to 6 plus 100 for firmware update.
        /// </summary>
        public enum PSM_STATUS
        {
            PSM_STATUS_STANDBY = 0,         // stanby
            PSM_STATUS_PRINTING,               // printing
            PSM_STATUS_ERROR,                  // error 
            PSM_STATUS_OPERATING,              // maintenance or initialize. 
            PSM_STATUS_SLEEP,                  // sleep mode
            PSM_STATUS_OFFLINE,             	// off line
            PSM_STATUS_BUSY,                   // busy (multi lock)
            PSM_STATUS_FIRMUPDATE = 100,          // Firmware update progress.
            // Other names the callers use for the same states.
            PSM_STANDBY = PSM_STATUS_STANDBY, PSM_STS_IDLE = PSM_STATUS_STANDBY, PSM_STATUS_IDLE = PSM_STATUS_STANDBY,
            PSM_STATUS_ONLINE_READY = PSM_STATUS_STANDBY,
            PSM_PRINTING = PSM_STATUS_PRINTING, PSM_STS_PRINTING = PSM_STATUS_PRINTING, PSM_STATUS_PRINT = PSM_STATUS_PRINTING,
            PSM_STATUS_ONLINE_PRINTING = PSM_STATUS_PRINTING, PRINTING = PSM_STATUS_PRINTING,
            PSM_ERROR = PSM_STATUS_ERROR, PSM_STATUS_ERR = PSM_STATUS_ERROR, PSM_STS_ERROR = PSM_STATUS_ERROR,
            PSM_STATUS_ONLINE_ERROR = PSM_STATUS_ERROR,
            PSM_OPERATING = PSM_STATUS_OPERATING, PSM_STATUS_OPER = PSM_STATUS_OPERATING, PSM_STS_RESTRUCTURE = PSM_STATUS_OPERATING,
            PSM_STATUS_ONLINE_MAINTENANCE_REQUEST = PSM_STATUS_OPERATING, PSM_STATUS_CLEANING = PSM_STATUS_OPERATING,
            WARMING_UP = PSM_STATUS_OPERATING,
            PSM_SLEEPING = PSM_STATUS_SLEEP, PSM_STS_SLEEP_MODE = PSM_STATUS_SLEEP,
            PSM_OFFLINE = PSM_STATUS_OFFLINE, PSM_STS_OFFLINE = PSM_STATUS_OFFLINE, PSM_STATUS_NOT_USABLE = PSM_STATUS_OFFLINE,
            PSM_STATUS_ONLINE_NOT_USE_PSM = PSM_STATUS_OFFLINE, PSM_STATUS_STOP = PSM_STATUS_OFFLINE,
            /// <summary>
            /// PSM_STATUS_COMPLETED equals 6, the busy state, so a check for it is a check for
            /// busy, and GetPrinterResultStatus reports it as busy and not ready.
            /// </summary>
            PSM_BUSY = PSM_STATUS_BUSY, PSM_STS_BUSY = PSM_STATUS_BUSY, PSM_STATUS_COMPLETED = PSM_STATUS_BUSY,
            PSM_STATUS_ONLINE_PROHIBIT = PSM_STATUS_BUSY,
            PSM_FIRMWARE = PSM_STATUS_FIRMUPDATE, PSM_STATUS_FIRMUPD = PSM_STATUS_FIRMUPDATE, PSM_STATUS_FIRMWUP = PSM_STATUS_FIRMUPDATE,
            PSM_STATUS_ONLINE_UPDATE_FIRMWARE = PSM_STATUS_FIRMUPDATE,
            // States callers test that the SDK has no value for; it never reports these.
            PSM_PRT_NONMATCH_PAPERTYPE = -1, PSM_STATUS_PAUSE = -2, PSM_STATUS_PAUSE_COVER_OPEN = -3,
            /// <summary>
            /// Being negative, they collide with no reported state; GetPrinterResultStatus sends
            /// each of them to its unknown branch with isReady false.
            /// </summary>
            PSM_STATUS_PAUSE_INK_ERROR = -4, PSM_STATUS_ONLINE_URGENCY = -5, PSM_STATUS_COOLING = -6,
        }
    }
}
