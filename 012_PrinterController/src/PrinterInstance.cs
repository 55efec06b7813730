/*
 * Loads the native printer SDKs, opens and closes printers through them, and keeps a small lookup
 * of profile strings per printer model and media. Start is the entry point: it adds each SDK
 * folder that exists to the process Path, initialises the single-model SDK and the shared SDK
 * behind the other three model families, and records which families loaded in the instance flags.
 * Only after a successful load are the callback delegates built and held with GCHandles;
 * OpenPrinter then hands those static delegates to the SDK, so Start must run first.
 * EnumRegisteredPrinters and the finalizer also read the load flags to decide which SDKs to call.
 */
using D700D800Wrapper;
using D700D800Wrapper.Common;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using D700D800Wrapper.Define;
using D700 = D700D800Wrapper.D700;
using D800D1000D500 = D700D800Wrapper.D800D1000D500;
using D8001000 = D700D800Wrapper.Define.D8001000;
using GarveVex;
using BeltaLix.Data;
using System.Runtime.InteropServices;

namespace PrinterController
{
    public class PrinterInstance
    {

        /// <summary>
        /// Created in CreateCallbackObject and kept reachable by hMaintenceReturn; it is static, so
        /// it is shared by any code in this class.
        /// </summary>
        private static D8001000.PSM_MAINTENANCE_RETURN_AUTONOZZLECHECK MaintenceReturn;
        public static string SdkVersion;
        /// <summary>
        /// Load flags are written only by Start; they decide which SDKs EnumRegisteredPrinters
        /// queries and which ones the finalizer exits.
        /// </summary>
        private bool PSMSDKloaded_SLD700 { get; set; }
        private bool PSMSDKloaded_SLD800 { get; set; }
        private bool PSMSDKloaded_SLD1000 { get; set; }

        private bool PSMSDKloaded_SLD500 { get; set; }

        private static PrinterInstance _Instance = null;

        /// <summary>
        /// Lazily creates the single instance on first access; the constructor is private, so this
        /// property is the only way to obtain one.
        /// </summary>
        public static PrinterInstance Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new PrinterInstance();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Holds at most one entry per (model, media) pair, because AddProfile updates an existing
        /// match instead of adding a second one.
        /// </summary>
        List<ProfileLookup> PrinterProfiles = new List<ProfileLookup>();

        private PrinterInstance()
        {

        }

        ~PrinterInstance()
        {
            // One PSM_InitInstanceEx serves D800, D1000 and D500, so it is exited once.
            if (PSMSDKloaded_SLD1000 || PSMSDKloaded_SLD500 || PSMSDKloaded_SLD800) PSMSDKLib.PSM_ExitInstance();
            // The single-model SDK has its own instance, separate from the shared one, so it is
            // exited on its own flag.
            if (PSMSDKloaded_SLD700) D700.PSM_SDKD700.PSM_ExitInstance();

            // Handles exist only when Start loaded at least one SDK, since CreateCallbackObject
            // runs under the same condition; they are released after the SDKs are told to exit.
            if (PSMSDKloaded_SLD700 || PSMSDKloaded_SLD800 || PSMSDKloaded_SLD1000 || PSMSDKloaded_SLD500)
            {
                FreeHandle();
            }

        }


        /// <summary>
        /// Returns null both when no entry matches and when an entry exists whose Profile was never
        /// set.
        /// </summary>
        public string GetProfile(PrinterModelEnum printerModelEnum, int media)
        {
            var profile = PrinterProfiles.FirstOrDefault(p => p.PrinterModel == printerModelEnum && p.Media == media);
            return profile?.Profile;
        }

