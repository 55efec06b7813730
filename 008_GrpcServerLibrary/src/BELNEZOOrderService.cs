/*
 * Runs the order and status side of a gRPC service for remote print clients, with all shared state
 * held in static fields so every service instance sees the same data. Incoming print and page
 * orders are registered with OrderStatusManage and handed to subscribers through static events.
 * Each order call then streams status messages back, polling once a second until an end state is
 * seen. Static Update methods let the rest of the program fill concurrent dictionaries of
 * printers, page channels and paper rolls, which the query calls read back as lists.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

using ClassLibraryNet6;

using Grpc.Core;

using ProtoLibrary.ImageflowServices;

using BeltaLix.Enums;
using SuccessStatus = BeltaLix.Enums.SuccessStatus;
using GPcType = ProtoLibrary.ImageflowServices.GPcType;
using GPrinterId = ProtoLibrary.ImageflowServices.GPrinterId;
using GPrinterSetting = ProtoLibrary.ImageflowServices.GPrinterSetting;
using GPrintingStatus = ProtoLibrary.ImageflowServices.GPrintingStatus;
using GResponse = ProtoLibrary.ImageflowServices.GResponse;

namespace GrpcServerLibrary;

public class SldOrderService : ImageflowStatusService.ImageflowStatusServiceBase
{
    /// <summary>
    /// Keyed by printer name. UpdatePrinterList only ever adds to it, so the first settings stored
    /// for a name are kept.
    /// </summary>
    private static readonly ConcurrentDictionary<string, GPrinterSetting> printerStatusUpdateDict = new();
    /// <summary>
    /// Keyed by channel id. UpdatePrinterChannelList replaces any existing entry for the same id.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, GPageChannelSpec> pageChannelDict = new();
    /// <summary>
    /// Keyed by printer name. Either UpdatePaperStatus overload replaces the whole entry, so the
    /// last write wins.
    /// </summary>
    private static readonly ConcurrentDictionary<string, GPaperStatusRoll> paperStatusDict = new();
    /// <summary>
    /// These static events are raised with a null sender, so a subscriber receives calls from every
    /// service instance and cannot tell them apart by sender.
    /// </summary>
    public static event EventHandler<GPrintOrder>? sldPrintOrderRecieved;
    public static event EventHandler<GPageOrder>? sldPageOrderReceived;
    public static event EventHandler<string>? sldOrderCancelled;
    public static event EventHandler<SldResponse>? sldResponseUrl;
    public static event EventHandler? sldRequestSettingsEvent;

    public override Task<GPrinterList> GetPrinterChannelSpec(GCancel request, ServerCallContext context)
    {
        return Task.Run(() =>
        {
            var gPrinterList = new GPrinterList();
            // ToList copies the values first, so entries added while the reply is being built do
            // not show up in it.
            foreach (var pageCh in pageChannelDict.Values.ToList()) gPrinterList.PageChannels.Add(pageCh);

            return gPrinterList;
        });
    }

    public override Task<GPaperStatusList> GetPaperStatuses(GEmpty request, ServerCallContext context)
    {
        return Task.Run(() =>
        {
            var gPrinterList = new GPaperStatusList();
            // Enumerating a ConcurrentDictionary does not throw when it is updated at the same
            // time, but the list may include changes made during the loop.
            foreach (var keyValuePair in paperStatusDict) gPrinterList.PaperStatusRoll.Add(keyValuePair.Value);

            return gPrinterList;
        });
    }

    /// <summary>
    /// The settings event is raised synchronously on a pool thread. Success is reported whether or
    /// not anything handled it.
    /// </summary>
    public override Task<GResponse> RequestPcSettings(GResponse request, ServerCallContext context)
    {
        return Task.Run(() =>
        {
            OnBelnezoRequestSettingsEvent();
            return new GResponse
            {
                Success = true
            };
        });
    }

    public override Task<GPrinterSettings> GetAllPrinterSettings(GEmpty request, ServerCallContext context)
    {
        return Task.Run(() =>
        {
            var prs = new GPrinterSettings();
            foreach (var v in printerStatusUpdateDict) prs.PrinterSettings.Add(v.Value);

            return prs;
        });
    }

    public override async Task<GResponse> SetResponseUrl(GStatusAddress request, ServerCallContext context)
    {
        return await Task.Run(() =>
        {
            var url = request.Url;
            // A null, empty or blank URL is rejected before the event is raised. Port and Active
            // are passed on unchecked.
            if (string.IsNullOrWhiteSpace(url))
                return new GResponse
                {
                    Success = false
                };

            OnBelnezoResponseUrl(url, request.Port, request.Active);

            return new GResponse
            {
                Success = true
            };
        });
    }


    public override async Task SendBelnezoPageOrder(GPageOrder remoteOrder, IServerStreamWriter<GOrderStatus> responseStream,
        ServerCallContext context)
    {
        // When GetIsReady returns false for this id, the client gets a single Error status
        // labelled as a duplicate. The order is neither registered nor raised.
        if (!OrderStatusManage.GetIsReady(remoteOrder.Id))
        {
            await responseStream.WriteAsync(new GOrderStatus
            {
                OrderId = remoteOrder.Id,
                Printed = 0,
                Total = remoteOrder.PagePrints.Sum(p => p.Quantity),
                Isfinished = false,
                Progress = "Duplicate Order received",
                PrintingStatus = ProtoLibrary.ImageflowServices.GPrintingStatus.Error
            });
            return;
        }

        // The status entry is registered before the event is raised, so it already exists when a
        // subscriber starts handling the order.
        OrderStatusManage.AddOrderStatus(remoteOrder.Id);
        OnBelnezoPageOrderReceived(remoteOrder);
        await responseStream.WriteAsync(new GOrderStatus
        {
            OrderId = remoteOrder.Id,
            Printed = 0,
            Total = remoteOrder.PagePrints.Sum(p => p.Quantity),
            Isfinished = false,
            Progress = "Order received",
            PrintingStatus = GPrintingStatus.Idle
        });

        try
        {
            // Each pass writes the current status even if it has not changed. The loop ends only
            // on Completed, FinishedPartly or Error, or when WriteAsync throws.
            while (true)
            {
                // Once the call's token is cancelled, the cancelled event is raised again on every
                // pass until the loop exits. Cancellation alone does not end the loop.
                if (context.CancellationToken.IsCancellationRequested) OnBelnezoOrderCancelled(remoteOrder.Id);

                var order = OrderStatusManage.GetOrderStatus(remoteOrder.Id);
                if (order != null)
                {
                    await responseStream.WriteAsync(order);
                    if (IsEnded(order.PrintingStatus))
                        break;
                }

                await Task.Delay(1000);
            }
        }
        finally
        {
            // The entry is removed after an end state has been streamed, or when the stream fails
            // (the client has gone), so the id can be submitted again afterwards.
            OrderStatusManage.RemoveOrderStatus(remoteOrder.Id);
        }
    }

    public override async Task SendBelnezoPrintOrder(GPrintOrder remoteOrder,
        IServerStreamWriter<GOrderStatus> responseStream, ServerCallContext context)
    {
        // This is the same duplicate guard as for page orders. It runs before the size check, so a
        // duplicate is reported as a duplicate even if its size is also unsupported.
        if (!OrderStatusManage.GetIsReady(remoteOrder.Id))
        {
            await responseStream.WriteAsync(new GOrderStatus
            {
                OrderId = remoteOrder.Id,
                Printed = 0,
                Total = remoteOrder.Remoteprints.Sum(p => p.Quantity),
                Isfinished = false,
                Progress = "Duplicate Order received",
                PrintingStatus = ProtoLibrary.ImageflowServices.GPrintingStatus.Error
            });
            return;
        }

        // An unsupported size is reported as Error and the order is never registered. That leaves
        // the id free to be sent again.
        var checkW = CheckOrderWidth(remoteOrder);
        if (checkW != null)
        {
            await responseStream.WriteAsync(new GOrderStatus
            {
                OrderId = remoteOrder.Id,
                Printed = 0,
                Total = remoteOrder.Remoteprints.Sum(p => p.Quantity),
                Isfinished = false,
                Progress = "Unsupported print size: " + checkW,
                PrintingStatus = ProtoLibrary.ImageflowServices.GPrintingStatus.Error
            });
            return;
        }

        OrderStatusManage.AddOrderStatus(remoteOrder.Id);
        OnBelnezoPrintOrderReceived(remoteOrder);
        await responseStream.WriteAsync(new GOrderStatus
        {
            OrderId = remoteOrder.Id,
            Printed = 0,
            Total = remoteOrder.Remoteprints.Sum(p => p.Quantity),
            Isfinished = false,
            Progress = "Order received",
            PrintingStatus = GPrintingStatus.SelectPrinter
        });


        try
        {
            while (true)
            {
                if (context.CancellationToken.IsCancellationRequested) OnBelnezoOrderCancelled(remoteOrder.Id);

                var order = OrderStatusManage.GetOrderStatus(remoteOrder.Id);
                if (order != null)
                {
                    await responseStream.WriteAsync(order);
                    if (IsEnded(order.PrintingStatus))
                        break;
                }

                // The one-second delay is not tied to the call's token, so a cancelled call still
                // waits out the current delay.
                await Task.Delay(1000);
            }
        }
        finally
        {
            OrderStatusManage.RemoveOrderStatus(remoteOrder.Id);
        }
    }

    /// <summary>
    /// The order passes if its width is in the list. Otherwise each distinct print height is
    /// checked, and the first height not in the list is returned as "WIDTHxHEIGHT". For example,
    /// width 7 with heights 6 and 10 returns "7x10", but width 7 with only height 6 returns null.
    /// The values are compared with exact double equality, so 8.27 must match exactly.
    /// </summary>
    private static string? CheckOrderWidth(GPrintOrder order)
    {
        IList<double> supportedWidth = new List<double>
        {
            3.5,
            4,
            5,
            6,
            8,
            8.27
        };

        if (supportedWidth.Contains(order.WidthIn)) return null;

        foreach (var h in order.Remoteprints.Select(p => p.HeightIn).Distinct())
            if (!supportedWidth.Contains(h))
                return $"{order.WidthIn}x{h}";

        return null;
    }

    /// <summary>
    /// Cancelled and Cancelling are not end states, so a cancelled order keeps streaming until one
    /// of these three statuses appears.
    /// </summary>
    private static bool IsEnded(GPrintingStatus gPrintingStatus)
    {
        var b = gPrintingStatus switch
        {
            GPrintingStatus.Completed => true,
            GPrintingStatus.FinishedPartly => true,
            GPrintingStatus.Error => true,
            _ => false
        };
        return b;
    }

    public override async Task<GResponse> SetPrinterStatus(GPrinterStatus request, ServerCallContext context)
    {
        try
        {
            const int delay = 1000;
            // The loop body returns on its first pass, so the loop runs at most once. Only a call
            // that is already cancelled before the wait breaks out and gets Success false.
            while (true)
            {
                if (context.CancellationToken.IsCancellationRequested)
                    break;
                await Task.Delay(delay);

                // The addresses are resolved once and then cached, so this does not repeat a DNS
                // lookup on each call.
                var serverIps = ServerIps;

                // When a current status exists, its fields are copied into the request object, which
                // is returned in the response, and IsUpdated is cleared to mark it as consumed. The
                // call returns success after the first wait whether or not a status was found.
                var commonPrinterStatusCurrent = CommonPrinterStatus.GetPrinterStatusesCurrent();
                if(commonPrinterStatusCurrent!=null)
                {
                    request.PrinterId = new GPrinterId
                    {
                        PcName = Environment.MachineName,
                        PcType = GPcType.Pc,
                        PcIp = { serverIps }
                    };
                    request.PrinterName = commonPrinterStatusCurrent.PrinterStatus.PrinterName;
                    request.PrinterState = commonPrinterStatusCurrent.PrinterStatus.PrinterState;
                    request.OrderControllerSize = commonPrinterStatusCurrent.PrinterStatus.OrderControllerSize;
                    request.PrintCount = commonPrinterStatusCurrent.PrinterStatus.PrintCount;
                    request.Message = commonPrinterStatusCurrent.PrinterStatus.Message;
                    commonPrinterStatusCurrent.IsUpdated = false;
                }

                return new GResponse { Success = true, PrinterStatus = commonPrinterStatusCurrent != null ? request : null };
            }
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.Cancelled)
        {
        }

        return new GResponse { Success = false };
    }

    /// <summary>
    /// The stored status is changed in place to Cancelling, and then the cancelled event is raised.
    /// Since Cancelling is not an end state, an open order stream keeps polling until the printing
    /// side reports one.
    /// </summary>
    public override async Task<GResponse> CancelBelnezoOrder(GCancel request, ServerCallContext context)
    {
        // This awaits a task that is already complete, so the method runs synchronously.
        await Task.Delay(0);
        var tuple = OrderStatusManage.GetOrder1(request.Id);
        // An unknown id returns Success false, and no event is raised.
        if (tuple == null)
            return new GResponse
            {
                Success = false
            };

        tuple.Value.Item2.GOrderStatus.PrintingStatus = GPrintingStatus.Cancelling;
        tuple.Value.Item2.GOrderStatus.Isfinished = false;
        tuple.Value.Item2.GOrderStatus.Progress = "Cancelling";

        OnBelnezoOrderCancelled(request.Id);
        return new GResponse
        {
            Success = true
        };
    }

    /// <summary>
    /// Any failure here is swallowed, including a null printer name, which ConcurrentDictionary
    /// rejects. In that case the previous entry stays as it was.
    /// </summary>
    public static void UpdatePaperStatus(string printerName, string printerState, string surface, double width,
        int remaining)
    {
        try
        {
            var paperStatus = new GPaperStatusRoll
            {
                PrinterName = printerName,
                PaperWidth = width,
                MediaSurface = surface,
                PrinterState = printerState,
                Remaining = remaining
            };
            paperStatusDict.AddOrUpdate(printerName, paperStatus, (k, v) => paperStatus);
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// This overload replaces the whole entry, so width, surface and remaining fall back to the
    /// protobuf defaults of 0 and empty string. Blank names are ignored before the dictionary is
    /// touched.
    /// </summary>
    public static void UpdatePaperStatus(string printerName, string printerState)
    {
        if (string.IsNullOrWhiteSpace(printerName)) return;
        try
        {
            var paperStatus = new GPaperStatusRoll
            {
                PrinterName = printerName,
                PrinterState = printerState
            };
            paperStatusDict.AddOrUpdate(printerName, paperStatus, (k, v) => paperStatus);
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Existing entries are never updated. A later call for the same printer with a different model
    /// or PC name has no effect, and PaperSources is always 1.
    /// </summary>
    public static void UpdatePrinterList(string printerName, string pcName, string printerModel)
    {
        var strings = ServerIps;

        if (!printerStatusUpdateDict.ContainsKey(printerName))
            printerStatusUpdateDict.TryAdd(printerName, new GPrinterSetting
            {
                PaperSources = 1,
                PrinterName = printerName,
                PrinterModel = printerModel,
                PrinterId = new GPrinterId
                {
                    PcType = GPcType.Pc,
                    PcName = pcName,
                    PcIp = { strings }
                }
            });
    }

    private static IList<string>? _serverIps = null;

    /// <summary>
    /// Only IPv4 addresses of this host are kept. If the lookup throws, nothing is cached and the
    /// exception reaches the caller. After the first success, later network changes are not seen.
    /// </summary>
    private static IList<string> ServerIps
    {
        get
        {
            if (_serverIps != null) return _serverIps;
            var first = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .Where(p => p.AddressFamily == AddressFamily.InterNetwork);
            IList<string> ips = new List<string>();
            foreach (var ip in first)
            {
	            ips.Add(ip.ToString());
            }
            
            _serverIps = ips;
            return _serverIps;
        }
    }

    /// <summary>
    /// The surface type is converted by its numeric value, so both enums must use the same
    /// numbering.
    /// </summary>
    public static void UpdatePrinterChannelList(Guid id, string printerName, string description, string pageName,
        int pageNumber, double pageWidthIn, double pageHeightIn, SurfaceTypeEnum surfaceTypeEnum)
    {
        var gpagechannel = new GPageChannelSpec
        {
            Printer = printerName,
            Description = description,
            Id = id.ToString(),
            PageName = pageName,
            PageNumber = pageNumber,
            HeightIn = pageHeightIn,
            WidthIn = pageWidthIn,
            PaperSurfaceType = (GPaperSurfaceType)surfaceTypeEnum
        };
        pageChannelDict.AddOrUpdate(id, gpagechannel, (k, v) => gpagechannel);
    }

    /// <summary>
    /// SuccessStatus.Cancelled maps to Cancelling and UserCancelled maps to Cancelled, so only the
    /// latter is final in name. OutOfMedia becomes SelectPrinter, and any value not listed becomes
    /// Error.
    /// </summary>
    internal static GPrintingStatus GetGPrintingStatus(SuccessStatus finishCode)
    {
        return finishCode switch
        {
            SuccessStatus.OK => GPrintingStatus.Idle,
            SuccessStatus.Completed => GPrintingStatus.Completed,
            SuccessStatus.UserCancelled => GPrintingStatus.Cancelled,
            SuccessStatus.FinishedPartly => GPrintingStatus.FinishedPartly,
            SuccessStatus.Cancelled => GPrintingStatus.Cancelling,
            SuccessStatus.Error => GPrintingStatus.Error,
            SuccessStatus.Printing => GPrintingStatus.Printing,
            SuccessStatus.OutOfMedia => GPrintingStatus.SelectPrinter,
            _ => GPrintingStatus.Error
        };
    }

    /// <summary>
    /// This returns true as soon as one of the four fields differs from the new values, checked in
    /// order. For example, Printed 3 against a count of 4 returns true without looking at the rest.
    /// Equal values in all four fields return false.
    /// </summary>
    private static bool CheckUpdate(GOrderStatus orderFirstOrDefault, int count, string message, bool isFinished,
        SuccessStatus finishCode)
    {
        var printingStatus = GetGPrintingStatus(finishCode);
        if (orderFirstOrDefault.Printed != count)
            return true;
        if (orderFirstOrDefault.PrintingStatus != printingStatus)
            return true;

        if (orderFirstOrDefault.Progress != message)
            return true;

        if (orderFirstOrDefault.Isfinished != isFinished)
            return true;

        return false;
    }

    /// <summary>
    /// The status is stored under the PC name, so statuses for different printers on the same PC
    /// overwrite one another. IsUpdated is set so the entry counts as new until SetPrinterStatus
    /// clears it.
    /// </summary>
    public static void UpdatePrinterStatus(GPrinterStatus printerStatus)
    {
        PrinterStatusCurrent printerStatusCurrent = new PrinterStatusCurrent();
        printerStatusCurrent.PrinterStatus = printerStatus;
        printerStatusCurrent.IsUpdated = true;
        CommonPrinterStatus.AddOrUpdatePrinterStatus(printerStatus.PrinterId.PcName, printerStatusCurrent);

    }

    public static void UpdatePrinterStatus(string printerName, string pcName, string message)
    {
        // The caller supplies the PC name, but the addresses are always this machine's, so the two
        // can refer to different hosts.
        var myIp = ServerIps;

        GPrinterStatus gPrinterStatus = new GPrinterStatus
        {
            PrinterId = new GPrinterId
            {
                PcName = pcName,
                PcType = GPcType.Pc,
                PcIp = { myIp }
            },
            Message = message,
            PrinterName = printerName
        };
        
        PrinterStatusCurrent printerStatusCurrent = new PrinterStatusCurrent();
        printerStatusCurrent.PrinterStatus = gPrinterStatus;
        printerStatusCurrent.IsUpdated = true;
        CommonPrinterStatus.AddOrUpdatePrinterStatus(pcName, printerStatusCurrent);
    }

    /// <summary>
    /// Each entry goes through the single-status overload in list order, so later entries for the
    /// same PC name win. The method always returns true.
    /// </summary>
    public static bool UpdatePrinterStatus(IList<GPrinterStatus> printerStatus)
    {
        foreach (var s in printerStatus)
        {
            UpdatePrinterStatus(s);
        }

        return true;
    }

    /// <summary>
    /// This pairs a protobuf status with an IsPrinted flag. It appears as Item2 of the tuple
    /// returned by GetOrder1 in CancelBelnezoOrder.
    /// </summary>
    internal record OrderStatus(GOrderStatus GOrderStatus)
    {
        public bool IsPrinted { get; set; }
    }


    /// <summary>
    /// This returns a copy with the count appended to the progress text. For example, "Printing"
    /// with 2 of 5 printed becomes "Printing 2/5". An unknown id yields only "Status unknown", with
    /// every other field left at its default.
    /// </summary>
    private static GOrderStatus GetOrderStatus(string remoteOrderId)
    {
        var orderStatus = OrderStatusManage.GetGOrderStatus(remoteOrderId);
        if (orderStatus is null)
            return new GOrderStatus
            {
                Progress = "Status unknown"
            };

        return new GOrderStatus
        {
            OrderId = remoteOrderId,
            Progress = $"{orderStatus.Progress} {orderStatus.Printed}/{orderStatus.Total}",
            Printed = orderStatus.Printed,
            Isfinished = orderStatus.Isfinished,
            Total = orderStatus.Total,
            PrintingStatus = orderStatus.PrintingStatus
        };
    }


    /// <summary>
    /// Handlers run synchronously on the calling RPC thread, so an exception thrown by a subscriber
    /// propagates into that RPC method.
    /// </summary>
    private static void OnBelnezoPrintOrderReceived(GPrintOrder e)
    {
        sldPrintOrderRecieved?.Invoke(null, e);
    }

    private static void OnBelnezoPageOrderReceived(GPageOrder pageOrder)
    {
        sldPageOrderReceived?.Invoke(null, pageOrder);
    }

    private static void OnBelnezoOrderCancelled(string orderid)
    {
        sldOrderCancelled?.Invoke(null, orderid);
    }


    /// <summary>
    /// This wraps the values in an SldResponse as given. Validation happens only in SetResponseUrl.
    /// </summary>
    private static void OnBelnezoResponseUrl(string url, int port, bool isActive)
    {
        sldResponseUrl?.Invoke(null, new SldResponse
        {
            isActive = isActive,
            port = port,
            url = url
        });
    }

    private static void OnBelnezoRequestSettingsEvent()
    {
        sldRequestSettingsEvent?.Invoke(null, EventArgs.Empty);
    }
}
