/*
 * Builds and stores printer device-mode data for each requested page length. FillDevMode first
 * derives a source value and a print-quality value from the printer model and media code. It then
 * converts each length in millimetres to tenths of a millimetre through GetLengthx10. For each
 * length it asks DevModeListing whether a matching setting is already stored. Only when none is
 * stored does it build one with PrepareOrder.GetDevMode, using one shared PicInterop, and register
 * it.
 */
using GarveVex;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.DevModeManage;
using BeltaLix.Enums;

namespace SLDOutput.DevMode;

public static class DevModeManager
{
    #region Public Methods

    /// <summary>
    /// Returns false as soon as one length yields null or empty device-mode bytes, and settings
    /// already stored for earlier lengths stay stored. An empty lenMms list returns true without
    /// doing anything.
    /// </summary>
    public static bool FillDevMode(IList<double> lenMms, string printerName, PrinterModelEnum printerModelEnum,
        int pageWidthMmx10,
        int parametersMedia, SLDPrintQuality sldQuality, bool colorManage, bool border)
    {
        var source = GetSource(printerModelEnum, parametersMedia);
        int sldPrintQuality = GetSldPrintQuality(parametersMedia, sldQuality);
        // The single PicInterop is disposed when the method returns, including on the early false
        // return.
        using var picInterop = new PicInterop();
        var iSpareBytes = 0;
        foreach (var lenMm in lenMms)
        {
            int lengthx10 = GetLengthx10(lenMm, printerModelEnum);

            var anyDevMode =
                DevModeListing.AnyDevModeSetting(printerName, pageWidthMmx10, lengthx10, parametersMedia,
                    sldPrintQuality, border);
            if (!anyDevMode)
            {
                var devModeDataBytes = PrepareOrder.GetDevMode(picInterop, printerName, lengthx10, pageWidthMmx10,
                    parametersMedia, (int)source, (SLDPrintQuality)sldPrintQuality, border, colorManage, out var totalXdm,
                    out var yOversizeLines, out var pitchAdjustmentLines, out iSpareBytes,
                    out var bitsPerPixel);
                if (devModeDataBytes is null || !devModeDataBytes.Any())
                {
                    return false;
                }

                var int32Size = new Int32Size(pageWidthMmx10, lengthx10);
                DevModeListing.AddDevMode(printerName, devModeDataBytes, int32Size, parametersMedia, totalXdm,
                    yOversizeLines, pitchAdjustmentLines, sldPrintQuality, iSpareBytes, border);
            }
        }

        return true;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Checks run in order: D700 and D800 give 7 whatever the media, and DnpLib gives 294. For any
    /// other model, media 438, 439 or 440 gives 542 and all other media give 294.
    /// </summary>
    private static int GetSource(PrinterModelEnum printerModelEnum, int media)
    {
        if (printerModelEnum is PrinterModelEnum.D700 or PrinterModelEnum.D800)
        {
            return 7;
        }

        if (printerModelEnum == PrinterModelEnum.DnpLib)
        {
            return 294;
        }

        if (media is 438 or 439 or 440)
        {
            return 542;
        }

        return 294;
    }

    /// <summary>
    /// Media 440, 447, 448, 702, 705 and 730 force quality 1. Any other media passes the caller's
    /// SLDPrintQuality through as its integer value.
    /// </summary>
    private static int GetSldPrintQuality(int media, SLDPrintQuality sldPrintQuality)
    {
        return media switch
        {
            440 => 1,
            447 => 1,
            448 => 1,
            702 => 1,
            705 => 1,
            730 => 1,
            _ => (int)sldPrintQuality
        };
    }

    /// <summary>
    /// Clamps by model, then scales to tenths of a millimetre, truncating, so 101.99 gives 1019.
    /// Models other than the three handled cases are scaled without clamping.
    /// </summary>
    public static int GetLengthx10(double lenMm, PrinterModelEnum printerModelEnum)
    {
        switch (printerModelEnum)
        {
            case PrinterModelEnum.D700 or PrinterModelEnum.D800:
            {
                // Clamped to 89..1000 mm, so 50 gives 890 and 1200 gives 10000.
                if (lenMm < 89)
                {
                    lenMm = 89;
                }
                else if (lenMm > 1000)
                {
                    lenMm = 1000;
                }

                return (int)(lenMm * 10);
            }
            case PrinterModelEnum.Dnp:
            {
                if (lenMm < 50)
                {
                    lenMm = 50;
                }
                else if (lenMm > 1000)
                {
                    lenMm = 1000;
                }

                // Only exactly 152, 102 and 203 hit the table. For example, 152 gives 1524 where
                // plain scaling would give 1520.
                return lenMm switch
                {
                    // In order to correct Layout Without Bleed. A fixed value is sent for Dnp
                    152 => 1524,
                    102 => 1016,
                    203 => 2032,
                    _ => (int)(lenMm * 10)
                };
            }
            case PrinterModelEnum.DnpLib:
            {
                // A length under 50 becomes 102, not 50, so 30 gives 1016. Lengths from 50 to 152
                // are kept, so 80 gives 800, and larger ones become 152, giving 1524.
                if (lenMm < 50)
                {
                    lenMm = 102;
                }
                else if (lenMm > 152)
                {
                    lenMm = 152;
                }

                // In order to correct Layout Without Bleed. A fixed value is sent for Dnp
                return lenMm switch
                {
                    152 => 1524,
                    102 => 1016,
                    _ => (int)(lenMm * 10)
                };
            }
            default:
            {
                return (int)(lenMm * 10);
            }
        }
    }

    #endregion
}
