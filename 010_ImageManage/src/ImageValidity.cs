/*
 * Recognises JPEG, PNG and TIFF data by checking its first bytes against fixed signatures.
 */
namespace ImageManage
{
    public static class ImageValidity
    {
        private static readonly byte[] JpegHeader = new byte[] { 255, 216 };

        private static readonly byte[] PngHeader = new byte[] { 137, 80, 78, 71 };

        private static readonly byte[] TifHeader = new byte[] { 73, 73, 42 };

        enum FileFormat
        {
            Missing,
            Invalid,
            Image,
            Pdf,
            Ai
        }

        /// <summary>
        /// True when header starts with any of the three signatures. Extra bytes after a signature
        /// are ignored. Header must hold at least as many bytes as each signature it is checked
        /// against.
        /// </summary>
        public static bool IsImage(byte[] header)
        {
            
            if (Equality(JpegHeader, header))
                return true;
            if (Equality(PngHeader, header))
                return true;
            if (Equality(TifHeader, header))
                return true;

            return false;
        }

        private static bool Equality(byte[] refArray, byte[] testArray)
        {
            var i = 0;

            // Stops at the first byte that differs. Reaching the end of refArray means every
            // reference byte matched.
            for (; i < refArray.Length && refArray[i] == testArray[i]; ++i) { }

            if (i == refArray.Length)
                return true;

            return false;
        }
    }
}
