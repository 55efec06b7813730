/*
 * Record holding an id, name, media number and two optional sizes, each also exposed divided by
 * 96.
 */
using System;

namespace SLDController.ViewData
{
    public record IdName(Guid Id, string Name, double? Width96, double? Length96, int MediaNumber)
    {
        /// <summary>
        /// Null stays null; otherwise divides by 96 and rounds to one decimal, so 1152 gives 12.0.
        /// </summary>
        public double? WidthIn => Width96 == null ? null : Math.Round((double)Width96 / 96, 1);
        public double? LengthIn => Length96 == null ? null : Math.Round((double)Length96 / 96, 1);
    }
}
