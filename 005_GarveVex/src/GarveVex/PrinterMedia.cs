using System;
using System.Runtime.InteropServices;

namespace GarveVex
{
    /// <summary>
    /// Describes the loaded paper; surface comes from the displayed name and inch sizes from the
    /// stored millimetre x10 values.
    /// </summary>
    public class PrinterMedia
    {
        /// <summary>
        /// The displayed paper type in human readable format(ex "XXX - PPP")
        /// </summary>
        public string PaperSurfaceName { get; set; }

        public int MediaRollNo { get; set; }
        
        /// <summary>
        /// Gets the paper surface
        /// </summary>
        public BeltaLix.Enums.SurfaceTypeEnum Surface
        {
            get
            {
                // A null, empty or whitespace name means no paper is reported, so Empty is
                // returned instead of guessing.
                if (string.IsNullOrWhiteSpace(PaperSurfaceName))
                {
                    return BeltaLix.Enums.SurfaceTypeEnum.Empty;
                }

                var pn = PaperSurfaceName.ToLower();

                // Checks run in this order, so a name containing both "gloss" and "matte" is
                // reported as Glossy; a name with no known word falls back to Empty.
                if (pn.Contains("gloss")) { return BeltaLix.Enums.SurfaceTypeEnum.Glossy; }
                if (pn.Contains("luster")) { return BeltaLix.Enums.SurfaceTypeEnum.LustrousMetallic; }
                if (pn.Contains("matte")) { return BeltaLix.Enums.SurfaceTypeEnum.LustrousPlatinumMatte; }
                return BeltaLix.Enums.SurfaceTypeEnum.Empty;
            }
        }
        /// <summary>
        /// Actual printed width in milimeters x10
        /// </summary>
        public int WidthMmx10 { get; set; }
        /// <summary>
        /// Actual printed width in inches
        ///Correct mismatched inch &lt;-&gt; mm
        /// </summary>
        public double WidthIn { get { return GetInchFromMmx10(WidthMmx10); } }
        /// <summary>
        /// Actual printed length in inches
        /// Correct mismatched inch &lt;-&gt; mm
        /// </summary>
        public double LengthIn { get { return GetInchFromMmx10(LengthMmx10); } }

        /// <summary>
        /// Standard print sizes snap to exact inches so rounded mm values still match; 2032 and
        /// 2030 both give 8, while an unlisted value such as 1778 is divided by 254 and gives 7.0.
        /// </summary>
        private static double GetInchFromMmx10(int widthMmx10)
        {
            return widthMmx10 switch
            {
                2030 or 2032 => 8,
                1520 or 1524 => 6,
                1270 => 5,
                1016 or 1020 => 4,
                2100 => 8.27,
                2970 => 11.7,
                _ => (widthMmx10 / 254.0),
            };
        }

        /// <summary>
        /// Actual printed length in milimeters x10
        /// </summary>
        public int LengthMmx10 { get; set; }
    }
}
