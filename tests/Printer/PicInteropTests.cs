/*
 * Exercises PicInterop's media and driver-settings queries against a printer list that the
 * PSM_STUB_PRINTERS environment variable supplies. Each test runs inside WithPrinters, so it sees
 * a known pair of printers. The tests pass tuples of name, model and handle to check which
 * printers are kept. The driver settings that GetDevMode returns are read back through GetMedia.
 */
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
    /// <summary>
    /// The earlier value is saved before it is overwritten. The finally block puts it back even
    /// when an assertion throws, and restoring a null value removes the variable.
    /// </summary>
    private static void WithPrinters(Action test)
    {
        var before = Environment.GetEnvironmentVariable("PSM_STUB_PRINTERS");
        // Entries are separated by ';' and each has three ':'-separated fields; only Pic D700 and
        // Pic D1000 are named, so a printer called Nobody is unknown.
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
        // The second result is Pic D1000, and it carries the handle from its own input tuple
        // rather than from its position in the input.
        Assert.Equal((nint)0x30, medias[1].Handle);
        Assert.Equal(new[] { 700, 701, 702 }, medias[0].MediaRecords.Keys.Order());
        Assert.Equal("ProMatte", medias[1].GetMediaName(730));
    });

    [Fact]
    public void GetDevMode_asks_the_driver_for_the_border_and_the_colour_management_chosen() => WithPrinters(() =>
    {
        using var picInterop = new PicInterop();
        var borderless = picInterop.GetDevMode("Pic D700", 1520, 1020, 7, 701, false, SLDPrintQuality.Standard, true,
            out _, out var x, out var y, out _, out var message);
        Assert.Equal(("", 0, 0), (message, x, y));
        // GetMedia gives back the media id, paper source and colour mode held in the settings, so
        // the values passed in (701, source 7, colour management on) come out again.
        Assert.Equal(((int?)701, (short?)7, (int)PaperColorManagement.PIC_PWS_COLOR_SYSTEM), PicInterop.GetMedia(borderless, "Pic D700"));
        Assert.Equal((short?)7, PicInterop.GetMedia(borderless, "Pic D700").source);

        // a bordered page has margins; without colour management the driver's is off
        var bordered = picInterop.GetDevMode("Pic D700", 1520, 1020, 7, 701, true, SLDPrintQuality.Quality, false,
            out _, out x, out y, out _, out _);
        // With borders the out offsets x and y are positive, while the borderless call gave zero
        // for both.
        Assert.True(x > 0 && y > 0);
        Assert.Equal((int)PaperColorManagement.PIC_PWS_COLOR_NONE, PicInterop.GetMedia(bordered, "Pic D700").colorMode);
    });
}
