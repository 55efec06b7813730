/*
 * Holds a file name, its print size text and a quantity.
 */
namespace ImageManage.Index
{
    public struct ImagePrintSize
    {
        public string FileName;
        public string PrintSize;
        public int Qty;
    }
}
