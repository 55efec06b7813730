/*
 * Turns a printer model string into an enum value and a roll flag, reads an enum member's
 * Description attribute, and looks up media surface names by numeric code.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BeltaLix.Data;

namespace BeltaLix.PrinterMedia;

public static class PrinterModelParse
{
    public static string GetDescription(this Enum value)
    {
        var enumType = value.GetType();
        var name = Enum.GetName(enumType, value);
        // Gives an empty string when the value is not a single named member, such as an
        // out-of-range number.
        if (name == null) return string.Empty;

        var field = enumType.GetField(name);
        if (field == null) return string.Empty;
        // A member with no DescriptionAttribute also yields an empty string, not its name.
        var attr =
            Attribute.GetCustomAttribute(field,
                typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;
        return attr?.Description ?? string.Empty;
    }

    public static PrinterModelEnum GetPrinterModel(string model)
    {
        // Substrings are tested in this order and the first match wins, so a string containing
        // both "D700" and "D800" gives D700.
        if (model.Contains("D700"))
        {
            return PrinterModelEnum.D700;
        }
        else if(model.Contains("D800"))
        {
            return PrinterModelEnum.D800;
        }
        else if(model.Contains("D1000"))
        {
            return PrinterModelEnum.D1000;
        }else if(model.Contains("D500"))
        {
            return PrinterModelEnum.D500;
        }
        return PrinterModelEnum.Unknown;
    }

    /// <summary>
    /// Every model of the product prints from a roll except the cassette-only D500.
    /// </summary>
    public static PrinterInfo GetPrinterInfo(PrinterModelEnum printerModelEnum)
    {
        // Unknown also gives false, the same as D500.
        return new PrinterInfo(printerModelEnum is PrinterModelEnum.D700 or PrinterModelEnum.D800 or PrinterModelEnum.D1000);
    }
}

public record PrinterInfo(bool IsRoll);

public static class MediaData
{
    public static IList<MediaPrinter>? MediaPrinters { get; set; }

    public static string SurfaceName(int surfaceNumber)
    {
        // Unknown codes return an empty string, the same result as code 0.
        return Medias.ContainsKey(surfaceNumber) ? Medias[surfaceNumber] : string.Empty;
    }

    /// <summary>
    /// Codes 1–3 and 700–702 map to the same three names. Codes 720, 723 and 730 add the Pro
    /// surfaces.
    /// </summary>
    private static Dictionary<int, string> Medias { get; } = new Dictionary<int, string>
    {
        { 0, "" },
        { 1, "Glossy" },
        { 2, "Lustre" },
        { 3, "Matte" },
        { 700, "Glossy" },
        { 701, "Lustre" },
        { 702, "Matte" },
        { 723, "ProSGloss" },
        { 720, "ProSLuster" },
        { 730, "ProMatte" }
    };
}
