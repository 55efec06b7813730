using BeltaLix.Enums;
using BeltaLix.OrderStatus;
using SLDConnector.Properties;
using SLDStatus;
using Timer = System.Timers.Timer;

namespace SLDConnector.OrderTimer;

/// <summary>
/// Hands the waiting orders to the order processing: while enabled, each tick asks it to print the
/// next order with the current settings. It starts disabled; MainViewData enables it once the
/// printers are listed.
/// </summary>
public class OrderTimerManage : IDisposable
{
    private const int Interval = 1000;
    private readonly IOrderProcessing _orderProcessing;
    private readonly Timer _timer = new(Interval) { AutoReset = false };
    private bool _timerEnabled;
    private bool _disposed;

    public OrderTimerManage(IOrderProcessing orderProcessing, bool allowPrinterSelect)
    {
        _orderProcessing = orderProcessing;
        AllowPrinterSelect = allowPrinterSelect;
        _timer.Elapsed += (_, _) => PrintNextOrder();
    }

    /// <summary>
    /// Pushed live from the main window and the settings.
    /// </summary>
    public bool AllowPrinterSelect { get; set; }

    public SLDPrintQuality Quality { get; set; } = SLDPrintQuality.Standard;

    public bool TimerEnabled
    {
        get => _timerEnabled;
        set
        {
            _timerEnabled = value && !_disposed;
            if (_timerEnabled)
                _timer.Start();
            else
                _timer.Stop();
        }
    }

    /// <summary>
    /// PrintNextOrder takes its order before its first await, so the next tick is set once the order
    /// is taken, and an order printing on one printer does not hold the others back.
    /// </summary>
    private void PrintNextOrder()
    {
        try
        {
            var printing = _orderProcessing.PrintNextOrder((IndexIdPrint)Settings.Default.IndexPrint, Quality,
                AllowPrinterSelect, false, 0, 0);
            printing.ContinueWith(p => SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Error,
                $"Printing failed: {p.Exception?.GetBaseException().Message}"), TaskContinuationOptions.OnlyOnFaulted);
        }
        catch (Exception e)
        {
            SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Error, $"Printing failed: {e.Message}");
        }
        finally
        {
            if (_timerEnabled)
                _timer.Start();
        }
    }

    public void Dispose()
    {
        _disposed = true;
        TimerEnabled = false;
        _timer.Dispose();
    }
}
