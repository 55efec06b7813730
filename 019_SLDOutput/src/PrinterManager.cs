/*
 * Keeps one print controller per printer name in SldPrintController.PrintControllerList, and every
 * lookup and change of it goes through Lock. Opening a printer calls the SDK with a 10-second
 * limit, subscribes a handler to the controller's events and registers it. That handler forwards
 * SDK printer events to SldEventManager together with the kiosk path for the printer. Closing runs
 * through every registered controller on a background task that the caller waits on for a limited
 * time.
 */
using D700D800Wrapper.Common;
using GarveVex;
using PrinterController;
using BeltaLix.Data;
using BeltaLix.OrderStatus;
using SLDStatus;
using System;
using System.Linq;
using System.Threading.Tasks;
using SLDOutput.Event;

namespace SLDOutput;

public static class PrinterManager
{
    private static readonly object Lock = new ();
    private static readonly object eventLock = new ();

    /// <summary>
    /// Returns the registered controller when there is one; otherwise opens the printer, registers
    /// it and returns it, or returns null when the SDK reports a message.
    /// </summary>
    public static ISldPrintController? OpenAddSldPrintController(string printerName,
                                                                  string printerLetter,
                                                                  PrinterModelEnum printerModelEnum,
                                                                  bool nozzleCheck)
    {
        lock (Lock)
        {
            if (SldPrintController.PrintControllerList.TryGetValue(printerName, out var controller))
            {
                return controller;
            }
      
            (IntPtr printerHandle, string message) res;
            var task = Task.Run(() => PrinterInstance.OpenPrinter(printerName, printerModelEnum));
            // The lock is held during the wait, so other callers can block for up to 10 seconds; a
            // timeout throws instead of returning null.
            if (task.Wait(TimeSpan.FromSeconds(10)))
            {
                res = task.Result;
            }else{
                throw new Exception("Open Timed out");
            }
            if (string.IsNullOrEmpty(res.message) == false)
            {
                MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Error, "Cannot open " + printerName + ": " + res.message);
                return null;
            }

            ISldPrintController printController = new SldPrintController(new (printerName, printerLetter, res.printerHandle,
                                                                             printerModelEnum));
            // Both event kinds, including the D700 one, go to the same handler.
            printController.NotifyEvent += SldPrintController_NotifyEvent;
            printController.NotifyEventD700 += SldPrintController_NotifyEvent;
            printController.NozzleCheck = nozzleCheck;

            // The check above and this add run under the lock, so a printer is opened and added once.
            SldPrintController.PrintControllerList.Add(printerName, (SldPrintController)printController);
            return printController;
        }
    }

    /// <summary>
    /// Throws instead of returning null when the name is not registered.
    /// </summary>
    public static ISldPrintController? GetPrintController(string printerName)
    {
        lock (Lock)
        {
            if (SldPrintController.PrintControllerList.TryGetValue(printerName, out var printController))
            {
                return printController;
            }

            throw new Exception("Printer not found");
        }
    }
    /// <summary>
    /// Returns true only if every printer closed within the timeout in milliseconds without an
    /// exception escaping; after a timeout the close keeps running in the background.
    /// </summary>
    public static bool ClosePrinters(int timeout = 10000)
    {
        try
        {
            var task = Task.Run(CloseAllPrinters);
            var timeoutTask = Task.Delay(timeout);
            Task.WaitAny(task, timeoutTask);
            // Check if the task completed successfully
            return task.IsCompletedSuccessfully;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Copies the SDK event fields, together with the printer model, into an EventInfo.
    /// </summary>
    private static EventInfo GetEventInfo(PSMSDKEvents.PSM_EVENTINFO inNotifyInfo,
                                          PrinterModelEnum modelEnum)
    {
        {
            return new EventInfo(inNotifyInfo.PrinterHandle, modelEnum, inNotifyInfo.EventCode, inNotifyInfo.FatalErrorCode,
                inNotifyInfo.EventTime,
                inNotifyInfo.IsEventOccurred, inNotifyInfo.IsResetRequired, inNotifyInfo.EventParameter);
        }
    }
    private static void SldPrintController_NotifyEvent(PSMSDKEvents.PSM_EVENTINFO notifyEventArgs,
                                                       PrinterModelEnum modelEnum)
    {
        // The kiosk path is looked up from the printer handle and model in the event.
        var path = PrintingOrdersManage.GetKioskPath(notifyEventArgs.PrinterHandle, modelEnum);
        // This runs on the SDK's callback thread, where an exception escaping into the SDK ends the program.
        try
        {
            SldEventManager.NotifyEvent(GetEventInfo(notifyEventArgs, modelEnum), path);
        }
        catch (Exception ex)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Error, $"Printer event {notifyEventArgs.EventCode}: {ex.Message}");
        }
    }

    /// <summary>
    /// Closes every registered printer from a snapshot of the list and ignores each failure so the
    /// remaining printers still close; the entries stay registered.
    /// </summary>
    private static void CloseAllPrinters()
    {
        lock (Lock)
        {
            if (!SldPrintController.PrintControllerList.Any())
            {
                return;
            }
            var keys = SldPrintController.PrintControllerList.ToList();
            foreach (var keyValuePair in keys)
            {
                var printController = keyValuePair.Value;
                try
                {
                    printController.ClosePrinter();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
    }
}
