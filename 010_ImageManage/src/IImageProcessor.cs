/*
 * Declares two image-saving overloads taking input file bytes, an output name, a pixel rectangle,
 * page size and fit flag; one also takes nest and color adjustments.
 */
using System.IO.Packaging;
using System.Windows;
using ImageManage.Adjust;


namespace ImageManage
{
    public interface IImageProcessor
    {
        bool SaveImageRender(byte[] inFileBytes, string outFilename, Int32Rect prodSizeRectPx, BeltaLix.Int32Size pageSizePx,
            bool fit, bool nest, AdjustValuesEventArgs adjustValuesEventArgs);
        bool SaveImageRender(byte[] inFileBytes, string outFilename, Int32Rect prodSizeRectPx, BeltaLix.Int32Size pageSizePx,
            bool fit);
    }
}
