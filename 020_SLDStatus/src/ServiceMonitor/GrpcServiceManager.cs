/*
 * Hosts the gRPC server that takes remote print orders and cancellations and hands them to local
 * order handling. StartServer wires static SldOrderService events to this instance before
 * starting. Received orders become WaitingOrder objects queued through IOrderProcessing.
 * Cancellations look up a printing or queued order and cancel its token. A response-URL event
 * stores the status server address in ResponseData. StopServer detaches the same handlers before
 * it stops and disposes the server.
 */
using GrpcServerLibrary;
using ProtoLibrary.ImageflowServices;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.Order;
using BeltaLix.Enums;
using System.Windows.Controls;

namespace SLDStatus.ServiceMonitor;

public class GrpcServiceManager
{
    /// <summary>
    /// Bit flags read from the order's numeric Options. For example, 3 sets both Flexible and
    /// Border, and 2 sets Border only.
    /// </summary>
    [Flags]
    enum GRpcOption
    {
        None = 0,
        Flexible = 1,
        Border = 2
    }
    private readonly IOrderProcessing _orderProcessing;
    private GrpcServer? grpcServer;
    private ResponseData ResponseData { get; set; } = new ResponseData();
    readonly SldOrderService sldOrderService = new SldOrderService();
    public GrpcServiceManager(IOrderProcessing orderProcessing)
    {
        _orderProcessing = orderProcessing;
    }
    /// <summary>
    /// Handlers are attached before the server starts so no early order or cancellation is missed.
    /// The order, cancel, URL and settings events are static, so they are detached again when the
    /// server stops or fails to start.
    /// </summary>
    public async Task<(bool isStarted, string message)> StartServer()
    {
        grpcServer = new GrpcServer();
        grpcServer.ReportPrinterStatusChanged += GrpcServer_ReportPrinterStatusChanged;

        // Removing first keeps a repeated StartServer from attaching each handler twice; removing
        // a handler that is not attached does nothing.
        Unsubscribe();
        SldOrderService.sldPrintOrderRecieved += SldOrderService_sldPrintOrderReceived;
        SldOrderService.sldOrderCancelled += SldOrderService_sldOrderCancelled;
        SldOrderService.sldResponseUrl += SldOrderService_sldResponseUrl;
        SldOrderService.sldRequestSettingsEvent += SldOrderService_sldRequestSettingsEvent;
        try
        {
            await grpcServer.StartServer(sldOrderService);
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            Unsubscribe();
            return (false, "Not supported " + ex.Message);
        }
    }

    private void Unsubscribe()
    {
        SldOrderService.sldPrintOrderRecieved -= SldOrderService_sldPrintOrderReceived;
        SldOrderService.sldOrderCancelled -= SldOrderService_sldOrderCancelled;
        SldOrderService.sldResponseUrl -= SldOrderService_sldResponseUrl;
        SldOrderService.sldRequestSettingsEvent -= SldOrderService_sldRequestSettingsEvent;
    }

    private void SldOrderService_sldRequestSettingsEvent(object? sender, EventArgs e)
    {
        // A settings request from the service resets the shared ServiceManager instance.
        ServiceManager.ServiceManagerInstance.Reset();
    }


    private void SldOrderService_sldResponseUrl(object? sender, SldResponse response)
    {
        this.ResponseData.StatusServer = response.url;
        this.ResponseData.StatusPort = response.port;
        this.ResponseData.IsActive = response.isActive;
    }

    public async Task<(bool IsDone, string Message)> StopServer()
    {
        // Returns success when StartServer was never called.
        if (grpcServer == null)
        {
            return (true, "Already closed");
        }
        Unsubscribe();
        try
        {
            await grpcServer.StopServer();
            grpcServer.Dispose();
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            return (false, "Not supported " + ex.Message);
        }
    }

    private void SldOrderService_sldPrintOrderReceived(object? sender, GPrintOrder order)
    {
        if (_orderProcessing == null)
        {
            return;
        }
        // Failures while building or queuing the order, such as an Id that Guid.Parse rejects, are
        // shown as a message instead of reaching the server.
        try
        {
            var waitOrder = GetWaitingOrder(order);
            _orderProcessing.AddToQueue(waitOrder);
        }
        catch (Exception ex)
        {
            MessageMonitor.ShowMessage("Remote order", ex.Message);
        }
    }

    /// <summary>
    /// Each remote print keeps its image file name as the original name, and its bytes are copied
    /// out of the protobuf ByteString.
    /// </summary>
    private WaitingOrder GetWaitingOrder(GPrintOrder order)
    {
        var prints = new List<SldPrint>();
        foreach (var remotePrint in order.Remoteprints)
        {
            var sldPrint = new SldPrint(remotePrint.ImageFileName, remotePrint.Quantity, remotePrint.WidthIn, remotePrint.HeightIn)
            {
                ImageBytes = remotePrint.ImageFileBytes.ToByteArray(),
            };
            prints.Add(sldPrint);
        }
        var flexible = false;
        var border = false;
        // Only the Flexible and Border bits are tested; other bits of Options have no effect.
        var options = (GRpcOption)order.Options;
        if (options.HasFlag(GRpcOption.Flexible))
        {
            flexible = true;
        }
        if (options.HasFlag(GRpcOption.Border))
        {
            border = true;
        }
        // The order Id must be a GUID string, or Guid.Parse throws. SurfaceType is cast straight
        // to SurfaceTypeEnum, and the order is stamped with the local time it arrived.
        var waitingOrder = new WaitingOrder(SenderType.Remote, "Remote", Guid.Parse(order.Id), order.OrderNumber, prints, border, flexible, (SurfaceTypeEnum)order.SurfaceType, string.Empty, "", DateTime.Now, order.PrinterName)
        {
            WidthInOrMm = order.WidthIn,
        };
        return waitingOrder;
    }

    private async void SldOrderService_sldOrderCancelled(object? sender, string orderId)
    {
        KeyValuePair<Guid, SldOrder> printd700;
        // An id that is not a GUID, or a failed lookup, ends the cancel without any message.
        try
        {
            var id = Guid.Parse(orderId);
            printd700 = PrintingOrdersManage.GetPrintingOrderById(id);
        }
        catch (Exception ex)
        {
            return;
        }
        // A default pair with an empty key means the order is not printing, so the queue is
        // searched instead; a missing queued order is skipped by the null check.
        if (printd700.Key == Guid.Empty)
        {
            var orderqueued = QueueHandling.GetQueuedOrder(Guid.Parse(orderId));
            orderqueued?.TokenSource.Cancel();
        }
        else
        {
            // The printing order's token is cancelled on a pool thread, so callbacks registered on
            // that token run there and not on the event's thread.
            await Task.Run(() =>
            {
                printd700.Value.CancellationTokenSource.Cancel();
            });
        }
    }

    private void GrpcServer_ReportPrinterStatusChanged(object? sender, string pcName, GPrinterStatus printerStatus) { }
}
