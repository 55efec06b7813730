/*
 * Holds one printer's readings (print count, paper, maintenance tank and ink) in the app's own
 * types, with FromD800 converting them from the GarveVex form.
 */
namespace SLDStatus.Info;

public class InfoPack1
{
    public int TotalPrints;

    public InfoPaper InfoPaper;

    public int MaintTankRemaining;

    /// <summary>
    /// Starts as an empty array, so readers never see null unless it is assigned.
    /// </summary>
    public int[] InkRemaining = Array.Empty<int>();

    /// <summary>
    /// The reading of GarveVex.D800Info (D800, D1000, D500) in this form; its paper width is in mm.
    /// </summary>
    internal static InfoPack1 FromD800(GarveVex.InfoPack1 pack1)
    {
        return new InfoPack1
        {
            TotalPrints = pack1.TotalPrints,
            InfoPaper = pack1.InfoPaper == null ? null : new InfoPaper
            {
                MediaSource = pack1.InfoPaper.MediaSource,
                PaperType = pack1.InfoPaper.PaperType,
                PaperRemaining = pack1.InfoPaper.PaperRemaining,
                PaperWidthMmx10 = pack1.InfoPaper.PaperWidth * 10
            },
            MaintTankRemaining = pack1.MaintTankRemaining,
            InkRemaining = pack1.InkRemaining
        };
    }
}

public class InfoPaper
{
    public BeltaLix.Enums.MediaSource MediaSource;

    public int PaperType;

    public int PaperRemaining;

    /// <summary>
    /// Tenths of a millimetre: a 210 mm width is stored as 2100.
    /// </summary>
    public int PaperWidthMmx10;

    public int PaperLengthMmx10;

}
