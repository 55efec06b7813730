/*
 * Brings one printer to an initialised state through its print controller. Initialize first checks
 * that the spooler is empty and that the printer's status allows initialisation. It then
 * subscribes to both init-complete callbacks and sends the start command, retrying busy or offline
 * replies for up to about 10 seconds. Last, it polls the controller's nullable Initialized flag,
 * which the callback sets, for up to three minutes. The callback removes both subscriptions and
 * reports the printer's status, or an init failure, through InitEvent.
 */
using System;
using System.Threading;
using GarveVex;
using BeltaLix.Status;
using SLDStatus.Info;
using BeltaLix.Data;
using D700D800Wrapper.Common;

namespace SLDOutput
{
  public sealed partial class SldInitialize
  {
    /// <summary>
    /// Handle taken at construction; completion callbacks carrying a different handle are ignored.
    /// </summary>
    private readonly IntPtr _printerHandle;
    private readonly ISldPrintController _sldPrintController;
    /// <summary>
    /// Last text sent through InitEvent; the same text is not sent twice in a row.
    /// </summary>
    private string _initEventMessage;

    public event InitEventDel InitEvent;

    public SldInitialize(ISldPrintController sldController)
    {
      _sldPrintController = sldController;
      _printerHandle = sldController.PrinterDetail.Handle;
    }

    public bool Initialize(System.Threading.CancellationToken token, bool nozzleCheck, bool retry)
    {
      // A cancelled token throws OperationCanceledException out of CheckInitialize, and it is not
      // caught here.
      if (!CheckInitialize(token))
      {
        _sldPrintController.Initialized = false;
        return false;
      }

      // The inner Initialize returns true when the start command was accepted, false when it was
      // refused or ran out of time, and null when it was cancelled.
      bool? result = Initialize(token, nozzleCheck, retry, out string error);
      if (result == null)
      {
        // On cancellation the callbacks added by the inner Initialize are removed, since no
        // completion will be waited for.
        _sldPrintController.InitNotifyEvent -= SldInteropInitNotifyEvent;
        _sldPrintController.InitNotifyEventD700 -= SldInteropInitNotifyEventD700;
        return false;
      }
      if (result.GetValueOrDefault() == false)
      {
        // A refused start is reported with the same text the callback sends for a failed
        // completion.
        OnInitEvent(new PrinterStatusEventArgs(_sldPrintController.PrinterDetail, "Init failure"));
        return false;
      }
      try
      {
        // WaitForInitialize already turns cancellation into null; this catch maps it the same way.
        result = WaitForInitialize(token);
      }
      catch (OperationCanceledException)
      {
        result = null;
      }
      if (result == null)
      {
        return false;
      }
      // The wait ends on any result of the init callback, so a failed one is read here. A timed-out
      // wait leaves the printer uninitialised, so a later Initialize tries it again.
      if (!result.Value || _sldPrintController.Initialized == false)
      {
        _sldPrintController.Initialized = false;
        return false;
      }
      _sldPrintController.Initialized = true;
      return true;
    }

    private bool? Initialize(System.Threading.CancellationToken token,  bool nozzleCheck, bool retry, out string? error)
    {
      // Subscribing before the command is sent means a completion that arrives at once is not
      // missed.
      _sldPrintController.InitNotifyEvent += SldInteropInitNotifyEvent;
      _sldPrintController.InitNotifyEventD700 += SldInteropInitNotifyEventD700;
      error = null;
      // The retry deadline is 10 seconds after the first attempt; it is checked after each
      // refusal, with a 1-second pause between tries.
      var tw = DateTime.Now.AddSeconds(10);

      do
      {
        // Success here only means the command was accepted; the result arrives later through the
        // callback.
        var e = _sldPrintController.InitializePrinter(nozzleCheck);
        if (e == PSMSDKCommonDefines.PSMERROR.PSM_ERROR_SUCCESS)
        {
          return true;
        }

        if (token.IsCancellationRequested)
        {
          error = "cancelled";
          return null;
        }
        // Busy, offline and maintenance replies are retried while retry is true and the deadline
        // has not passed; ID and cancel errors, and any code not listed, end at once with false.
        switch (e)
        {
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_PRINTER_IF_COM:
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_COMMUNICATION_INITIALIZATION:
            error = "Printer is busy";
            break;
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_PRINTER_ID:
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_CANCEL:
            error = "Command error";
            return false;
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_OFFLINE:
            error = "Printer is offline";
            break;
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_JOB_IN_PROGRESS:
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_ERROR_STATUS:
            error = "Printer is busy";
            break;
          // Maintenance keeps the error text from the last pass, which is null on the first pass.
          case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_MAINTENANCE:
            break;
          default:
            error = "Command format error";
            return false;
        }

        if (DateTime.Now > tw)
        {
          return false;
        }
        Thread.Sleep(1000);
      } while (retry);
      _sldPrintController.InitNotifyEvent -= SldInteropInitNotifyEvent;
      _sldPrintController.InitNotifyEventD700 -= SldInteropInitNotifyEventD700;
      return false;
    }

