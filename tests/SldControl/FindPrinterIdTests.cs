/*
 * Checks how FindPrinterId.GetMachineId picks a printer for a job size. Printer builds each
 * selection from a model, a roll width and an optional cassette width and length. Find calls the
 * method with surface Any and returns the chosen printer's code along with the rotate, cassette
 * and all-busy flags, so each case is a single tuple comparison. Job sizes are passed in inches,
 * while media sizes are in tenths of a millimetre.
 */
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Status;
using GarveVex;
using SldControl;

namespace Tests;

/// <summary>016 FindPrinterId: printers grouped by model (roll-only D700/D800, roll+cassette D1000, cassette-only D500).</summary>
public class FindPrinterIdTests
{
    /// <summary>Sizes in mm x10: 1524 = 6 in, 2032 = 8 in.</summary>
    private static PrinterStatusSelection Printer(string code, PrinterModelEnum model, int rollMmx10,
        int cassetteWidthMmx10 = 0, int cassetteLengthMmx10 = 0) =>
        new(new PrinterStatusDetail { Name = "P" + code, RalrenoCode = code, PrinterModelEnum = model })
        {
            // These nested initialisers set fields on the media objects that the constructor
            // already created; they do not assign new objects.
            PrinterMediaRoll = { WidthMmx10 = rollMmx10 },
            PrinterMediaCassette = { WidthMmx10 = cassetteWidthMmx10, LengthMmx10 = cassetteLengthMmx10 }
        };

    private static (string? code, bool rotate, bool isCassette, bool allBusy) Find(IList<PrinterStatusSelection> printers,
        double width, double? height, bool flexible = false)
    {
        var printer = FindPrinterId.GetMachineId(printers, width, height, SurfaceTypeEnum.Any, flexible,
            out var allBusy, out _, out var rotate, out var isCassette);
        // Only the chosen printer's code is kept, which is null when no printer was found.
        return (printer?.RalrenoCode, rotate, isCassette, allBusy);
    }

    [Fact]
    public void Roll_printers_are_chosen_by_roll_width_and_the_job_is_rotated_when_its_height_lies_across()
    {
        var printers = new[] { Printer("A", PrinterModelEnum.D700, 1524), Printer("B", PrinterModelEnum.D800, 2032) };

        // 8x10 fits B's 8 in roll as it stands. 4x6 goes to A's 6 in roll turned, so rotate is
        // true. A job with no height matches on roll width alone.
        Assert.Equal(("B", false, false, false), Find(printers, 8, 10));
        Assert.Equal(("A", true, false, false), Find(printers, 4, 6));
        Assert.Equal(("A", false, false, false), Find(printers, 6, null));
        // a first group of a model the search does not know is passed over
        Assert.Equal(("A", false, false, false), Find(new[] { Printer("K", PrinterModelEnum.Kodak305, 1524), printers[0] }, 6, null));
    }

    [Fact]
    public void Cassette_printers_match_width_and_length_either_way_round()
    {
        // D500 prints from the cassette only; D1000 tries its roll first, then its cassette.
        var d500 = Printer("C", PrinterModelEnum.D500, 0, 2032, 1524);
        var d1000 = Printer("D", PrinterModelEnum.D1000, 1524, 2032, 2540);

        Assert.Equal(("C", false, true, false), Find(new[] { d500 }, 8, 6));
        // a portrait job on a cassette whose width is the job's long side
        Assert.Equal(("C", true, true, false), Find(new[] { d500 }, 6, 8));
        // A cassette needs both sides of the job, so a job without a height finds no D500.
        Assert.Equal((null, false, false, false), Find(new[] { d500 }, 8, null));
        // The D1000's 6 in roll takes 6x4 without the cassette. 8x10 is wider than that roll and
        // goes to its 8x10 cassette, so isCassette is true.
        Assert.Equal(("D", false, false, false), Find(new[] { d1000 }, 6, 4));
        Assert.Equal(("D", false, true, false), Find(new[] { d1000 }, 8, 10));
    }

    [Fact]
    public void A_wider_roll_is_taken_only_when_flexible_and_none_is_found_when_nothing_fits()
    {
        var printers = new[] { Printer("A", PrinterModelEnum.D700, 1524), Printer("B", PrinterModelEnum.D800, 2032) };

        // 5x7 matches neither roll width exactly. With flexible set, A's 6 in roll is accepted,
        // but 10x12 is wider than every roll even then.
        Assert.Equal((null, false, false, false), Find(printers, 5, 7));
        Assert.Equal(("A", false, false, false), Find(printers, 5, 7, flexible: true));
        Assert.Equal((null, false, false, false), Find(printers, 10, 12, flexible: true));
        // With no printers at all, the search reports allBusy as true.
        Assert.Equal((null, false, false, true), Find(Array.Empty<PrinterStatusSelection>(), 6, 4));
    }
}
