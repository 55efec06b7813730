using System.Text;
using BeltaLix.Data;
using BeltaLix.Enums;
using GarveVex;
using PicWrapper64;

namespace Tests;

/// <summary>
/// 005 PicInterop on the PicWrapper64 stand-in, whose printers are the SDK stand-in's list
/// (PSM_STUB_PRINTERS); set here for this process's managed environment and restored after.
/// </summary>
[Collection("PsmSdk")]
public class PicInteropTests
{
    private static void WithPrinters(Action test)
    {
        var before = Environment.GetEnvironmentVariable("PSM_STUB_PRINTERS");
        Environment.SetEnvironmentVariable("PSM_STUB_PRINTERS", "SL-D700:Pic D700:P1;SL-D1000:Pic D1000:P2");
        try
        {
            test();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PSM_STUB_PRINTERS", before);
        }
    }

    [Fact]
    public void GetMedias_lists_each_known_printers_media_and_leaves_out_unknown_printers() => WithPrinters(() =>
    {
        var medias = PicInterop.GetMedias(new[]
        {
            ("Pic D700", PrinterModelEnum.D700, (nint)0x10),
            ("Nobody", PrinterModelEnum.D800, (nint)0x20),
            ("Pic D1000", PrinterModelEnum.D1000, (nint)0x30),
        });

        Assert.Equal(new[] { "Pic D700", "Pic D1000" }, medias.Select(m => m.PrinterName));
        Assert.Equal((nint)0x30, medias[1].Handle);
        Assert.Equal(new[] { 700, 701, 702 }, medias[0].MediaRecords.Keys.Order());
        Assert.Equal("ProMatte", medias[1].GetMediaName(730));
    });

    [Fact]
    public void GetDevMode_builds_a_block_that_reads_back_its_size_media_and_source() => WithPrinters(() =>
    {
        using var picInterop = new PicInterop();
        var devMode = picInterop.GetDevMode("Pic D700", 1520, 1020, 7, 701, false, SLDPrintQuality.Standard, true,
            out var realSize, out var x, out var y, out var dpi, out var message);

        Assert.Equal("", message);
        Assert.Equal("Pic D700", Encoding.Unicode.GetString(devMode, 0, 64).TrimEnd('\0'));
        Assert.Equal((1205, 1795, 0, 0, 300), (realSize.Width, realSize.Height, x, y, dpi));
        Assert.Equal(((int?)701, (short?)7, (int)PaperColorManagement.PIC_PWS_COLOR_SYSTEM), PicInterop.GetMedia(devMode, "Pic D700"));
        var wrapper = new PicWrapperClass();
        Assert.True(wrapper.GetDevModeInfo(ref devMode, "Pic D700", out var info));
        Assert.Equal((1020, 1520), (info.paperWidth, info.paperLength));

        var bordered = picInterop.GetDevMode("Pic D700", 1520, 1020, 7, 701, true, SLDPrintQuality.Quality, false,
            out realSize, out x, out y, out dpi, out _);
        Assert.Equal((2268, 3449, 71, 71, 600), (realSize.Width, realSize.Height, x, y, dpi));
        Assert.Equal((int)PaperColorManagement.PIC_PWS_COLOR_NONE, PicInterop.GetMedia(bordered, "Pic D700").colorMode);

        var refused = picInterop.GetDevMode("Pic D700", 1520, 1020, 7, 730, false, SLDPrintQuality.Standard, true,
            out _, out _, out _, out _, out message);
        Assert.Empty(refused);
        Assert.Contains("730", message);
    });
}
