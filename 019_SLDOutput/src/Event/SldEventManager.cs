/*
 * Turns printer event notifications into handling shown to the operator. NotifyEvent matches an
 * event to a printer in SldPrintController.OpenPrinterList and enqueues it with EventQueueManager.
 * It then drains the queue one item per pass under EventLock, pausing two seconds between passes.
 * With no EventServer, each occurring event opens an ErrorWindow on its own STA thread and is
 * recorded in ClickEvents. Closing that window looks the record up to call
 * SldPrintController.ResetEx. With an EventServer, events are instead deduplicated in
 * ErrorServerEvents by printer and event code.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Threading;
using D700D800Wrapper.Common;
using GarveVex;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.OrderStatus;
using BeltaLix.Status;

// ReSharper disable LoopCanBePartlyConvertedToQuery

namespace SLDOutput.Event;

public static class SldEventManager
{
    #region Fields

    /// <summary>
    /// Selects the drain path: null or empty uses error windows, anything else uses the server
    /// list.
    /// </summary>
    private static string? EventServer = null;
    /// <summary>
    /// Events awaiting a button reply, keyed by the Guid given to the ErrorWindow on the window
    /// path or by the event Id on the server path.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, EventArg> ClickEvents = new ();
    /// <summary>
    /// Windows are added on Loaded and removed on Closed from each window's own thread, and are
    /// searched during processing. Every access takes EventLock.
    /// </summary>
    private static readonly List<ErrorWindow> ErrorWindows = new ();
    private static readonly List<EventArg> ErrorServerEvents = new ();
    private static readonly object EventLock = new ();

    #endregion

    #region Public Methods

    /// <summary>
    /// Drops events whose handle and model match no open printer, or whose printer has no
    /// RalrenoCode; otherwise queues the event and drains the queue on the calling thread.
    /// </summary>
    public static void NotifyEvent(EventInfo eventinfo, string kioskPath)
    {
        var handle = eventinfo.PrinterHandle;
        // When nothing matches, FirstOrDefault yields a default pair whose Key is null, and the
        // next check treats that as no printer.
        var printerStatusSelection = SldPrintController.OpenPrinterList.FirstOrDefault(p =>
            p.Value.Handle == handle && p.Value.PrinterModelEnum == eventinfo.ModelEnum);

        if (string.IsNullOrWhiteSpace(printerStatusSelection.Key))
        {
            return;
        }

        if (printerStatusSelection.Value.RalrenoCode == null)
        {
            return;
        }

        var printerName = printerStatusSelection.Value.Name;

        var eventArg = new EventArg(Guid.NewGuid(), eventinfo, printerName, eventinfo.ModelEnum, kioskPath);
        EventQueueManager.Add2Queue(eventArg);
        EventClass.AddEvent(eventArg);

        // Runs synchronously, so the caller is held for at least one two-second pause.
        ProcessEvents();
    }

    #endregion

    #region Private Methods

    private static void ProcessEvents()
    {
        // Each pass handles at most one event, then waits. The loop ends only if the queue is
        // empty after the wait, so three queued events take three passes, about six seconds.
        while (true)
        {
            lock (EventLock)
            {
                if (string.IsNullOrEmpty(EventServer))
                {
                    ProcessWaitingEventsWindow();
                }
                else
                {
                    ProcessWaitingEventsServer();
                }
            }

            Thread.Sleep(2000);

            if (EventQueueManager.IsEmpty())
            {
                return;
            }
        }
    }

    private static void ProcessWaitingEventsWindow()
    {
        // Can be null if another draining caller took the last item first.
        var notifyEventArgs = EventQueueManager.Dequeue();

        if (notifyEventArgs != null)
        {
            var eventinfo = notifyEventArgs.Eventinfo;
            // Keeps at most one window per printer and event code, so a repeated occurring event
            // only activates the existing window.
            var ewindow = ErrorWindows.Where(p =>
                    p.PrinterName == notifyEventArgs.PrinterName &&
                    p.ErrorCode == eventinfo.EventCode)
                .FirstOrDefault();

            // Any flag other than Yes, including Notify, is treated as the event clearing.
            if (eventinfo.IsEventOccurred == EventFlag.Yes)
            {
                if (ewindow == null)
                {
                    // This Guid, not eventArg.Id, becomes the window's Id and is the key
                    // ProcessResetEvent looks up later.
                    var guid = Guid.NewGuid();
                    while (!ClickEvents.TryAdd(guid, notifyEventArgs))
                    {
                    }

                    PrintingOrdersManage.NotifyEvent(notifyEventArgs.PrinterName,
                        $"Event {eventinfo.EventCode}");

                    // The detailed error text goes to the job only when OnSldXmlError finds a
                    // kiosk path, while the bare event code is always reported.
                    var error = OnSldXmlError(notifyEventArgs);
                    if (error is not null)
                    {
                        PrintingOrdersManage.NotifyEvent(notifyEventArgs.PrinterName,
                            $"Event:{error.ErrorNo}: {error.ErrorString1} {error.ErrorString2}");
                    }

                    OpenWindowOnThread(guid, notifyEventArgs);
                }
                else
                {
                    // The window lives on its own thread, so it is activated through its own dispatcher.
                    ewindow.Dispatcher.BeginInvoke(() => { ewindow?.Activate(); });
                }
            }
            else
            {
                if (ewindow != null)
                {
                    ewindow.CallClose();
                }

                PrintingOrdersManage.NotifyEvent(notifyEventArgs.PrinterName,
                    "Resuming, please wait...");
            }
        }
    }

    /// <summary>
    /// Returns null without a kiosk path. Otherwise it saves the error for reset kinds False and
    /// True, or printer status "1" for DeviceSync, and returns the error even for other kinds.
    /// </summary>
    private static XmlLibrary.Error? OnSldXmlError(EventArg notifyEventArgs)
    {
        var kioskPath = notifyEventArgs.KioskPath;
        if (kioskPath == null)
        {
            return null;
        }

        var error = EventClass.GetError(notifyEventArgs.Eventinfo.ModelEnum,
            notifyEventArgs.Eventinfo);

        switch (error.IsReset)
        {
            case XmlLibrary.ErrorReset.False when error.IsReset == XmlLibrary.ErrorReset.False:
                SendXmlStatus.SaveError(kioskPath, error);
                break;
            case XmlLibrary.ErrorReset.True when error.IsReset == XmlLibrary.ErrorReset.True:
                SendXmlStatus.SaveError(kioskPath, error);
                break;
            case XmlLibrary.ErrorReset.DeviceSync:
                SendXmlStatus.SavePrinterStatus(kioskPath, "1");
                break;
        }

        return error;
    }

    private static void ProcessWaitingEventsServer()
    {
        if (string.IsNullOrEmpty(EventServer))
        {
            throw new Exception("No event server");
        }

        var lastNotifyEventArg = EventQueueManager.Dequeue();
        if (lastNotifyEventArg is not null)
        {
            // The first occurrence per printer and event code is stored and registered under its
            // own Id. A repeat is ignored unless its flag is No, which drops the stored entry so a
            // later occurrence is reported again.
            var notifyEventArgs = ErrorServerEvents.Where(p =>
                    p.PrinterName == lastNotifyEventArg.PrinterName &&
                    p.Eventinfo.EventCode == lastNotifyEventArg.Eventinfo.EventCode)
                .FirstOrDefault();
            if (notifyEventArgs == null)
            {
                ErrorServerEvents.Add(lastNotifyEventArg);

                while (!ClickEvents.TryAdd(lastNotifyEventArg.Id, lastNotifyEventArg))
                {
                }

                PrintingOrdersManage.NotifyEvent(lastNotifyEventArg.PrinterName,
                    $"Event: {lastNotifyEventArg.Eventinfo.EventCode}");
            }
            else
            {
                if (lastNotifyEventArg.Eventinfo.IsEventOccurred == EventFlag.No)
                {
                    var first = ErrorServerEvents.Where(p =>
                            p.Id == notifyEventArgs.Id)
                        .FirstOrDefault();
                    ErrorServerEvents.Remove(first!);
                }
            }
        }
    }

    /// <summary>
    /// ProcessResetEvent calls this with null before resetting and with a message afterwards.
    /// </summary>
    private static void NotifyJobEvent(string printerName, string? eventName)
    {
        PrintingOrdersManage.NotifyEvent(printerName, eventName);
    }

    /// <summary>
    /// Each window gets a dedicated STA thread, as WPF requires, with its own dispatcher.
    /// Dispatcher.Run pumps messages until ErrorWindow_Closed shuts that dispatcher down.
    /// </summary>
    private static void OpenWindowOnThread(Guid id, EventArg lastCode)
    {
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(
                new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
            var window = new ErrorWindow(id, lastCode);
            window.Closed += ErrorWindow_Closed;
            window.Loaded += ErrorWindow_Loaded;
            window.Show();
            Dispatcher.Run();
        });
        // Make sure the thread is a background thread.
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
    }

    private static void ErrorWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // A window becomes findable by ProcessWaitingEventsWindow only once Loaded has fired.
        var errorWindow = sender as ErrorWindow;
        // The list is read under EventLock while events are processed on another thread.
        lock (EventLock) ErrorWindows!.Add(errorWindow!);
    }

    private static void ErrorWindow_Closed(object? sender, EventArgs e)
    {
        var errorWindow = sender as ErrorWindow;
        if (errorWindow is null)
        {
            return;
        }

        // The reset runs before the window is unregistered, both on the window's own thread.
        ProcessResetEvent(errorWindow.Id, errorWindow.ModelEnum, errorWindow.ButtonClicked);
        lock (EventLock) ErrorWindows.Remove(errorWindow);
        // Here CurrentDispatcher is the window thread's dispatcher, so shutting it down ends
        // Dispatcher.Run and lets that thread exit.
        Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
    }

    /// <summary>
    /// A negative button means nothing is reset and the ClickEvents entry stays. Codes 22101–22104
    /// and 25201 reset with the clicked button, 35101 always with button A, and other codes only
    /// when IsResetRequired is Yes. The entry is then removed and the reset message sent even if no
    /// ResetEx ran.
    /// </summary>
    private static void ProcessResetEvent(Guid id, PrinterModelEnum modelEnum,
        PSMSDKCommonDefines.PSM_REPLY_BUTTON buttonClicked)
    {
        if (buttonClicked < 0)
        {
            return;
        }

        var values = ClickEvents.Where(p => p.Key == id);
        // Materialises the filter once so that Any and FirstOrDefault do not enumerate the
        // dictionary twice.
        var array = values as KeyValuePair<Guid, EventArg>[] ?? values.ToArray();
        if (!array.Any())
        {
            return;
        }

        var pair = array.FirstOrDefault();
        var value = pair.Value;

        NotifyJobEvent(value.PrinterName, null);
        switch (value.Eventinfo.EventCode)
        {
            case 22101:
            case 22102:
            case 22103:
            case 22104:
            case 25201:
                SldPrintController.ResetEx(value.Eventinfo.PrinterHandle, value.Eventinfo.EventCode, modelEnum,
                    buttonClicked);
                break;
            case 35101:
                SldPrintController.ResetEx(value.Eventinfo.PrinterHandle, value.Eventinfo.EventCode, modelEnum,
                    PSMSDKCommonDefines.PSM_REPLY_BUTTON.PSM_REPLY_BUTTON_A);
                break;
            default:
            {
                if (value.Eventinfo.IsResetRequired == EventFlag.Yes)
                {
                    SldPrintController.ResetEx(value.Eventinfo.PrinterHandle, value.Eventinfo.EventCode, modelEnum,
                        buttonClicked);
                }

                break;
            }
        }

        if (ClickEvents.ContainsKey(pair.Key))
        {
            ClickEvents.TryRemove(pair.Key, out _);
        }

        NotifyJobEvent(value.PrinterName, "Event has been reset");
    }

    #endregion
}
