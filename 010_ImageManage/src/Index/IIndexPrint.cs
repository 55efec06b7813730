using System.Collections.Generic;


namespace ImageManage.Index {

    public interface IIndexPrint {
        /// <summary>
        /// Writes the order's index print and returns each page's file name with its height in mm.
        /// </summary>
        public List<(string fileName, double heightMm)> SaveIndexPrint(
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
