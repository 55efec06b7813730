/*
 * Sends printer settings and printer, paper, ink and maintenance status reports from this machine
 * to a gRPC status service, and reports failures through an event. SetChannel must run first: it
 * builds or reuses a channel for the given server and creates the service client that the Call
 * methods need. Without it, each Call method raises "Missing client" and returns false. Every
 * request carries an identity made from the constructor's PC name and the local IPv4 addresses,
 * which are looked up once and then kept. A Call method returns the service's Success flag, or
 * false when it handles a failure itself.
 */
using Grpc.Core;
using Grpc.Net.Client;
using ProtoLibrary.ImageflowServices;
using static ProtoLibrary.ImageflowServices.ImageflowStatusService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;


namespace GRpcClient
{
    /// <summary>
    /// Each instance sends to whichever server its last SetChannel call selected, with the port
    /// fixed at construction.
    /// </summary>
    public class RpcClient
    {
        private string _port;
        private string _pcName;
        /// <summary>
        /// Stays null until SetChannel runs, and each Call method checks for that first.
        /// </summary>
        private ImageflowStatusServiceClient _sldOrderClient;
        /// <summary>
        /// Cache for ServerIps, filled on first access and never refreshed.
        /// </summary>
        private IList<string> _serverIps;

        public RpcClient(string pcName, string port)
        {
            _pcName = pcName;
            _port = port;
        }
        /// <summary>
        /// Static, so every instance shares these channels, and channels are never removed or
        /// disposed. The key is the server string alone.
        /// </summary>
        private static Dictionary<string, GrpcChannel> grpcChannels = new Dictionary<string, GrpcChannel>();
        public void SetChannel(string server)
        {
            GrpcChannel grpcChannel;
            if (!grpcChannels.TryGetValue(server, out grpcChannel))
            {
                // Pooled connections are never closed for idleness. A keep-alive ping goes out
                // after 60 seconds of inactivity, and the connection is dropped if no reply comes
                // within 30 seconds. Extra HTTP/2 connections can open when one connection's
                // stream limit is reached.
                var httpHandler = new SocketsHttpHandler
                {
                    PooledConnectionIdleTimeout = Timeout.InfiniteTimeSpan,
                    KeepAlivePingDelay = TimeSpan.FromSeconds(60),
                    KeepAlivePingTimeout = TimeSpan.FromSeconds(30),
                    EnableMultipleHttp2Connections = true,
                };

                grpcChannel = GrpcChannel.ForAddress("http://" + server + ":" + _port, new GrpcChannelOptions()
                {
                    HttpHandler = httpHandler,
                    Credentials = Grpc.Core.ChannelCredentials.Insecure,
                    MaxSendMessageSize = int.MaxValue,
                    MaxReceiveMessageSize = int.MaxValue,
                });


                grpcChannels.Add(server, grpcChannel);
            }

            // A new client is made on every call, even when the channel comes from the cache, so
            // calling again with another server redirects this instance.
            _sldOrderClient = new ImageflowStatusServiceClient(grpcChannel);

        }
        /// <summary>
        /// Builds a fresh identity for each request, marked as a general PC, and puts every cached
        /// local IPv4 address into PcIp.
        /// </summary>
        private GPrinterId GetGPrinterId
        {
            get
            {
                var ips = ServerIps;
                var id = new GPrinterId()
                {
                    PcType = GPcType.General,
                    PcName = _pcName,
                };
                id.PcIp.Add(ips);
                return id;
            }

        }

        /// <summary>
        /// The printerId argument is sent as PrinterName, and PaperSources is always 1. Unlike the
        /// status methods, this one catches every exception and returns false after reporting it.
        /// </summary>
        public async Task<bool> CallSldPrinterSettings(string printerId, string printerModel, bool isEnabled)
        {
            if (_sldOrderClient == null)
            {
                OnReportErrorEvent("Missing client");
                return false;
            }
            GPrinterSetting gPrinterProperty = new GPrinterSetting()
            {
                PrinterId = GetGPrinterId,
                PrinterModel = printerModel,
                PrinterName = printerId,
                PaperSources = 1,
                IsEnabled = isEnabled
            };
            try
            {
                var response = await _sldOrderClient.SetPrinterSettingAsync(gPrinterProperty);
                return response.Success;
            }
            catch (RpcException ex)
            {
                // Cancellation gets a fixed message. Any other RPC failure reports the server's
                // status detail text.
                if (ex.StatusCode == StatusCode.Cancelled)
                {
                    OnReportErrorEvent("Operation Cancelled.");
                }
                else
                {
                    var str = ex.Status.Detail;
                    OnReportErrorEvent(str);
                }
            }
            catch (Exception msg)
            {
                OnReportErrorEvent(msg.Message);
            }
            return false;
        }