    private bool? WaitForInitialize(CancellationToken token)
    {
      try
      {
        // Polls every 2 seconds until Initialized has a value or 180 seconds pass.
        return RetryUntilTrueOrTimeout(CheckInitTimeOut, TimeSpan.FromSeconds(180), token);
      }
      catch (OperationCanceledException)
      {
        return null;
      }
    }

    private bool RetryUntilTrueOrTimeout(Func<CancellationToken, bool> task, TimeSpan timeSpan, CancellationToken token)
    {
      // The check runs once before the loop, so a flag that is already set returns at once. With
      // 180 seconds, i runs 0, 2000, … 178000: that is 90 sleeps and up to 91 checks.
      var result = task(token);
      // Each pass advances the counter by the 2000 ms it sleeps.
      for (var i = 0; !result && i < timeSpan.TotalMilliseconds; i += 2000, result = task(token))
      {
        Thread.Sleep(2000);
      }
      return result;
    }

    private bool CheckInitTimeOut(CancellationToken token)
    {
      return CheckInitTimeOut(_sldPrintController.Initialized, token);
    }

    private bool CheckInitTimeOut(bool? flag, CancellationToken token)
    {
      // Cancellation leaves the wait loop as an exception, which WaitForInitialize catches.
      token.ThrowIfCancellationRequested();
      // Any value, true or false, ends the wait; Initialize then reads which one it is.
      if (flag.HasValue)
      {
        return true;
      }
      return false;
    }

    private bool CheckInitialize(CancellationToken token)
    {
      PSMSDKCommonDefines.PSM_STATUS status = default;
      token.ThrowIfCancellationRequested();
      // Any positive spooler count refuses initialisation.
      if (!(SLDStatus.Info.D700Info.GetSpoolerCount(_sldPrintController.PrinterDetail.Handle,
        _sldPrintController.PrinterDetail.PrinterModelEnum) <= 0))
      {
        return false;
      }
      var result = _sldPrintController.GetPrinterStatus(ref status);
      switch (result)
      {
        // Communication errors are refused, as is any other result that is not success.
        case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_COMMUNICATION_INITIALIZATION:
          return false;
        case PSMSDKCommonDefines.PSMERROR.PSM_ERROR_PRINTER_IF_COM:
          return false;
      }

      if (result != PSMSDKCommonDefines.PSMERROR.PSM_ERROR_SUCCESS)
      {
        return false;
      }

      // D700 and the other models accept different sets of statuses.
      return _sldPrintController.PrinterDetail.PrinterModelEnum == BeltaLix.Data.PrinterModelEnum.D700 ? GetInitResponseD700(status) : GetInitResponseD800D1000(status);
    }

    /// <summary>
    /// D700 Get the status of the printer and return if it can be initialized
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    private static bool GetInitResponseD700(PSMSDKCommonDefines.PSM_STATUS status)
    {
      // D700 accepts only the ready and maintenance-request states.
      switch (status)
      {
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_READY:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_MAINTENANCE_REQUEST:
          return true;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_PRINTING:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_URGENCY:
          return false;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_PROHIBIT:
          return false;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_UPDATE_FIRMWARE:
          return false;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_ERROR:
          return false;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_NOT_USE_PSM:
          return false;
        default:
          return false;
      }
    }

    /// <summary>
    /// D800/D1000 Get the status of the printer and return if it can be initialized
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    private static bool GetInitResponseD800D1000(PSMSDKCommonDefines.PSM_STATUS status)
    {
      // The other models also accept the urgency, error and NOT_USE_PSM states, which a D700
      // refuses.
      switch (status)
      {
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_READY:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_NOT_USE_PSM:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_URGENCY:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_MAINTENANCE_REQUEST:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_ERROR:
          return true;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_PRINTING:
          return false;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_PROHIBIT:
          return false;
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_UPDATE_FIRMWARE:
          return false;
        default:
          return false;
      }
    }
    
