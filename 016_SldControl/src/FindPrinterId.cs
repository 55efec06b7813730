/*
 * Picks a printer for a print of a given width, optional height and surface type from a list of
 * printer status entries. It reports the chosen printer and whether to rotate the print, the fit
 * setting and whether cassette media was used. The GetMachineId overloads group candidates by
 * printer model and, for each model, run a roll search, a cassette search or both through a
 * FindPrinterHelper built over that group. On success they copy the helper's Rotate, Fit and
 * AllBusy into out parameters. The helper tries exact media sizes in both orientations first, and
 * falls back to the narrowest strictly wider media only when flexible matching is allowed.
 */
using BeltaLix.Status;
using GarveVex;
using BeltaLix.Data;
using BeltaLix.Enums;

namespace SldControl;

public static class FindPrinterId
{
    /// <summary>
    /// Returns the first match found across the model groups, or null. An empty list is the one
    /// path here that reports allBusy as true, because the helper only ever writes false to
    /// AllBusy. The list must not be null, since Any() is called on it directly.
    /// </summary>
    public static PrinterStatusSelection? GetMachineId(
        IList<PrinterStatusSelection> availablePrinters,
        double dxPrintWidth,
        double? dxPrintHeight,
        SurfaceTypeEnum dxPrintSurface,
        bool allowFlexible,
        out bool allBusy,
        out FitSetting fit,
        out bool rotate,
        out bool isCassette)
    {
        if (!availablePrinters.Any())
        {
            allBusy = true;
            rotate = false;
            fit = FitSetting.Fit;
            isCassette = false;
            return null;
        }

        // GroupBy keeps groups in the order their keys first appear. For example, [Combined A,
        // Roll64IJ B, Combined C] yields Combined {A, C} and then Roll64IJ {B}, so the Combined
        // group is searched first even when B would also match.
        foreach (var grouping in availablePrinters.GroupBy(p => p.PrinterModelEnum))
        {
            var printerModelEnum = grouping.Key;
            // A fresh helper per group keeps one group's Rotate and Fit from leaking into the next
            // group's result.
            var findPrinterHelper = new FindPrinterHelper(grouping.ToList(), allowFlexible);
            switch (printerModelEnum)
            {
                case PrinterModelEnum.Roll44IJ: //note no break!  The next one should execute too.
                // Both roll models share this body and are searched only for roll media, never
                // cassette.
                case PrinterModelEnum.Roll64IJ:
                    {
                        var rollResult = findPrinterHelper.FindRollPrinter(dxPrintWidth, dxPrintHeight, dxPrintSurface);
                        if (rollResult != null)
                        {
                            allBusy = findPrinterHelper.AllBusy;
                            fit = findPrinterHelper.Fit;
                            rotate = findPrinterHelper.Rotate;
                            isCassette = false;
                            return rollResult;
                        }
                        // Leaves only the switch, so the loop goes on to the next model group.
                        break;
                    }
                case PrinterModelEnum.Combined:
                    {
                        // For Combined groups the roll search runs first, so a roll match wins
                        // over any cassette match.
                        var result = findPrinterHelper.FindRollPrinter(dxPrintWidth, dxPrintHeight, dxPrintSurface);
                        if (result != null)
                        {
                            allBusy = findPrinterHelper.AllBusy;
                            fit = findPrinterHelper.Fit;
                            rotate = findPrinterHelper.Rotate;
                            isCassette = false;
                            return result;
                        }

                        // IsCassette looks at the whole group: the cassette search runs only if
                        // some printer in it reports a cassette width above zero.
                        if (findPrinterHelper.IsCassette)
                        {
                            // A cassette match needs both dimensions. With no height, result keeps
                            // the null left by the roll search, so the check below fails and the
                            // group is skipped.
                            if (dxPrintHeight is not null)
                            {
                                result = findPrinterHelper.FindCassettePrinter(dxPrintWidth, dxPrintHeight.Value,
                                    dxPrintSurface);
                            }

                            if (result != null)
                            {
                                allBusy = findPrinterHelper.AllBusy;
                                fit = findPrinterHelper.Fit;
                                rotate = findPrinterHelper.Rotate;
                                isCassette = true;
                                return result;
                            }
                        }

                        break;
                    }
                case PrinterModelEnum.Roll64IJ4Cass:
                    {
                        // This model is searched only for cassette media, and is skipped when no
                        // height is given.
                        if (dxPrintHeight.HasValue)
                        {
                            var cassResult =
                                findPrinterHelper.FindCassettePrinter(dxPrintWidth, dxPrintHeight.Value, dxPrintSurface);
                            if (cassResult != null)
                            {
                                allBusy = findPrinterHelper.AllBusy;
                                fit = findPrinterHelper.Fit;
                                rotate = findPrinterHelper.Rotate;
                                isCassette = true;
                                return cassResult;
                            }
                        }

                        break;
                    }
                // A model not named above is skipped, so later groups can still match.
                default:
                    // These values are overwritten by any later group or by the final assignments,
                    // so they matter only for definite assignment.
                    allBusy = false;
                    fit = FitSetting.Fit;
                    rotate = false;
                    isCassette = false;
                    continue;
            }
        }

        //If we get down here everything is busy or unmatched
        allBusy = false;
        // Reached when no group produced a printer, or every group had an unhandled model. allBusy
        // is false here, unlike the empty-list case.
        fit = FitSetting.Fit;
        rotate = false;
        isCassette = false;
        return null;
    }