        /// <summary>
        /// The outer handler catches only cancelled RPCs, so any other failure of the call
        /// propagates to whoever awaits this task. The inner handlers surround only the read of
        /// Success.
        /// </summary>
        public async Task<bool> CallSldPrinterStatuses(string printerId, long orderControllerSize, int printCount, long printerState, string message)
        {
            if (_sldOrderClient == null)
            {
                OnReportErrorEvent("Missing client");
                return false;
            }


            // As in the other calls, printerId goes into PrinterName, while PrinterId holds the
            // machine identity.
            GPrinterStatus printerStatus = new GPrinterStatus()
            {
                Message = message,
                OrderControllerSize = orderControllerSize,
                PrinterId = GetGPrinterId,
                PrinterName = printerId,
                PrintCount = printCount,
                PrinterState = printerState,
            };
            try
            {
                var response = await _sldOrderClient.SetPrinterStatusAsync(printerStatus);

                try
                {
                    return response.Success;

                }
                catch (RpcException ex)
                {
                    var str = ex.Status.Detail;
                    OnReportErrorEvent(str);
                }
                catch (Exception msg)
                {
                    OnReportErrorEvent(msg.Message);
                }
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
            {
                //this exception comes when cancelation token is set. any other exception should be notified as error in UI
                OnReportErrorEvent("Operation Cancelled.");
            }
            return false;
        }
        /// <summary>
        /// Sends one paper report per call, with the same null check, identity and error handling
        /// as CallSldPrinterStatuses.
        /// </summary>
        public async Task<bool> CallSldPaperStatuses(string printerId, double paperWidth, GPaperSurface paperSurface, GPaperSource paperSource, GPaperPrintState paperPrintState, string sourceName)
        {
            if (_sldOrderClient == null)
            {
                OnReportErrorEvent("Missing client");
                return false;
            }

            DateTime.Now.ToString();
            GPaperStatus gPaperStatus = new GPaperStatus()
            {
                PrinterId = GetGPrinterId,
                PrinterName = printerId,
                PaperWidth = paperWidth,
                PaperSurface = paperSurface,
                PaperSource = paperSource,
                PaperState = paperPrintState,
                SourceName = sourceName
            };
            try
            {
                var response = await _sldOrderClient.SetPaperStatusAsync(gPaperStatus);
                try
                {
                    return response.Success;
                }
                catch (RpcException ex)
                {
                    var str = ex.Status.Detail;
                    OnReportErrorEvent(str);
                }
                catch (Exception msg)
                {
                    OnReportErrorEvent(msg.Message);
                }
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
            {
                //this exception comes when cancelation token is set. any other exception should be notified as error in UI
                OnReportErrorEvent("Operation Cancelled.");
            }
            return false;
        }
        /// <summary>
        /// The status message is built inline inside the try. Only a cancelled RPC is reported and
        /// turned into false.
        /// </summary>
        public async Task<bool> CallSldInkStatus(string printerId, GInkColor inkColor, GInkState inkState, int percent)
        {
            if (_sldOrderClient == null)
            {
                OnReportErrorEvent("Missing client");
                return false;
            }
            DateTime.Now.ToString();
            try
            {
                var response = await _sldOrderClient.SetInkStatusAsync(new GInkStatus()
                {
                    PrinterId = GetGPrinterId,
                    PrinterName = printerId,
                    Color = inkColor,
                    InkState = inkState,
                    Percent = percent
                });
                try
                {
                    return response.Success;
                }
                catch (RpcException ex)
                {
                    var str = ex.Status.Detail;
                    OnReportErrorEvent(str);
                }
                catch (Exception msg)
                {
                    OnReportErrorEvent(msg.Message);
                }
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
            {
                //this exception comes when cancelation token is set. any other exception should be notified as error in UI
                OnReportErrorEvent("Operation Cancelled.");
            }
            return false;
        }
        /// <summary>
        /// Reports the maintenance ink state and usage count for one printer. Error handling
        /// matches the other status calls.
        /// </summary>
        public async Task<bool> CallSldMaintStatus(string printerId, GInkState inkState, int usage)
        {
            if (_sldOrderClient == null)
            {
                OnReportErrorEvent("Missing client");
                return false;
            }

            try
            {
                var response = await _sldOrderClient.SetMaintStatusAsync(new GMaintStatus()
                {
                    PrinterId = GetGPrinterId,
                    PrinterName = printerId,
                    InkState = inkState,
                    Usage = usage
                });
                try
                {
                    return response.Success;
                }
                catch (RpcException ex)
                {
                    var str = ex.Status.Detail;
                    OnReportErrorEvent(str);
                }
                catch (Exception msg)
                {
                    OnReportErrorEvent(msg.Message);
                }
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
            {
                //this exception comes when cancelation token is set. any other exception should be notified as error in UI
                OnReportErrorEvent("Operation Cancelled.");
            }
            return false;
        }

        /// <summary>
        /// Subscribers receive the error text, with this client as sender.
        /// </summary>
        public event ReportError ReportErrorEvent;

        /// <summary>
        /// Does nothing when there are no subscribers. Derived classes can override it to change
        /// how errors are reported.
        /// </summary>
        protected virtual void OnReportErrorEvent(string error)
        {
            ReportErrorEvent?.Invoke(this, error);
        }

        private IList<string> ServerIps
        {
            get
            {
                if (_serverIps != null)
                {
                    return _serverIps;
                }

                var ips = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .Where(p => p.AddressFamily == AddressFamily.InterNetwork);

                // The list is assigned before it is filled, and later accesses return it without
                // another DNS lookup.
                _serverIps = new List<string>();
                foreach (var ip in ips)
                {
                    _serverIps.Add(ip.ToString());
                }

                return _serverIps;
            }
        }


    }

    /// <summary>
    /// The signature of ReportErrorEvent handlers. The error argument is a message string, not an
    /// exception.
    /// </summary>
    public delegate void ReportError(object sender, string error);

}