        /// <summary>
        /// Upserts by (model, media). A null profile still creates the entry but never overwrites a
        /// stored value: AddProfile(m, 2, "A") then AddProfile(m, 2, null) leaves "A" in place.
        /// </summary>
        public void AddProfile(PrinterModelEnum printerModelEnum, int media, string profile)
        {
            var profileLookup = PrinterProfiles.FirstOrDefault(p => p.PrinterModel == printerModelEnum && p.Media == media);
            if (profileLookup == null)
            {
                profileLookup = new ProfileLookup();
                profileLookup.Media = media;
                profileLookup.PrinterModel = printerModelEnum;
                PrinterProfiles.Add(profileLookup);
            }

            if (profile != null)
            {
                profileLookup.Profile = profile;
            }
        }

        public bool Start()
        {
            // The process bitness, not the OS bitness, picks x64 or x86 folders, because a process
            // can only load native libraries that match its own bitness.
            bool Is64Bit = Environment.Is64BitProcess;
            string sProgramFilesDirX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            // All four folders are probed before any SDK call, so any dependent library shared
            // between folders is already reachable.
            // Off Windows there are no SDK folders; the SDK libraries (<name>.so) sit beside the
            // application, where the native loader finds them.
            bool besideApp = !OperatingSystem.IsWindows();
            // The directory probe sits on the left of each ||, so it runs and appends to Path even
            // off Windows, where besideApp then forces the flag to true.
            var inst700 = SetD700DLLPath(Is64Bit, sProgramFilesDirX86) || besideApp;
            var inst800 = SetD800DLLPath(Is64Bit, sProgramFilesDirX86) || besideApp;
            var inst1000 = SetD1000DLLPath(Is64Bit, sProgramFilesDirX86) || besideApp;
            var inst500 = SetD500DLLPath(Is64Bit, sProgramFilesDirX86) || besideApp;

            // D700 Initialize SDK (PRE-Initialization)
            if (inst700)
            {
                // A failing native call, such as a library that cannot be found, throws here; the
                // catch treats that the same as an init error, so the SDK counts as not loaded.
                try
                {
                    if (D700.PSM_SDKD700.PSM_InitInstance() == PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE)
                    {
                        PSMSDKloaded_SLD700 = true;
                    }
                    else
                    {
                        PSMSDKloaded_SLD700 = false;
                    }
                }
                catch
                {
                    PSMSDKloaded_SLD700 = false;
                }
            }

            // One shared init covers the three families, so it runs once if any of their folders
            // was found.
            if (inst1000 || inst500 || inst800)
            {
                // D800 Initialize SDK (PRE-Initialization)
                var initParam = new D8001000.PSM_SDKINSTANCEINFO();
                // The version string is passed to the SDK exactly as written; no printer-changed
                // callback and no extra function bits are requested.
                initParam.SDKVersion = "2.0.7.0";
                initParam.pNotifyPrinterChanged = null;
                initParam.FunctionBit = 0;
                initParam.Reserve = null;
                try
                {
                    // On success only the families whose folder was found, or all three off
                    // Windows, are marked loaded; an error code or an exception clears all three.
                    if (PSMSDKLib.PSM_InitInstanceEx(ref initParam) == PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE)
                    {
                        if (inst1000) PSMSDKloaded_SLD1000 = true;
                        if (inst500) PSMSDKloaded_SLD500 = true;
                        if (inst800) PSMSDKloaded_SLD800 = true;

                    }
                    else
                    {
                        PSMSDKloaded_SLD1000 = false;
                        PSMSDKloaded_SLD500 = false;
                        PSMSDKloaded_SLD800 = false;
                    }
                }
                catch
                {
                    PSMSDKloaded_SLD1000 = false;
                    PSMSDKloaded_SLD500 = false;
                    PSMSDKloaded_SLD800 = false;
                }
            }


            if (PSMSDKloaded_SLD700 || PSMSDKloaded_SLD800 || PSMSDKloaded_SLD1000 || PSMSDKloaded_SLD500)
            {
                // Delegates and GCHandles are created only after an SDK is up; OpenPrinter passes
                // these static delegates, so they are null until this runs.
                CreateCallbackObject();
            }

            // Returns true when at least one family loaded, even if others failed.
            return PSMSDKloaded_SLD700 || PSMSDKloaded_SLD800 || PSMSDKloaded_SLD1000 || PSMSDKloaded_SLD500;

        }