    /// <summary>
    /// Single-printer variant. It wraps one entry in a list with flexible matching off, so only
    /// exact media sizes (in either orientation) can match. An unhandled model returns null at once
    /// instead of moving on.
    /// </summary>
    public static PrinterStatusSelection? GetMachineId(
        PrinterStatusSelection groupedPrinter,
        double dxPrintWidth,
        double? dxPrintHeight,
        SurfaceTypeEnum dxPrintSurface,
        out bool allBusy,
        out FitSetting fit,
        out bool rotate,
        out bool isCassette)
    {
        var printerModelEnum = groupedPrinter.PrinterModelEnum;
        var findPrinterHelper = new FindPrinterHelper(new List<PrinterStatusSelection> { groupedPrinter }, false);
        switch (printerModelEnum)
        {
            case PrinterModelEnum.Roll44IJ: //note no break!  The next one should execute too.
            case PrinterModelEnum.Roll64IJ:
                {
                    var rollResult = findPrinterHelper.FindRollPrinter(dxPrintWidth, dxPrintHeight, dxPrintSurface);
                    if (rollResult != null)
                    {
                        allBusy = findPrinterHelper.AllBusy;
                        fit = findPrinterHelper.Fit;
                        rotate = findPrinterHelper.Rotate;
                        isCassette = false;
                        return rollResult;
                    }
                    break;
                }
            case PrinterModelEnum.Combined:
                {
                    var result = findPrinterHelper.FindRollPrinter(dxPrintWidth, dxPrintHeight, dxPrintSurface);
                    if (result != null)
                    {
                        allBusy = findPrinterHelper.AllBusy;
                        fit = findPrinterHelper.Fit;
                        rotate = findPrinterHelper.Rotate;
                        isCassette = false;
                        return result;
                    }

                    if (findPrinterHelper.IsCassette)
                    {
                        if (dxPrintHeight is not null)
                        {
                            result = findPrinterHelper.FindCassettePrinter(dxPrintWidth, dxPrintHeight.Value,
                                dxPrintSurface);
                        }

                        if (result != null)
                        {
                            allBusy = findPrinterHelper.AllBusy;
                            fit = findPrinterHelper.Fit;
                            rotate = findPrinterHelper.Rotate;
                            isCassette = true;
                            return result;
                        }
                    }

                    break;
                }
            case PrinterModelEnum.Roll64IJ4Cass:
                {
                    if (dxPrintHeight.HasValue)
                    {
                        var cassResult =
                            findPrinterHelper.FindCassettePrinter(dxPrintWidth, dxPrintHeight.Value, dxPrintSurface);
                        if (cassResult != null)
                        {
                            allBusy = findPrinterHelper.AllBusy;
                            fit = findPrinterHelper.Fit;
                            rotate = findPrinterHelper.Rotate;
                            isCassette = true;
                            return cassResult;
                        }
                    }

                    break;
                }
            default:
                allBusy = false;
                fit = FitSetting.Fit;
                rotate = false;
                isCassette = false;
                // There is no loop here, so an unhandled model ends the search directly.
                return null;
        }

        //If we get down here everything is busy or unmatched
        allBusy = false;
        fit = FitSetting.Fit;
        rotate = false;
        isCassette = false;
        return null;
    }
}

/// <summary>
/// Searches one fixed list of candidates, passing the chosen printer back as the return value and
/// the orientation and fit as properties. Those properties are rewritten by each search, so read
/// them before starting another.
/// </summary>
public class FindPrinterHelper
{
    /// <summary>
    /// Each search resets this to false, and nothing in this class sets it to true.
    /// </summary>
    public bool AllBusy { get; private set; }
    /// <summary>
    /// Every search path assigns FitSetting.Fit before returning, whether or not a printer was
    /// found.
    /// </summary>
    public FitSetting Fit { get; private set; }
    /// <summary>
    /// True when the print's height, rather than its width, was matched against the media width.
    /// </summary>
    public bool Rotate { get; private set; }

