using BeltaLix.Enums;
using BeltaLix.OrderStatus;
using Settings = SLDController.Properties.Settings;
using Timer = System.Timers.Timer;

namespace SLDController.OrderTimer;

/// <summary>
/// Hands the queued orders to the printers: while TimerEnabled, every tick asks the order
/// processing to print the next order with the current settings. An order's print runs on after
/// the tick, so further ticks can start orders on other printers.
/// </summary>
public class OrderTimerManage : IDisposable
{
    private const double IntervalMilliseconds = 1000;

    private readonly IOrderProcessing _orderProcessing;
    private readonly Timer _timer;

    /// <summary>
    /// One tick at a time chooses an order and its printer, so two ticks never take the same printer.
    /// </summary>
    private readonly object _tickLock = new();

    public OrderTimerManage(IOrderProcessing orderProcessing)
    {
        _orderProcessing = orderProcessing;
        _timer = new Timer(IntervalMilliseconds);
        _timer.Elapsed += (_, _) => PrintNextOrder();
    }

    /// <summary>
    /// The print quality passed with each order; set from the setting and when Settings changes it.
    /// </summary>
    public SLDPrintQuality Quality { get; set; } = SLDPrintQuality.Standard;

    /// <summary>
    /// Starts or stops the ticks. A new instance starts disabled.
    /// </summary>
    public bool TimerEnabled
    {
        get => _timer.Enabled;
        set => _timer.Enabled = value;
    }

    private void PrintNextOrder()
    {
        lock (_tickLock)
        {
            // A tick already queued when the timer was stopped does nothing.
            if (!TimerEnabled) return;

            Settings settings = Settings.Default;
            // The order is chosen before the first await inside PrintNextOrder, that is within this lock.
            _ = _orderProcessing.PrintNextOrder((IndexIdPrint)settings.IndexPrint, Quality,
                settings.AllowPrinterSelect, settings.ArchiveOrders, settings.Border, settings.NoBorder);
        }
    }

    public void Dispose()
    {
        _timer.Dispose();
        GC.SuppressFinalize(this);
    }
}