        // Create callback object
        private static PSMSDKEvents.PSM_NOTIFYEVENT NotifyEventD700 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION NotifyPrintCompleteD700 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION NotifyMaintenanceCompleteD700 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION NotifyInitializeCompleteD700 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX NotifyPrintCompleteExD700 { get; set; }

        private static PSMSDKEvents.PSM_NOTIFYEVENT NotifyEventD800 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION NotifyPrintCompleteD800 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION NotifyMaintenanceCompleteD800 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION NotifyInitializeCompleteD800 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX NotifyPrintCompleteExD800 { get; set; }

        private static PSMSDKEvents.PSM_NOTIFYEVENT NotifyEventD1000 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION NotifyPrintCompleteD1000 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION NotifyMaintenanceCompleteD1000 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION NotifyInitializeCompleteD1000 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX NotifyPrintCompleteExD1000 { get; set; }

        private static PSMSDKEvents.PSM_NOTIFYEVENT NotifyEventD500 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION NotifyPrintCompleteD500 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION NotifyMaintenanceCompleteD500 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION NotifyInitializeCompleteD500 { get; set; }
        private static PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX NotifyPrintCompleteExD500 { get; set; }


        /// <summary>
        /// Handed to SldPrintController.fnCallbackPrintdraw and given a GCHandle, but it is never
        /// assigned in this class.
        /// </summary>
        private static PSMSDKEvents.PSM_OPTIONAL_PRINT_DRAW NotifyPrintDraw { get; set; }

        /// <summary>
        /// Builds one delegate set per model family, each routed to the matching static handler on
        /// SldPrintController, and stores them in static properties so the delegates stay reachable
        /// while native code may still call them.
        /// </summary>
        private void CreateCallbackObject()
        {

            NotifyEventD700 = new PSMSDKEvents.PSM_NOTIFYEVENT(SldPrintController.OnPSM_NOTIFYEVENTD700);
            NotifyPrintCompleteD700 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIOND700);
            NotifyMaintenanceCompleteD700 = new PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION(SldPrintController.OnPSM_NOTIFYMAINTENANCECOMPLETIOND700);
            NotifyInitializeCompleteD700 = new PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION(SldPrintController.OnPSM_NOTIFYINITIALIZECOMPLETIOND700);
            NotifyPrintCompleteExD700 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIONEXD700);


