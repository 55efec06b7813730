using D700D800Wrapper.Common;
using GarveVex;
using ImageManage;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.DevModeManage;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderStatus;
using BeltaLix.Processor;
using BeltaLix.Status;
using SLDOutput.DevMode;

namespace SLDOutput;

/// <summary>
/// Outcome of a print run.
/// </summary>
public enum PrintResult
{
    Success,
    Cancelled,
    Failed
}

public enum PrintType
{
    Job,
    Print
}

/// <summary>
/// Also declares Dispose with new, so calls made through this interface bind to its own member
/// rather than IDisposable's.
/// </summary>
public interface IPrintSld : IDisposable
{
    #region Events

    event Progress? MivolixProgress;

    #endregion

    #region Public Methods

    SuccessStatus CancelJob();

    (bool success, string response) PrepareJob(SldOrder printOrder, int pageWidthMm, string printerName);

    PrintingResult WritePrintOrder(SldOrder sldOrder, string tempFolder);

    new void Dispose();

    #endregion

    #region Properties

    /// <summary>
    /// Set by the caller to make a running print stop.
    /// </summary>
    CancellationToken Token { get; set; }

    bool IsCancelling { get; set; }

    #endregion
}
