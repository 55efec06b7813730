/*
 * Wraps a bitmap, a thumbnail and metadata into a frozen BitmapFrame that carries at most one
 * colour context. The context comes either from a collection or is given singly. A null or empty
 * input yields a frame with no context list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageManage
{
   public static class GetFrame
    {
        public static BitmapFrame GetBitmapFrame(BitmapSource bms, BitmapSource thumbnail, BitmapMetadata wpfMetadata, ReadOnlyCollection<ColorContext> contexts)
        {
            ReadOnlyCollection<ColorContext>? p = null;
            if (contexts != null && contexts.Any())
            {
                // Only the first context is kept, even when the source supplies several.
                p = new ReadOnlyCollection<ColorContext>(new List<ColorContext> { contexts[0] });
            }
            BitmapFrame returnvalue = BitmapFrame.Create(bms, thumbnail, wpfMetadata, p);
            // Freezing makes the frame immutable, so it can be read from threads other than the
            // one that built it.
            returnvalue.Freeze();
            return returnvalue;
        }

        public static BitmapFrame GetBitmapFrame(BitmapSource bms, BitmapSource thumbnail, BitmapMetadata wpfMetadata, ColorContext contexts)
        {
            ReadOnlyCollection<ColorContext>? p = null;
            if (contexts != default(ColorContext))
            {
                p = new ReadOnlyCollection<ColorContext>(new List<ColorContext> { contexts });
            }
            BitmapFrame returnvalue = BitmapFrame.Create(bms, thumbnail, wpfMetadata, p);
            returnvalue.Freeze();
            return returnvalue;
        }
    }
}
