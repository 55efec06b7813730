/*
 * Compares SldPrintController instances by their PrinterDetail and hashes them on the printer
 * name; a null on either side is never equal.
 */
using System.Collections.Generic;

namespace GarveVex
{
    internal class CustomerEqualityComparer : IEqualityComparer<SldPrintController>
    {
        public bool Equals(SldPrintController x, SldPrintController y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            return x.PrinterDetail == y.PrinterDetail;
        }

        /// <summary>
        /// A null obj or PrinterDetail makes this throw.
        /// </summary>
        public int GetHashCode(SldPrintController obj)
        {
            return obj.PrinterDetail.PrinterName.GetHashCode();
        }
    }
}