    /// <summary>
    /// The printer's init-complete callback: Initialized is set from its result, which ends
    /// WaitForInitialize, and the printer's state after it is reported as its status.
    /// </summary>
    private void SldInteropInitNotifyEvent(PSMSDKEvents.PSM_INITIALIZECOMPLETEINFO initEventArgs)
    {
      // A completion for another handle is ignored and leaves both subscriptions in place.
      if (initEventArgs.PrinterHandle != _printerHandle)
      {
        return;
      }
      // Removing both handlers here means later completions are ignored until Initialize
      // subscribes again.
      _sldPrintController.InitNotifyEvent -= SldInteropInitNotifyEvent;
      _sldPrintController.InitNotifyEventD700 -= SldInteropInitNotifyEventD700;
      bool initialized = initEventArgs.Result == PSMSDKEvents.PSM_COMPLETION.PSM_COMPLETION_OK;
      // Giving the flag a value is what ends the 180-second wait.
      _sldPrintController.Initialized = initialized;
      if (!initialized)
      {
        InitEventMessage = "Init failure";
        return;
      }
      PSMSDKCommonDefines.PSM_STATUS status = default;
      _sldPrintController.GetPrinterStatus(ref status);
      // The SDK status is cast to the controller's Printerstatus by its numeric value.
      InitEventMessage = ConvertPrinterStatus((SldPrintController.Printerstatus)status);
    }

    private void SldInteropInitNotifyEventD700(PSMSDKEvents.PSM_INITIALIZECOMPLETEINFO initEventArgs)
    {
      // Both callbacks share one handler.
      SldInteropInitNotifyEvent(initEventArgs);
    }

    /// <summary>
    /// Set the status to show in the popup window
    /// </summary>
    private string InitEventMessage
    {
      get => _initEventMessage;
      set
      {
        // Equal text is not sent again, so two inits in a row that end in the same status raise
        // InitEvent only once.
        if (_initEventMessage == value)
        {
          return;
        }
        _initEventMessage = value;
        OnInitEvent(new PrinterStatusEventArgs(_sldPrintController.PrinterDetail, _initEventMessage));
      }
    }

    /// <summary>
    /// Fire the InitEvent
    /// </summary>
    /// <param name="initeventargs"></param>
    private void OnInitEvent(PrinterStatusEventArgs initeventargs)
    {
      InitEvent?.Invoke(this, initeventargs);
    }

    private static string ConvertPrinterStatus(SldPrintController.Printerstatus printerstatus)
    {
      // Maintenance is shown as "Busy" and Unknown as "Error"; any value not listed gives an empty
      // string.
      switch (printerstatus)
      {
        case SldPrintController.Printerstatus.Standby:
          return "Standby";
        case SldPrintController.Printerstatus.Printing:
          return "Printing";
        case SldPrintController.Printerstatus.Error:
          return "Error";
        case SldPrintController.Printerstatus.Busy:
          return "Busy";
        case SldPrintController.Printerstatus.Wakeup:
          return "Waking";
        case SldPrintController.Printerstatus.Offline:
          return "Offline";
        case SldPrintController.Printerstatus.Maintenance:
          return "Busy";
        case SldPrintController.Printerstatus.Firmware:
          return "Firmware update";
        case SldPrintController.Printerstatus.Unknown:
          return "Error";
        default:
          return "";
      }
    }

    /// <summary>
    /// check if we can do maintence
    /// </summary>
    /// <returns></returns>
    private bool CanMaintenance()
    {
      // Allowed only when the status read succeeds and the printer is ready or asking for
      // maintenance, the same set the D700 init check accepts.
      PSMSDKCommonDefines.PSM_STATUS status = default;
      var result = _sldPrintController.GetPrinterStatus(ref status);
      if (result != PSMSDKCommonDefines.PSMERROR.PSM_ERROR_SUCCESS)
      {
        return false;
      }

      switch (status)
      {
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_READY:
        case PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_ONLINE_MAINTENANCE_REQUEST:
          return true;
      }
      return false;
    }

    public delegate void InitEventDel(object sender, PrinterStatusEventArgs initEventArgs);
  }
}
