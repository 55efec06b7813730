/*
 * Fills in each print's file creation time and the date taken from the image metadata, then sorts
 * the order's prints in place with ImageSorter. SetImageDate opens each file read-only with shared
 * read access and delayed creation, so the pixels need not be decoded. When the file is busy, it
 * waits one second and tries again.
 */
using BeltaLix.Order;

namespace ImageManage
{
    public static class ImageData
    {
        public static void SortPrintOrder(SldOrder printOrder)
        {
            foreach(SldPrint sldPrint in printOrder.SldPrints)
            {
                SetImageDate(sldPrint);
            }
            ImageSorter sortOrder = new ImageSorter();
            // This runs after every print has been visited. Prints whose file is missing or
            // unreadable keep whatever dates they already had.
            printOrder.SldPrints.Sort(sortOrder);
        }
        static bool SetImageDate(SldPrint printPrint, int retry = 4)
        {
            string fileName = printPrint.PrintImageFilename;
            if (!File.Exists(fileName))
            {
                return false;
            }
            // Starting from 4, repeated IOExceptions lead to at most five attempts, each followed
            // by a one-second wait, before the call with -1 returns false.
            if (retry < 0)
            {
                return false;
            }
            try
            {
                printPrint.FileCreation = File.GetCreationTime(fileName);

                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))//prevent file lock
                {
                    var bitmapFrame = System.Windows.Media.Imaging.BitmapFrame.Create
                        (fileStream,
                        System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation,
                        System.Windows.Media.Imaging.BitmapCacheOption.None);
                    try
                    {
                        if (bitmapFrame.Metadata is System.Windows.Media.Imaging.BitmapMetadata metadata)
                        {
                            if (metadata.DateTaken != null)
                            {
                                string metaDateTaken = metadata.DateTaken;
                                // DateTime.Parse uses the current culture. A parse failure is
                                // swallowed by the inner catch, and the method still returns true.
                                printPrint.DateTaken = DateTime.Parse(metaDateTaken);
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    fileStream.Close();
                    return true;
                }
            }
            catch (IOException)
            {
                Thread.Sleep(1000);
                return SetImageDate(printPrint, retry = retry - 1);
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
