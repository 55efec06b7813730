using System.Runtime.InteropServices;
using D700D800Wrapper;
using D700D800Wrapper.Common;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

/// <summary>
/// Runs 003's P/Invoke wrappers on the printer SDK stand-in (stubs/PsmSdk). The stand-in's state is
/// process-wide, so every test that opens the SDK belongs to this collection.
/// </summary>
[Collection("PsmSdk")]
public class PsmSdkTests
{
    [DllImport("libc", EntryPoint = "setenv")]
    internal static extern int SetNativeEnvironment(string name, string value, int overwrite);

    [DllImport("libc", EntryPoint = "unsetenv")]
    internal static extern int UnsetNativeEnvironment(string name);

    private static PSM_REGISTEREDPRINTER[] Enum(Func<PSM_REGISTEREDPRINTER[]?, uint, (PSMERROR, nint)> call)
    {
        var (error, needed) = call(null, 0);
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, error);
        var printers = new PSM_REGISTEREDPRINTER[needed / Marshal.SizeOf<PSM_REGISTEREDPRINTER>()];
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, call(printers, (uint)needed).Item1);
        return printers;
    }

    [Fact]
    public void InstanceEnumeratesOpensAndReadsStatusAndPacks()
    {
        // the printers are set for this test only; the other tests see the stand-in's default ones
        SetNativeEnvironment("PSM_STUB_PRINTERS", "SL-D700:Shop D700:S700;SL-D800:Shop D800:S800;SL-D1000:Shop D1000:S1000", 1);
        var info = new D700D800Wrapper.Define.D8001000.PSM_SDKINSTANCEINFO { SDKVersion = PSMSDKLib.PSM_INTERFACE_VERSION };
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_InitInstance());
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_InitInstanceEx(ref info));
        try
        {
            var d700 = Enum((a, cb) => { nint n = 0; return (PSM_SDKD700.PSM_EnumRegisteredPrinters(a, cb, ref n), n); });
            var d800 = Enum((a, cb) => { nint n = 0; return (PSMSDKLib.PSM_EnumRegisteredPrinters(a, cb, ref n), n); });
            var only = Assert.Single(d700);
            Assert.Equal(("Shop D700", "SL-D700", "S700"), (only.szPrinterName, only.szModelName, only.szSerialNo));
            Assert.False(string.IsNullOrEmpty(only.szUSBID));
            Assert.Equal(new[] { "Shop D800", "Shop D1000" }, d800.Select(p => p.szPrinterName));

            nint handle = 0, other = 0;
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_OpenPrinter("Shop D700", ref handle, null, null, null, null));
            Assert.Equal(PSMERROR.PSMERROR_INVALIDPRINTER, PSMSDKLib.PSM_OpenPrinter("Shop D700", ref other, null, null, null, null));
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_OpenPrinter("Shop D1000", ref other, null, null, null, null));

            var status = new PSM_PRINTERSTATUS { Status = PSM_STATUS.PSM_STATUS_ERROR };
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_GetPrinterStatus(handle, ref status));
            Assert.Equal("Standby", StatusHelper.GetPrinterResultStatus(status, out var ready));
            Assert.True(ready);

            var printer = new PSM_INFO_PRINTER();
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_GetPrinterInformation(other, PSM_INFO_ID.PSM_INFO_ID_PRINTER, ref printer));
            Assert.Equal(("SL-D1000", "S1000"), (printer.ModelName, printer.SerialNumber));

            var pack = new D700D800Wrapper.Define.D700.PSM_INFO_PACK1();
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_GetPack1Information(handle, PSM_INFO_ID.PSM_INFO_ID_PACK1, ref pack));
            Assert.Equal((152, 8), (pack.InfoPaper.PaperWidth, pack.InfoInkCartridge.InkRemainingAmount.Length));
            Assert.True(pack.InfoPaper.PaperRemaining > 0 && pack.InfoInkCartridge.InkRemainingAmount[0] > 0 && pack.InfoMaintenanceTank.MaintenanceTank > 0);
            var pack2 = new D700D800Wrapper.Define.D8001000.PSM_INFO_PACK2();
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_GetPack2Information(other, PSM_INFO_ID.PSM_INFO_ID_PACK2, ref pack2));
            Assert.Equal(210, pack2.InfoPaper.PaperWidth);
            Assert.Equal(pack2.InfoInkCartridge.InkRemainingAmount[0], pack2.InfoInkCartridge.InkRemainingAmount[5]);

            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_ClosePrinter(handle));
            var closed = PSM_SDKD700.PSM_GetPrinterStatus(handle, ref status);
            Assert.Equal("Invalid printer.", StatusHelper.GetError(closed));
            Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_ClosePrinter(other));
        }
        finally
        {
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
            UnsetNativeEnvironment("PSM_STUB_PRINTERS");
        }
    }

    [Fact]
    public void StatusHelperGivesTextForStatusAndError()
    {
        Assert.Equal("Offline", StatusHelper.GetPrinterResultStatus(new PSM_PRINTERSTATUS { Status = PSM_STATUS.PSM_STATUS_OFFLINE }, out var ready));
        Assert.False(ready);
        Assert.Equal("The printer is busy.", StatusHelper.GetError(PSMERROR.PSM_OPT_DEVICE_BUSY));
        Assert.Equal("", StatusHelper.GetError(PSMERROR.PSM_ERROR_SUCCESS));
        Assert.Equal("Unknown error", StatusHelper.GetError(PSMERROR.PSMERROR_DLL_LOADERROR));
    }
}