    /// <summary>
    /// Sizes are doubles, so equality is tested as a difference below 0.01 in the same units as the
    /// sizes compared.
    /// </summary>
    private const double Tolerance = 0.01;
    private readonly IList<PrinterStatusSelection> _availablePrinters;
    private readonly bool _allowFlexible;

    /// <summary>
    /// Being private, it leaves the list-taking constructor as the only way in from outside, so
    /// _availablePrinters is set for every instance created elsewhere.
    /// </summary>
    private FindPrinterHelper()
    {
    }
    public FindPrinterHelper(IList<PrinterStatusSelection> availablePrinters,
        bool allowFlexible)
    {
        _availablePrinters = availablePrinters;
        _allowFlexible = allowFlexible;
    }

    /// <summary>
    /// Tells whether any candidate has cassette media loaded, judged by a cassette width above
    /// zero.
    /// </summary>
    public bool IsCassette => _availablePrinters.Any(p => p.PrinterMediaCassette.WidthMmx10 > 0);

    /// <summary>
    /// Tries an exact roll width first. If flexible matching is allowed and nothing exact is found,
    /// it takes the narrowest strictly wider roll.
    /// </summary>
    public PrinterStatusSelection? FindRollPrinter(
        double dxPrintWidth,
        double? dxPrintHeight,
        SurfaceTypeEnum dxPrintSurface)
    {
        Rotate = false;
        AllBusy = false;

        //Look for possible exact match.
        var exactPrinter = FindPrinter(FindPrinterByWidthRoll, dxPrintWidth, dxPrintHeight, dxPrintSurface);
        if (exactPrinter != null)
        {
            return exactPrinter;
        }

        //We know that there is not a printer of the exact width.  Try for an upsize if allowed.
        if (!_allowFlexible)
        {
            Fit = FitSetting.Fit;
            return null;
        }

        //Look for possible next roll upsize.
        var upsizePrinter = FindPrinter(FindPrinterByNextWidthRoll, dxPrintWidth, dxPrintHeight, dxPrintSurface);
        return upsizePrinter;
    }

    /// <summary>
    /// The exact pass needs both cassette width and length to match. The upsize pass compares
    /// widths only and ignores cassette length.
    /// </summary>
    public PrinterStatusSelection? FindCassettePrinter(
        double dxPrintWidth,
        double dxPrintHeight,
        SurfaceTypeEnum dxPrintSurface)
    {
        Rotate = false;
        AllBusy = false;

        //See if there is a precise match.
        var exactPrinter = FindPrinterCass(FindPrinterByWidthByLengthCassette, dxPrintWidth, dxPrintHeight,
            dxPrintSurface);
        if (exactPrinter != null)
        {
            return exactPrinter;
        }

        //We know that there is not a printer of the exact width.  Try for an upsize if allowed.
        if (!_allowFlexible)
        {
            Fit = FitSetting.Fit;
            return null;
        }

        //Look for possible next cassette upsize.
        var upsizePrinter =
            FindPrinter(FindPrinterByNextWidthCassette, dxPrintWidth, dxPrintHeight, dxPrintSurface);
        return upsizePrinter;
    }

    /// <summary>
    /// Runs the given width lookup in up to three passes: larger print side, smaller print side,
    /// then the stated width. It records whether the side that matched was the height.
    /// </summary>
    private PrinterStatusSelection? FindPrinter(
        Func<double, SurfaceTypeEnum, PrinterStatusSelection?> findPrinter,
        double dxPrintWidth,
        double? dxPrintHeight,
        SurfaceTypeEnum dxPrintSurface)
    {
        Rotate = false;
        AllBusy = false;

        // Prints whose sides differ by less than the tolerance, or that have no height, skip the
        // orientation passes and use only the stated width.
        if (dxPrintHeight.HasValue && Math.Abs(dxPrintHeight.Value - dxPrintWidth) > Tolerance)
        {
            // Example: an 8 by 10 print tries 10 first. A match sets Rotate, because 10 is the
            // height.
            var maxSize = Math.Max(dxPrintWidth, dxPrintHeight.Value);
            var exactPrinter = findPrinter(maxSize, dxPrintSurface);
            if (exactPrinter != null)
            {
                if (Math.Abs(maxSize - dxPrintHeight.Value) < Tolerance)
                {
                    Rotate = true;
                }

                Fit = FitSetting.Fit;
                return exactPrinter;
            }

            // If the larger side found nothing, the smaller side is tried. For 8 by 10 that is 8,
            // the width, so Rotate stays false.
            var minSize = Math.Min(dxPrintWidth, dxPrintHeight.Value);
            exactPrinter = findPrinter(minSize, dxPrintSurface);
            if (exactPrinter != null)
            {
                // Exact comparison works here because Math.Min returns one of its two inputs
                // unchanged.
                if (minSize == dxPrintHeight.Value)
                {
                    Rotate = true;
                }
                Fit = FitSetting.Fit;
                return exactPrinter;
            }
        }

        // The final pass uses the stated width without rotation. It is the only pass when there is
        // no height.
        var printer = findPrinter(dxPrintWidth, dxPrintSurface);
        if (printer != null)
        {
            Fit = FitSetting.Fit;
            return printer;
        }

        Fit = FitSetting.Fit;
        return null;
    }

