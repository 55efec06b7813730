using System.Runtime.InteropServices;
using D700D800Wrapper;
using D700D800Wrapper.Common;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

/// <summary>
/// 003's status texts, and the native environment that the printer SDK stand-in (stubs/PsmSdk) reads
/// its printers from. The stand-in's state is process-wide, so every test that opens the SDK belongs
/// to this collection.
/// </summary>
[Collection("PsmSdk")]
public class PsmSdkTests
{
    [DllImport("libc", EntryPoint = "setenv")]
    internal static extern int SetNativeEnvironment(string name, string value, int overwrite);

    [DllImport("libc", EntryPoint = "unsetenv")]
    internal static extern int UnsetNativeEnvironment(string name);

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
