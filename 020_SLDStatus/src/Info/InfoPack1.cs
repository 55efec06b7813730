namespace SLDStatus.Info;

/// <summary>
/// Holds one printer reading: total prints, one paper source, maintenance-tank and ink levels.
/// </summary>
public class InfoPack1
{
    public int TotalPrints;

    public InfoPaper InfoPaper;

    public int MaintTankRemaining;

    public int[] InkRemaining = Array.Empty<int>();
}

/// <summary>
/// Widths and lengths are in tenths of a millimetre.
/// </summary>
public class InfoPaper
{
    public BeltaLix.Enums.MediaSource MediaSource;

    public int PaperType;

    public int PaperRemaining;

    public int PaperWidthMmx10;

    public int PaperLengthMmx10;

}
