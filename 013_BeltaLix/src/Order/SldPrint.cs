/*
 * Describes one print in an order: source file, copy count, size, image data and date. Each size
 * lives in one number, read as inches below 40 and millimetres above, and the derived properties
 * convert between the two, rounded to one decimal.
 */
namespace BeltaLix.Order;

public sealed record SldPrint
{
    public string OriginalFilename { get; init; }
    public int    Quantity         { get; init; }
    public double HeightInOrMm     { get; set; }
    public double WidthInOrMm      { get; set; }
    string? _displayImageName;

    public string DisplayImageName
    {
        get
        {

            // A null, empty or whitespace-only name falls back to the file part of
            // OriginalFilename, so a full path ending in photo.jpg shows photo.jpg.
            if (string.IsNullOrWhiteSpace(_displayImageName))
            {
                return Path.GetFileName(OriginalFilename);
            }

            return _displayImageName;
        }
        set => _displayImageName = value;
    }

    public string? PrintImageFilename { get; set; }
    public bool    IsBorder           { get; set; }

    public byte[]? ImageBytes { get; set; }
    /// <summary>
    /// Object-initializer form (remote prints): the size is then set through WidthIn and HeightIn.
    /// </summary>
    public SldPrint() => OriginalFilename = string.Empty;

    public string? FileName { get; init; }

    public SldPrint(string OriginalFilename,  int Quantity,  double WidthInOrMm, double HeightInOrMm)
    {
        this.OriginalFilename = OriginalFilename;
        this.Quantity         = Quantity;
        this.HeightInOrMm  = HeightInOrMm;
        this.WidthInOrMm      = WidthInOrMm;
    }

    #region Width Height
    /// <summary>
    /// Values above 40 are millimetres, returned as is (width truncated to whole mm); smaller ones
    /// are inches, so 8 gives 203.2.
    /// </summary>
    public double WidthMm => WidthInOrMm > 40 ? (int)WidthInOrMm : Convert2Mm(WidthInOrMm);
    public double LengthMm => HeightInOrMm > 40 ? HeightInOrMm : Convert2Mm(HeightInOrMm);
    /// <summary>
    /// Values below 40 are inches and pass through; others are millimetres, so 300 gives 11.8.
    /// </summary>
    public double WidthIn { get => WidthInOrMm < 40 ? WidthInOrMm : Convert2Ins(WidthInOrMm); init => WidthInOrMm = value; }
    public double LengthIn => HeightInOrMm < 40 ? HeightInOrMm : Convert2Ins(HeightInOrMm);
    public double HeightIn { get => LengthIn; init => HeightInOrMm = value; }

    static double
        Convert2Mm(double inches) =>
        Math.Round(inches * 25.4, 1);

    static double
        Convert2Ins(double mm) =>
        Math.Round(mm / 25.4, 1);
    #endregion

    public DateTime? DateTaken;
    public DateTime  FileCreation;

    public string DateTakenString
    {
        get
        {
            try
            {
                // Uses yyMMddHHmmss with the invariant culture; without DateTaken the file
                // creation time is used, and a formatting failure gives an empty string.
                if (DateTaken != null)
                {
                    return DateTaken.Value.ToString("yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                }

                return FileCreation.ToString("yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }


    public uint PrintId { get; set; }
    public uint IsPrinted { get; set; }
    /// <summary>
    /// Returns the four values in the same order the constructor takes them.
    /// </summary>
    public void Deconstruct(out string OriginalFilename, out int Quantity, out double WidthInOrMm, out double HeightInOrMm) {
        OriginalFilename = this.OriginalFilename;
        Quantity         = this.Quantity;
        WidthInOrMm      = this.WidthInOrMm;
        HeightInOrMm     = this.HeightInOrMm;
    }
}
