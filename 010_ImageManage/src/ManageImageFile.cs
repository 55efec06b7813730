using System;
using System.IO;

namespace ImageManage
{
    public static class ManageImageFile
    {
        /// <summary>
        /// Deletes a file if it exists. A blank name or a missing file does nothing, and errors
        /// while deleting are written to the console and swallowed.
        /// </summary>
        public static void DeleteImageTempFile(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName)) return;
            if (!File.Exists(fileName)) return;

            try
            {
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