            NotifyEventD800 = new PSMSDKEvents.PSM_NOTIFYEVENT(SldPrintController.OnPSM_NOTIFYEVENTD800);
            NotifyPrintCompleteD800 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIOND800);
            NotifyMaintenanceCompleteD800 = new PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION(SldPrintController.OnPSM_NOTIFYMAINTENANCECOMPLETIOND800);
            NotifyInitializeCompleteD800 = new PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION(SldPrintController.OnPSM_NOTIFYINITIALIZECOMPLETIOND800);
            NotifyPrintCompleteExD800 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIONEXD800);

            NotifyEventD1000 = new PSMSDKEvents.PSM_NOTIFYEVENT(SldPrintController.OnPSM_NOTIFYEVENTD1000);
            NotifyPrintCompleteD1000 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIOND1000);
            NotifyMaintenanceCompleteD1000 = new PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION(SldPrintController.OnPSM_NOTIFYMAINTENANCECOMPLETIOND1000);
            NotifyInitializeCompleteD1000 = new PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION(SldPrintController.OnPSM_NOTIFYINITIALIZECOMPLETIOND1000);
            NotifyPrintCompleteExD1000 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIONEXD1000);


            NotifyEventD500 = new PSMSDKEvents.PSM_NOTIFYEVENT(SldPrintController.OnPSM_NOTIFYEVENTD500);
            NotifyPrintCompleteD500 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIOND500);
            NotifyMaintenanceCompleteD500 = new PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION(SldPrintController.OnPSM_NOTIFYMAINTENANCECOMPLETIOND500);
            NotifyInitializeCompleteD500 = new PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION(SldPrintController.OnPSM_NOTIFYINITIALIZECOMPLETIOND500);
            NotifyPrintCompleteExD500 = new PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX(SldPrintController.OnPSM_NOTIFYPRINTCOMPLETIONEXD500);


            // A fresh structure is created on every call, replacing any earlier one.
            MaintenceReturn = new D8001000.PSM_MAINTENANCE_RETURN_AUTONOZZLECHECK();


            // The extended print-completion delegates are not passed to PSM_OpenPrinter here; they
            // are published on SldPrintController fields for code there to use.
            SldPrintController.printExCompleteD700 = NotifyPrintCompleteExD700;
            SldPrintController.printExCompleteD800 = NotifyPrintCompleteExD800;
            SldPrintController.printExCompleteD1000 = NotifyPrintCompleteExD1000;
            SldPrintController.printExCompleteD500 = NotifyPrintCompleteExD500;
            SldPrintController.fnCallbackPrintdraw = NotifyPrintDraw;


            // Runs last, so every delegate it wraps has already been created.
            AllocHandle();
        }

        /// <summary>
        /// Normal GCHandles keep the delegates from being collected; FreeHandle releases the same
        /// set that AllocHandle allocates.
        /// </summary>
        private GCHandle hNotifyEventD700 { get; set; }
        private GCHandle hNotifyPrintCompleteD700 { get; set; }
        private GCHandle hNotifyMaintenanceCompleteD700 { get; set; }
        private GCHandle hNotifyInitializeCompleteD700 { get; set; }
        private GCHandle hNotifyPrintCompleteExD700 { get; set; }


        private GCHandle hNotifyEventD800 { get; set; }
        private GCHandle hNotifyPrintCompleteD800 { get; set; }
        private GCHandle hNotifyMaintenanceCompleteD800 { get; set; }
        private GCHandle hNotifyInitializeCompleteD800 { get; set; }
        private GCHandle hNotifyPrintCompleteExD800 { get; set; }

        private GCHandle hNotifyEventD1000 { get; set; }
        private GCHandle hNotifyPrintCompleteD1000 { get; set; }
        private GCHandle hNotifyMaintenanceCompleteD1000 { get; set; }
        private GCHandle hNotifyInitializeCompleteD1000 { get; set; }
        private GCHandle hNotifyPrintCompleteExD1000 { get; set; }


        private GCHandle hNotifyPrintDraw { get; set; }

        private GCHandle hMaintenceReturn { get; set; }

        /// <summary>
        /// Must run after the delegates are assigned; GCHandle.Alloc captures the object held at
        /// that moment, so a later reassignment of a property is not covered by its handle.
        /// </summary>
        private void AllocHandle()
        {
            hNotifyEventD700 = GCHandle.Alloc(NotifyEventD700);
            hNotifyPrintCompleteD700 = GCHandle.Alloc(NotifyPrintCompleteD700);
            hNotifyMaintenanceCompleteD700 = GCHandle.Alloc(NotifyMaintenanceCompleteD700);
            hNotifyInitializeCompleteD700 = GCHandle.Alloc(NotifyInitializeCompleteD700);
            hNotifyPrintCompleteExD700 = GCHandle.Alloc(NotifyPrintCompleteExD700);

            hNotifyEventD800 = GCHandle.Alloc(NotifyEventD800);
            hNotifyPrintCompleteD800 = GCHandle.Alloc(NotifyPrintCompleteD800);
            hNotifyMaintenanceCompleteD800 = GCHandle.Alloc(NotifyMaintenanceCompleteD800);
            hNotifyInitializeCompleteD800 = GCHandle.Alloc(NotifyInitializeCompleteD800);
            hNotifyPrintCompleteExD800 = GCHandle.Alloc(NotifyPrintCompleteExD800);

            hNotifyEventD1000 = GCHandle.Alloc(NotifyEventD1000);
            hNotifyPrintCompleteD1000 = GCHandle.Alloc(NotifyPrintCompleteD1000);
            hNotifyMaintenanceCompleteD1000 = GCHandle.Alloc(NotifyMaintenanceCompleteD1000);
            hNotifyInitializeCompleteD1000 = GCHandle.Alloc(NotifyInitializeCompleteD1000);
            hNotifyPrintCompleteExD1000 = GCHandle.Alloc(NotifyPrintCompleteExD1000);

            hNotifyPrintDraw = GCHandle.Alloc(NotifyPrintDraw);
            hMaintenceReturn = GCHandle.Alloc(MaintenceReturn);
        }

        /// <summary>
        /// Releases exactly the handles allocated in AllocHandle; it is reached only from the
        /// finalizer, after the SDKs have been exited.
        /// </summary>
        private void FreeHandle()
        {
            hNotifyEventD700.Free();
            hNotifyPrintCompleteD700.Free();
            hNotifyMaintenanceCompleteD700.Free();
            hNotifyInitializeCompleteD700.Free();
            hNotifyPrintCompleteExD700.Free();

            hNotifyEventD800.Free();
            hNotifyPrintCompleteD800.Free();
            hNotifyMaintenanceCompleteD800.Free();
            hNotifyInitializeCompleteD800.Free();
            hNotifyPrintCompleteExD800.Free();

            hNotifyEventD1000.Free();
            hNotifyPrintCompleteD1000.Free();
            hNotifyMaintenanceCompleteD1000.Free();
            hNotifyInitializeCompleteD1000.Free();
            hNotifyPrintCompleteExD1000.Free();

            hMaintenceReturn.Free();

            hNotifyPrintDraw.Free();
        }

        
        /// <summary>
        /// Picks the x64 or x86 SDK folder to match the running process, because a process can only
        /// load native libraries of its own bitness. For example, a 64-bit process checks
        /// "&lt;ProgramFilesX86&gt;\MIVOLIX\SL-D700\x64\".
        /// </summary>
        private static bool SetD700DLLPath(bool Is64Bit, string path)
        {
            // The relative folder begins and ends with a backslash, so appending it to the Program
            // Files (x86) path gives a full directory path.
            string sSDKDLLPath = Is64Bit ? sDLLPathforSLD700_64bit :
                                        sDLLPathforSLD700_32bit;

            // Setting DLL path
            sSDKDLLPath = path + @sSDKDLLPath;
            // Only a folder that exists is added; adding it to the process Path lets the native
            // loader find the SDK library and the libraries it depends on.
            if (Directory.Exists(sSDKDLLPath))
            {
                // Set environmental variable (DLL path)
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("Path") + ";" + sSDKDLLPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same steps as SetD700DLLPath, with the folder for this model series.
        /// </summary>
        private static bool SetD800DLLPath(bool Is64Bit, string path)
        {
            // The @ prefix on the variable name is a verbatim identifier and does not change the
            // value.
            string sSDKDLLPath = Is64Bit ? sDLLPathforSLD800_64bit :
                                        sDLLPathforSLD800_32bit;

            // Setting DLL path
            sSDKDLLPath = path + @sSDKDLLPath;
            // Appending with a ';' separator changes only this process's environment, and each
            // call to Start appends again.
            if (Directory.Exists(sSDKDLLPath))
            {
                // Set environmental variable (DLL path)
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("Path") + ";" + sSDKDLLPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same steps as SetD700DLLPath, with the folder for this model series.
        /// </summary>
        private static bool SetD1000DLLPath(bool Is64Bit, string path)
        {
            string sSDKDLLPath = Is64Bit ? sDLLPathforSLD1000_64bit :
                                    sDLLPathforSLD1000_32bit;

            // Setting DLL path
            sSDKDLLPath = path + @sSDKDLLPath;
            // A missing folder returns false, so on Windows this family is skipped in Start.
            if (Directory.Exists(sSDKDLLPath))
            {
                // Set environmental variable (DLL path)
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("Path") + ";" + sSDKDLLPath);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same steps as SetD700DLLPath, with the folder for this model series.
        /// </summary>
        private static bool SetD500DLLPath(bool Is64Bit, string path)
        {
            string sSDKDLLPath = Is64Bit ? sDLLPathforSLD500_64bit :
                        sDLLPathforSLD500_32bit;

            // Setting DLL path
            sSDKDLLPath = path + @sSDKDLLPath;
            // An existing folder returns true and marks the family for the shared SDK init.
            if (Directory.Exists(sSDKDLLPath))
            {
                // Set environmental variable (DLL path)
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("Path") + ";" + sSDKDLLPath);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Each path is relative to the Program Files (x86) folder, with one x64 and one x86
        /// variant per model family.
        /// </summary>
        private static readonly string sDLLPathforSLD700_64bit = @"\MIVOLIX\SL-D700\x64\";
        private static readonly string sDLLPathforSLD700_32bit = @"\MIVOLIX\SL-D700\x86\";
        private static readonly string sDLLPathforSLD800_64bit = @"\mivolix\SL-D800 Series\x64\";
        private static readonly string sDLLPathforSLD800_32bit = @"\mivolix\SL-D800 Series\x86\";
        private static readonly string sDLLPathforSLD1000_64bit = @"\mivolix\SL-D1000 Series\x64\";
        private static readonly string sDLLPathforSLD1000_32bit = @"\mivolix\SL-D1000 Series\x86\";

        private static readonly string sDLLPathforSLD500_64bit = @"\mivolix\SL-D500 Series\x64\";
        private static readonly string sDLLPathforSLD500_32bit = @"\mivolix\SL-D500 Series\x86\";


        /// <summary>
        /// Turns an SDK result code into a user-facing message; PSMERROR_NONE gives null, so a
        /// caller can treat null as success.
        /// </summary>
        public static string GetError(PSMSDKCommonDefines.PSMERROR success)
        {
            switch (success)
            {
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_PRINT_SEQUENCE:
                    return "Print Sequence error.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_INVALID_PRINTER:
                    return "Invalid printer.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_NOT_READY:
                    return "The function failed to prepare the print.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_BUSY:
                    return "The printer is busy.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_NO_BADNOZZLE_DATA:
                    return "The initialization does not start.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_MNT_EXEC:
                    return "Maintenance or initializing process is still running.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_INVALID_SETTING:
                    return "Not all required parameters have been set or invalid parameters are set";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_INVALID_PRINTER_STATUS:
                    return "The initialization cannot perform because it is not permitted at the current printer status";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_NO_RESPONSE:
                    return "The printer is off line or power off.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_PRINT_EXEC:
                    return "The initialization cannot perform because of print job(s) in the print queue.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_REJECT:
                    return "The request is rejected because the printer is busy.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_TOOL:
                    return "The request is rejected because the maintenance tool is running.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_ERR_CLEAR:
                    return "The error could not be reset.";
                case PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE:
                    return null;
                // Any code not listed, including ones the SDK may add later, falls through to a
                // generic message.
                default:
                    return "Unknown error";
            }
        }

        /// <summary>
        /// Maps each printer status value to display text; unlisted values give "Unknown status".
        /// </summary>
        public static string GetStatus(PSMSDKCommonDefines.PSM_STATUS success)
        {
            switch (success)
            {
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_STANDBY:
                    return "Standby";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_BUSY:
                    return "Busy.";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ERR:
                    return "Error.";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_FIRMUPD:
                    return "Firmware updating";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_OFFLINE:
                    return "The printer is offline.";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_OPER:
                    return "The printer is operating.";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_PRINTING:
                    return "The printer is printing.";
                case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_SLEEP:
                    return "The printer is sleeping";
                default:
                    return "Unknown status";
            }
        }

        /// <summary>
        /// Picks the delegate set and SDK by model: SLD700 uses the single-model SDK, SLD800 and
        /// SLD500 use the shared one with their own delegates, and every other model falls to the
        /// D1000 delegates.
        /// </summary>
        public static (IntPtr printerHandle, string errorMessage) OpenPrinter(string printerName, PrinterModelEnum modelEnum)
        {
            // The handle starts as IntPtr.Zero and holds whatever the SDK writes through the ref
            // argument, so the returned error text must be checked along with it.
            IntPtr hPrinter = IntPtr.Zero;
            if (modelEnum == PrinterModelEnum.SLD700)
            {
                var rc = D700.PSM_SDKD700.PSM_OpenPrinter(printerName, ref hPrinter, NotifyEventD700, NotifyPrintCompleteD700, NotifyMaintenanceCompleteD700, NotifyInitializeCompleteD700);
                return (hPrinter, StatusHelper.GetError(rc));
            }
            else if (modelEnum == PrinterModelEnum.SLD800)
            {
                var rc = PSMSDKLib.PSM_OpenPrinter(printerName, ref hPrinter, NotifyEventD800, NotifyPrintCompleteD800, NotifyMaintenanceCompleteD800, NotifyInitializeCompleteD800);
                return (hPrinter, StatusHelper.GetError(rc));
            }
            else if (modelEnum == PrinterModelEnum.SLD500)
            {
                var rc = PSMSDKLib.PSM_OpenPrinter(printerName, ref hPrinter, NotifyEventD500, NotifyPrintCompleteD500, NotifyMaintenanceCompleteD500, NotifyInitializeCompleteD500);
                return (hPrinter, StatusHelper.GetError(rc));
            }
            else
            {
                var rc = PSMSDKLib.PSM_OpenPrinter(printerName, ref hPrinter, NotifyEventD1000, NotifyPrintCompleteD1000, NotifyMaintenanceCompleteD1000, NotifyInitializeCompleteD1000);
                return (hPrinter, StatusHelper.GetError(rc));
            }
        }

        /// <summary>
        /// Only the D700 model goes to the single-model SDK; every other model is closed through
        /// the shared SDK.
        /// </summary>
        public static string ClosePrinter(IntPtr printerHandle, PrinterModelEnum modelEnum)
        {
            if (modelEnum == PrinterModelEnum.D700)
            {
                var rc = D700.PSM_SDKD700.PSM_ClosePrinter(printerHandle);
                return StatusHelper.GetError(rc);
            }
            else if (modelEnum == PrinterModelEnum.D800)
            {
                var rc = PSMSDKLib.PSM_ClosePrinter(printerHandle);
                return StatusHelper.GetError(rc);
            }
            else
            {
                var rc = PSMSDKLib.PSM_ClosePrinter(printerHandle);
                return StatusHelper.GetError(rc);
            }

        }



        /// <summary>
        /// Copies only the model name, printer name, serial number and USB ID into a new struct;
        /// other fields keep their defaults. Entries without a USB ID or with a name already in the
        /// list are skipped.
        /// </summary>
        private void GetPrinter(List<PSMSDKCommonDefines.PSM_REGISTEREDPRINTER> printerList, PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] registeredPrinters)
        {
            foreach (var psmRegisteredprinter in registeredPrinters)
            {
                if (!string.IsNullOrEmpty(psmRegisteredprinter.szUSBID)
                   && !printerList.Any(p => p.szPrinterName == psmRegisteredprinter.szPrinterName))
                {

                    var reg = new PSMSDKCommonDefines.PSM_REGISTEREDPRINTER();
                    reg.szModelName = psmRegisteredprinter.szModelName;
                    reg.szPrinterName = psmRegisteredprinter.szPrinterName;
                    reg.szSerialNo = psmRegisteredprinter.szSerialNo;
                    reg.szUSBID = psmRegisteredprinter.szUSBID;
                    printerList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Returns the registered printers of every loaded SDK, with the single-model SDK first, so
        /// on a name clash its entry is the one kept.
        /// </summary>
        public List<D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER> EnumRegisteredPrinters()
        {
            List<D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER> printerList = new List<D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER>();
            // Starts at zero; the first call with a null buffer writes the required byte size into
            // it.
            IntPtr cbLocalBuffer = new IntPtr();
            uint cbSize = 0;
            if (PSMSDKloaded_SLD700)
            {
                // Get the size of the printer list
                if (D700.PSM_SDKD700.PSM_EnumRegisteredPrinters(null, cbSize, ref cbLocalBuffer) ==
                    PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE)
                {
                    // The byte size arrives inside the IntPtr. If it is 1200 and one struct
                    // marshals to 400 bytes, count is 3.
                    cbSize = (uint)cbLocalBuffer;

                    int count = (int)(cbSize /
                          (uint)Marshal.SizeOf(typeof(D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER)));

                    D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] registeredPrinters =
                        new D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[count];

                    if (D700.PSM_SDKD700.PSM_EnumRegisteredPrinters(registeredPrinters, cbSize, ref cbLocalBuffer) ==
                        D700D800Wrapper.Common.PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE)
                    {
                        // Entries without a USB ID are dropped, and a name already in the list is
                        // not added twice.
                        foreach (var registeredprinter in registeredPrinters)
                        {
                            if (!string.IsNullOrEmpty(registeredprinter.szUSBID)
                            && !printerList.Any(p => p.szPrinterName == registeredprinter.szPrinterName))

                            {
                                printerList.Add(registeredprinter);
                            }
                        }
                    }
                }
            }

            // The same two-step size query is repeated for the shared SDK, reusing the size
            // variables.
            if (PSMSDKloaded_SLD500 || PSMSDKloaded_SLD1000 || PSMSDKloaded_SLD800)
            {
                // Get the size of the printer list
                cbSize = 0;
                if (D800D1000D500.PSMSDKLib.PSM_EnumRegisteredPrinters(null, cbSize, ref cbLocalBuffer) !=
                    D700D800Wrapper.Common.PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE)
                {
                    // A failed size query returns whatever the single-model SDK already added.
                    return printerList;
                }

                cbSize = (uint)cbLocalBuffer;

                int count = (int)(cbSize /
                      (uint)Marshal.SizeOf(typeof(D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER)));

                D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] registeredPrinters =
                    new D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[count];

                // Get the printer list
                if (D800D1000D500.PSMSDKLib.PSM_EnumRegisteredPrinters(registeredPrinters, cbSize, ref cbLocalBuffer) !=
                    D700D800Wrapper.Common.PSMSDKCommonDefines.PSMERROR.PSMERROR_NONE)
                {
                    // A failed list call likewise returns the entries collected so far.
                    return printerList;
                }

                foreach (var registeredprinter in registeredPrinters)
                {
                    // Only the name is checked here, so entries without a USB ID are kept for
                    // these families.
                    if (!printerList.Any(p => p.szPrinterName == registeredprinter.szPrinterName))
                    {
                        printerList.Add(registeredprinter);
                    }
                }
            }

            return printerList;
        }

        /// <summary>
        /// One entry of the profile lookup, matched on PrinterModel and Media; Profile stays null
        /// until AddProfile receives a non-null value.
        /// </summary>
        private class ProfileLookup
        {
            public PrinterModelEnum PrinterModel;

            public int Media;

            public string Profile;
        }

    }


}