    /// <summary>
    /// Tries width and length pairs in a fixed order, setting Rotate when the height ended up on
    /// the cassette width. The same pair can be tried more than once.
    /// </summary>
    private PrinterStatusSelection? FindPrinterCass(
        Func<double, double, SurfaceTypeEnum, PrinterStatusSelection?> findPrinterByWidthByLengthCassette,
        double dxPrintWidth,
        double dxPrintHeight,
        SurfaceTypeEnum dxPrintSurface)
    {
        Rotate = false;
        AllBusy = false;

        if (Math.Abs(dxPrintHeight - dxPrintWidth) > Tolerance)
        {
            var maxSize = Math.Max(dxPrintWidth, dxPrintHeight);
            var minSize = Math.Min(dxPrintWidth, dxPrintHeight);
            // The first pair puts the larger side on the cassette width. For 8 wide by 10 high
            // that is (10, 8), with Rotate true.
            var exactPrinter = findPrinterByWidthByLengthCassette(maxSize, minSize, dxPrintSurface);
            if (exactPrinter != null)
            {
                if (Math.Abs(maxSize - dxPrintHeight) < Tolerance)
                {
                    Rotate = true;
                }

                Fit = FitSetting.Fit;
                return exactPrinter;
            }

            // The second pair puts the height on the cassette width with the larger side as
            // length. For 8 by 10 that is (10, 10), and for 10 by 8 it is (8, 10). Rotate is set
            // on either match.
            exactPrinter = findPrinterByWidthByLengthCassette(dxPrintHeight, maxSize, dxPrintSurface);
            if (exactPrinter != null)
            {
                Rotate = true;
                Fit = FitSetting.Fit;
                return exactPrinter;
            }

            // The third pair puts the smaller side on the width. Rotate is set only when that
            // smaller side is the height, e.g. 10 wide by 8 high gives (8, 10) rotated.
            exactPrinter = findPrinterByWidthByLengthCassette(minSize, maxSize, dxPrintSurface);
            if (exactPrinter != null)
            {
                if (Math.Abs(minSize - dxPrintHeight) < Tolerance)
                {
                    Rotate = true;
                }

                Fit = FitSetting.Fit;
                return exactPrinter;
            }
        }

        // Final pass with the print as given: stated width on cassette width and height on
        // cassette length, unrotated.
        var printer = findPrinterByWidthByLengthCassette(dxPrintWidth, dxPrintHeight, dxPrintSurface);
        if (printer != null)
        {
            Fit = FitSetting.Fit;
            return printer;
        }

        Fit = FitSetting.Fit;
        return null;
    }

    /// <summary>
    /// Finds roll printers whose roll width is within tolerance of the requested width. Among them,
    /// the lowest ReadyStatus value wins, then the fewest spooled files, then the fewest prints.
    /// </summary>
    private PrinterStatusSelection? FindPrinterByWidthRoll(double widthIn, SurfaceTypeEnum surface)
    {
        // Surfaces ordered above Paper must match the loaded roll's surface exactly. Paper and any
        // value ordered below it accept any surface.
        var printerGroups = surface > SurfaceTypeEnum.Paper ?
            _availablePrinters.Where(p => Math.Abs(p.PrinterMediaRoll.WidthIn - widthIn) < Tolerance &&
                                           p.PrinterMediaRoll.Surface == surface)
                        //we still want a printer that wasn't busy!
                        .OrderBy(p => p.ReadyStatus)
                        .ThenBy(p => p.SpoolerCount) //fewer files is better!
                        .ThenBy(p => p.PrintCount) : //fewer prints is better!
            //otherwise we don't care about the media surface type.
            _availablePrinters.Where(p => Math.Abs(p.PrinterMediaRoll.WidthIn - widthIn) < Tolerance)
                //we still want a printer that wasn't busy!
                .OrderBy(p => p.ReadyStatus)
                .ThenBy(p => p.SpoolerCount) //fewer files is better!
                .ThenBy(p => p.PrintCount); //fewer prints is better!

        return printerGroups.FirstOrDefault();
    }

