/*
 * Sends this PC's printer settings and its printer, paper, ink and maintenance-tank status to a
 * remote server through the gRPC client. Each Local class holds one kind of status. Its setters
 * raise IsChanged only when a value really changes, so a caller can send just what changed and
 * clear the flag itself. Each Send method needs gRpcClient to be set first; without it the method
 * returns false and makes no call. Failures are logged to MessageMonitor under the Server title
 * instead of being thrown.
 */
using GRpcClient;
using ProtoLibrary.ImageflowServices;
using BeltaLix.Enums;
using BeltaLix.OrderStatus;
using SureLabInterfaces;

namespace SLDStatus.ServiceMonitor;

public class MonitorSetting
{
    /// <summary>
    /// Stays null until a caller assigns it, and every Send method checks it before calling.
    /// </summary>
    public RpcClient? gRpcClient;


    public MonitorSetting()
    {
    }



    #region changed to grpc

    /// <summary>
    /// Sends only the name, model and IsEnabled; HasUpper and PrinterMessage are not part of the
    /// call. Returns true only when the call itself returns true.
    /// </summary>
    public async Task<bool> SendPrinterSettings(LocalPrinterSettings localPrinterSettings)
    {
        if (gRpcClient == null)
        {
            return false;
        }
        try
        {
            if (await gRpcClient.CallSldPrinterSettings(localPrinterSettings.PrinterName, localPrinterSettings.PrinterModel, localPrinterSettings.IsEnabled))
            {
                return true;
            }
        }
        catch (Grpc.Core.RpcException ex)
        {
            // An RpcException is logged with its status code only, while any other exception is
            // logged with the printer name and message. Both fall through to false.
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Error sending printer settings data {ex.StatusCode}");
        }
        catch (Exception exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, "Error sending printer settings data " + localPrinterSettings.PrinterName + " " + exception.Message);
        }
        return false;
    }

    /// <summary>
    /// Each setter that changes a value sets IsChanged, and nothing in this class clears it again.
    /// </summary>
    public class LocalPrinterSettings
    {
        private string _printerMessage;

        public string PrinterName { get; set; }
        public string PrinterModel { get; set; }
        /// <summary>
        /// IsChanged has a plain setter, so it can also be cleared from outside.
        /// </summary>
        public bool IsChanged { get; set; }
        
        private bool _hasUpper;

        public bool HasUpper
        {
            get { return _hasUpper; }
            set
            {
                if (value == _hasUpper) return;
                _hasUpper = value;
                IsChanged = true;
            }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled) return;
                _isEnabled = value;
                IsChanged = true;
            }
        }

        public string PrinterMessage
        {
            get { return _printerMessage; }
            set
            {
                if (value == _printerMessage) return;
                _printerMessage = value;
                IsChanged = true;
            }
        }
    }

    /// <summary>
    /// Sends the id, order controller size, print count, state as its uint value, and message.
    /// Errors are handled as in SendPrinterSettings.
    /// </summary>
    public async Task<bool> SendPrinterStatus(LocalPrinterStatus localPrinterStatus)
    {
        if (gRpcClient == null)
        {
            return false;
        }
        try
        {
             if(await gRpcClient.CallSldPrinterStatuses(localPrinterStatus.PrinterId, localPrinterStatus.OrderControllerSize, localPrinterStatus.PrintCount, (uint)localPrinterStatus.PrinterState, localPrinterStatus.PrinterMessage))
            {
                return true;
            }
        }
        catch (Grpc.Core.RpcException ex)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, $"Error sending printer status data {ex.StatusCode}");
        }
        catch (Exception exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, "Error sending printer status data " + localPrinterStatus.PrinterId + " " + exception.Message);
        }
        return false;
    }

    public class LocalPrinterStatus
    {
        public bool IsChanged
        {
            get => isChanged;
            set { isChanged = value; }
        }
        public string PrinterId { get; set; }

        private PrinterState _printerState;
        private string _printerMessage = string.Empty;
        /// <summary>
        /// Starts true, so a new printer status counts as changed before any setter runs; the other
        /// status classes start false.
        /// </summary>
        private bool isChanged = true;

        public PrinterState PrinterState
        {
            get => _printerState;
            set
            {
                if (value == _printerState) return;
                _printerState = value;
                IsChanged = true;
            }
        }

        public string PrinterMessage {
            get => _printerMessage;
            set
            {
                if (value == _printerMessage) return;
                _printerMessage = value;
                IsChanged = true;
            }
        }

        private long _orderControllerSize;

        public long OrderControllerSize
        {
            get { return _orderControllerSize; }
            set
            {
                if (value == _orderControllerSize) return;
                _orderControllerSize = value;
                IsChanged = true;
            }
        }

        private int _printCount;

        public int PrintCount
        {
            get { return _printCount; }
            set
            {
                if (value == _printCount) return;
                _printCount = value;
                IsChanged = true;
            }
        }

    }

    public class LocalPaperStatus
    {
        private double _paperWidth;
        private string _paperSurface;
        private MediaSource _mediaSource;
        private byte _paperState1;
        private bool isChanged;
        public string PrinterId { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to "Roll" until a caller names the source.
        /// </summary>
        public string SourceName { get; set; } = "Roll";
        public LocalPaperStatus(MediaSource mediaSource)
        {
            _mediaSource = mediaSource;
        }
        public bool IsChanged { get => isChanged; set { isChanged = value; } }
        public int PaperNumber { get; set; }
        public string PaperSurface
        {
            get { return _paperSurface; }
            set
            {
                // object.Equals compares by value here: string contents for the surface, and for
                // the width even NaN equals NaN, so repeating a value never flags a change.
                if (object.Equals(value, _paperSurface)) return;
                _paperSurface = value;
                IsChanged = true;
            }
        }
        public double PaperWidthMm
        {
            get { return _paperWidth; }
            set
            {
                if (object.Equals(value, _paperWidth)) return;
                _paperWidth = value;
                IsChanged = true;
            }
        }

        public byte PaperState
        {
            get => _paperState1;
            set
            {
                if (value == _paperState1) return;
                _paperState1 = value;
                IsChanged = true;
            }
        }
        public MediaSource MediaSource
        {
            get { return _mediaSource; }
            set
            {
                if (value == _mediaSource)
                    return;
                _mediaSource = value;
                IsChanged = true;
            }
        }
    }


    /// <summary>
    /// Returns false without a client or while PaperSurface is still null, null when the call
    /// throws, and otherwise the call's own result.
    /// </summary>
    public async Task<bool?> SendPaperStatus(LocalPaperStatus localPaperStatus)
    {
        if (gRpcClient == null)
            return false;
        if (localPaperStatus.PaperSurface == null)
            return false;

        try
        {
            var gPaperSurface = new GPaperSurface { MediaNumber = localPaperStatus.PaperNumber, MediaSurface = localPaperStatus.PaperSurface };

            // Lower maps to Source2 and every other MediaSource maps to Source1. PaperState's byte
            // is cast straight to GPaperPrintState.
            return await gRpcClient.CallSldPaperStatuses(localPaperStatus.PrinterId, localPaperStatus.PaperWidthMm,
                                                        gPaperSurface, localPaperStatus.MediaSource == MediaSource.Lower ? GPaperSource.Source2 : GPaperSource.Source1,
                                                        (GPaperPrintState)localPaperStatus.PaperState, localPaperStatus.SourceName);


        }
        catch (Exception exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, "Error sending data " + localPaperStatus.PrinterId + " " + exception.Message);
            // For bool? the default is null, which separates a thrown call from a false result.
            return default;
        }
    }


    public class LocalInkStatus
    {
        private GInkState _inkState;
        private GInkColor _color;
        private bool _isChanged;
        private byte _percent;
        private string _printerId = string.Empty;

        /// <summary>
        /// A new ink status starts in Normal state at 0 percent, not marked as changed.
        /// </summary>
        public LocalInkStatus(GInkColor color)
        {
            _inkState = GInkState.Normal;
            _color = color;
        }

        public bool IsChanged
        {
            get => _isChanged;
            set { _isChanged = value; }
        }

        public string PrinterId
        {
            get => _printerId;
            set => _printerId = value;
        }

        public byte Percent
        {
            get { return _percent; }
            set
            {
                if (value == _percent) return;
                _percent = value;
                IsChanged = true;
            }
        }
        public GInkState InkState
        {
            get { return _inkState; }
            set
            {
                if (value == _inkState) return;
                _inkState = value;
                IsChanged = true;
            }
        }

        public GInkColor Color
        {
            get { return _color; }
            set
            {
                if (value == _color) return;
                _color = value;
                IsChanged = true;
            }
        }
    }
    /// <summary>
    /// Returns false without a client, null when the call throws, and otherwise the call's result.
    /// </summary>
    public async Task<bool?> SendInkStatus(LocalInkStatus localInkStatus)
    {
        if (gRpcClient == null)
        {
            return false;
        }

        try
        {
            var ret = await gRpcClient.CallSldInkStatus(localInkStatus.PrinterId, localInkStatus.Color, localInkStatus.InkState, localInkStatus.Percent);
            return ret;
        }
        catch (Exception exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, "Error sending ink data " + localInkStatus.PrinterId + " " + exception.Message);
            return null;
        }
    }
    /// <summary>
    /// The same change-tracking pattern for the maintenance tank; its state uses GInkState and
    /// starts as Normal.
    /// </summary>
    public class LocalMaintStatus
    {
        private GInkState _state;
        private byte _usage;
        private bool _isChanged;
        private string _printerId = string.Empty;

        public LocalMaintStatus()
        {
            _state = GInkState.Normal;
        }

        public bool IsChanged
        {
            get => _isChanged;
            set { _isChanged = value; }
        }

        /// <summary>
        /// Read from the machine name on every get; SendMaintStatus does not send it.
        /// </summary>
        public string PcName
        {
            get => Environment.MachineName;
        }
        public string PrinterId
        {
            get => _printerId;
            set => _printerId = value;
        }

        public byte Usage
        {
            get { return _usage; }
            set
            {
                if (value == _usage) return;
                _usage = value;
                IsChanged = true;
            }
        }
        public GInkState State
        {
            get { return _state; }
            set
            {
                if (value == _state) return;
                _state = value;
                IsChanged = true;
            }
        }
    }

    /// <summary>
    /// Sends the id, state and usage, with the same three outcomes as SendInkStatus.
    /// </summary>
    public async Task<bool?> SendMaintStatus(LocalMaintStatus localMaintStatus)
    {
        if (gRpcClient == null)
        {
            return false;
        }

        try
        {
            var ret = await gRpcClient.CallSldMaintStatus(localMaintStatus.PrinterId, localMaintStatus.State, localMaintStatus.Usage);
            return ret;
        }
        catch (Exception exception)
        {
            MessageMonitor.AddMessage(MessageMonitor.MessageTitle.Server, "Error sending Maint tank data " + localMaintStatus.PrinterId + " " + exception.Message);
            return null;
        }
    }


    #endregion

}
