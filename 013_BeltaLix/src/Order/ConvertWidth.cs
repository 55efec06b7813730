/*
 * Converts a print width between inches and millimetres, guessing the unit from its size: small
 * values count as inches and large ones as millimetres. Common photo widths go through fixed
 * tables rather than the 25.4 factor.
 */
namespace BeltaLix.Order;

public static class ConvertWidth
{
    public static int GetMm(double width)
    {
        if (width > 49) return (int)width;
        return Width2Mm(width);
    }

    public static double GetIn(double width)
    {
        if (width < 50) return width; 
        return Width2Inch(width);
    }

    private static double Width2Inch(double width)
    {
        return width switch
        {
            152 => 6,
            127 => 5,
            102 => 4,
            89 => 3.5,
            50 => 2,
            _ => width / 25.4
        };
    }

    private static int Width2Mm(double width)
    {
        // Widths missing from the table are truncated toward zero, so 3 inches gives (int)76.2 =
        // 76.
        return width switch
        {
            6 => 152,
            5 => 127,
            4 => 102,
            3.5 => 89,
            2 => 50,
            _ => (int) (width * 25.4)
        };
    }
}
