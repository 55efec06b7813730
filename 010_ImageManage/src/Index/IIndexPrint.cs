using System.Collections.Generic;


namespace ImageManage.Index {

    public interface IIndexPrint {
        /// <summary>
        /// Writes the order's index print and returns the lab names with their totals.
        /// </summary>
        public List<(string labName, double totalXl)> SaveIndexPrint(
            string labName, string customerName, string orderNumber,
            string date, int printQuantity,
            int imageQuantity, string folder,
            List<ImagePrintSize>? imageFilesList);

        /// <summary>
        /// Writes the order's ID print; the second image file is optional.
        /// </summary>
        public string SaveIdPrint(double length, string orderNumber,
            string media, string lengths, string date,
            int printQuantity, int imageQuantity,
            string folder, string imageFile1, string? imageFile2 = null);
    }
}
