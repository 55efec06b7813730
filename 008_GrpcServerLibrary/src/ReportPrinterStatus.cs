/*
 * Declares the handler signature for reporting printer status with a PC name.
 */
using ProtoLibrary.ImageflowServices;

namespace GrpcServerLibrary;

public delegate void ReportPrinterStatus(object sender, string pcName, GPrinterStatus printerStatus);