    /// <summary>
    /// Same selection as the roll lookup, but both cassette width and cassette length must be
    /// within tolerance.
    /// </summary>
    private PrinterStatusSelection? FindPrinterByWidthByLengthCassette(double widthIn, double lengthIn,
        SurfaceTypeEnum surface)
    {
        var printerGroups = surface > SurfaceTypeEnum.Paper ?
            _availablePrinters.Where(p => Math.Abs(p.PrinterMediaCassette.WidthIn - widthIn) < Tolerance &&
                                           Math.Abs(p.PrinterMediaCassette.LengthIn - lengthIn) < Tolerance &&
                                           p.PrinterMediaCassette.Surface == surface)
                        //we still want a printer that wasn't busy!
                        .OrderBy(p => p.ReadyStatus)
                        .ThenBy(p => p.SpoolerCount) //fewer files is better!
                        .ThenBy(p => p.PrintCount) : //fewer prints is better!
            //otherwise we don't care about the media surface type.
            _availablePrinters.Where(p => Math.Abs(p.PrinterMediaCassette.WidthIn - widthIn) < Tolerance &&
                                           Math.Abs(p.PrinterMediaCassette.LengthIn - lengthIn) < Tolerance)
                //we still want a printer that wasn't busy!
                .OrderBy(p => p.ReadyStatus)
                .ThenBy(p => p.SpoolerCount) //fewer files is better!
                .ThenBy(p => p.PrintCount); //fewer prints is better!

        return printerGroups.FirstOrDefault();
    }

    /// <summary>
    /// Considers only rolls strictly wider than requested and sorts by roll width before readiness.
    /// The narrowest wider roll therefore wins, even if a wider one is less busy.
    /// </summary>
    private PrinterStatusSelection? FindPrinterByNextWidthRoll(double widthIn, SurfaceTypeEnum surface)
    {
        var printerGroups = surface > SurfaceTypeEnum.Paper ?
            _availablePrinters.Where(p => p.PrinterMediaRoll.WidthIn > widthIn && p.PrinterMediaRoll.Surface == surface)
               .OrderBy(p => p.PrinterMediaRoll.WidthIn)
                        //we still want a printer that wasn't busy!
                        .ThenBy(p => p.ReadyStatus)
                        .ThenBy(p => p.SpoolerCount) //fewer files is better!
                        .ThenBy(p => p.PrintCount) :   //fewer prints is better!
            //otherwise we don't care about the media surface type.
            _availablePrinters.Where(p => p.PrinterMediaRoll.WidthIn > widthIn)
                .OrderBy(p => p.PrinterMediaRoll.WidthIn)
                //we still want a printer that wasn't busy!
                .ThenBy(p => p.ReadyStatus)
                .ThenBy(p => p.SpoolerCount) //fewer files is better!
                .ThenBy(p => p.PrintCount);  //fewer prints is better!

        return printerGroups.FirstOrDefault();
    }

    /// <summary>
    /// Cassette counterpart of the roll upsize lookup. It filters and sorts on cassette width only,
    /// so cassette length plays no part.
    /// </summary>
    private PrinterStatusSelection? FindPrinterByNextWidthCassette(double widthIn, SurfaceTypeEnum surface)
    {
        var printerGroups = surface > SurfaceTypeEnum.Paper ?
            _availablePrinters.Where(p =>
                    p.PrinterMediaCassette.WidthIn > widthIn && p.PrinterMediaCassette.Surface == surface)
               .OrderBy(p => p.PrinterMediaCassette.WidthIn)
                        //we still want a printer that wasn't busy!
                        .ThenBy(p => p.ReadyStatus)
                        .ThenBy(p => p.SpoolerCount) //fewer files is better!
                        .ThenBy(p => p.PrintCount) :   //fewer prints is better!
            //otherwise we don't care about the media surface type.
            _availablePrinters.Where(p => p.PrinterMediaCassette.WidthIn > widthIn)
                .OrderBy(p => p.PrinterMediaCassette.WidthIn)
                //we still want a printer that wasn't busy!
                .ThenBy(p => p.ReadyStatus)
                .ThenBy(p => p.SpoolerCount) //fewer files is better!
                .ThenBy(p => p.PrintCount);  //fewer prints is better!

        return printerGroups.FirstOrDefault();
    }

}
