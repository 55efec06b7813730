using System.ComponentModel;

namespace BeltaLix.Enums;

public static class Enumerations
{
    /// <summary>
    /// Returns the first Description attribute's text, or the enum's own name when there is none,
    /// e.g. PrinterModelEnum.D700 gives "SL-D700".
    /// </summary>
    public static String GetEnumDescription(Enum value)
    {
        if (value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] da && da.Length > 0)
        {
            //there is a description, return the first one
            return da.First().Description;
        }
        //no description found so just return the enum text
        return value.ToString();
    }
    /// <summary>
    /// Extension form of the same lookup, usable on any value whose ToString names a public field
    /// of its type.
    /// </summary>
    public static string DescriptionAttr<T>(this T source)
    {
        DescriptionAttribute[] da = (DescriptionAttribute[])(source.GetType().GetField(source.ToString())).GetCustomAttributes(typeof(DescriptionAttribute), false);
        return da != null && da.Length > 0 ? da[0].Description : source.ToString();
    }
}
