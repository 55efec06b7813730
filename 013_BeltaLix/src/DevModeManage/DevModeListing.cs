using System.Collections.Concurrent;
using BeltaLix.Data;

namespace BeltaLix.DevModeManage;

/// <summary>
/// Cache of driver DEVMODE blocks per printer, page width and length (mm x10) and media. It is filled
/// before an order prints and read for each print. The lookups by size do not ask for quality or
/// border, so they return the first block stored for that size.
/// </summary>
public static class DevModeListing
{
    private static readonly ConcurrentQueue<DevModeSetting> DevModeSettings = new();

    public static bool AnyDevModeSetting(string printerName, int widthMmx10, int lengthx10, int media, int quality,
        bool border)
    {
        return DevModeSettings.Any(p => IsSize(p, printerName, widthMmx10, lengthx10) && p.Media == media &&
                                        p.Quality == quality && p.Border == border);
    }

    public static void AddDevMode(string printerName, byte[] devMode, Int32Size pageSize, int media,
        Int32Size realPaperSize, int x, int y, int quality, int dpi, bool border)
    {
        DevModeSettings.Enqueue(new DevModeSetting
        {
            PrinterName = printerName, DevMode = devMode, PageSize = pageSize, Media = media,
            ReInt32Size = realPaperSize, X = x, Y = y, Quality = quality, Dpi = dpi, Border = border
        });
    }

    public static DevModeSetting? GetDevModeSetting(string printerName, int widthMmx10, int lengthx10, int media,
        PrinterModelEnum printerModelEnum)
    {
        return DevModeSettings.FirstOrDefault(p => IsSize(p, printerName, widthMmx10, lengthx10) && p.Media == media);
    }

    public static byte[]? GetDevMode(string printerName, int widthMmx10, int lengthx10,
        PrinterModelEnum printerModelEnum)
    {
        return DevModeSettings.FirstOrDefault(p => IsSize(p, printerName, widthMmx10, lengthx10))?.DevMode;
    }

    private static bool IsSize(DevModeSetting setting, string printerName, int widthMmx10, int lengthx10) =>
        setting.PrinterName == printerName && setting.PageSize.Width == widthMmx10 &&
        setting.PageSize.Height == lengthx10;
}
