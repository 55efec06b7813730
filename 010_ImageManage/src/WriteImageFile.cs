/*
 * Saves a BitmapFrame as a JPEG or BMP file and builds output file names. The encoded format
 * decides the extension on disk: whatever name is given, WriteJpgFile writes to a name ending in
 * .jpg and WriteBmpFile to one ending in .bmp. Both writers retry on IOException after a 500 ms
 * pause, reopening and truncating the file each time. They wrap every other failure in an
 * Exception with a short message and the original as its inner exception.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Imaging;


namespace ImageManage
{
    internal static class WriteImageFile
    {
        /// <summary>
        /// Returns filename unchanged if no file has that name. Otherwise it appends count and
        /// count+1 to the base name and checks again. Example: if a.jpg exists it tries a01.jpg,
        /// and if that exists, a0101.jpg, because the recursive call starts count at 0 again.
        /// </summary>
        public static string UniqueFileName(string filename, int count = 0)
        {
            if (File.Exists(filename))
            {
                string extension = Path.GetExtension(filename);
                string core = Path.GetFileNameWithoutExtension(filename);
                string? parent = Path.GetDirectoryName(filename);
                string newFileName;
                if (parent == null) newFileName = core + count + ++count + extension;
                else
                    newFileName = Path.Combine(parent, core + count + ++count + extension);

                return UniqueFileName(newFileName);
            }

            return filename;
        }

        /// <summary>
        /// Keeps a path already ending in .jpg, in any case. Otherwise it replaces the extension
        /// with .jpg, or appends .jpg when there is none.
        /// </summary>
        private static string JpgFilename(string filePath)
        {
            var extension = Path.GetExtension(filePath);

            if (!string.IsNullOrEmpty(extension))
            {
                if (extension.ToLower() == ".jpg")
                {
                    return filePath;
                }
                var location = Path.GetDirectoryName(filePath);
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                if (location != null) return Path.Combine(location, fileName + ".jpg");
                return fileName + ".jpg";
            }
            else
            {
                return filePath + ".jpg";
            }
        }
        /// <summary>
        /// Same rules as JpgFilename, using .bmp.
        /// </summary>
        private static string BmpFilename(string filePath)
        {
            var extension = Path.GetExtension(filePath);

            if (!string.IsNullOrEmpty(extension))
            {
                if (extension.ToLower() == ".bmp")
                {
                    return filePath;
                }
                var location = Path.GetDirectoryName(filePath);
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                if (location != null) return Path.Combine(location, fileName + ".bmp");
                return fileName + ".bmp";
            }
            else
            {
                return filePath + ".bmp";
            }
        }

        /// <summary>
        /// Encodes one frame at quality 80. Only IOExceptions raised while saving are retried, up
        /// to retry times, so the default of 6 gives 7 attempts. An IOException from File.Open
        /// itself is not caught here.
        /// </summary>
        internal static void WriteJpgFile(BitmapFrame destinationFrame, string outputFile,
            int retry = 6)
        {
            using (Stream jpegStreamOut = File.Open(JpgFilename(outputFile), FileMode.Create, FileAccess.ReadWrite))
            {
                try
                {
                    var jpegEncoder = new JpegBitmapEncoder();

                    jpegEncoder.Frames.Add(destinationFrame);
                    jpegEncoder.QualityLevel = 80;
                    jpegEncoder.Save(jpegStreamOut);
                }
                catch (OutOfMemoryException e)
                {
                    throw new Exception("Out of Memory", e);
                }
                catch (OverflowException e)
                {
                    throw new Exception("Overflow", e);
                }
                catch (ArithmeticException e)
                {
                    throw new Exception("Arithmetic error", e);
                }
                catch (IOException e)
                {
                    if (retry > 0)
                    {
                        Thread.Sleep(500);
                        // The stream is closed first so the retry can reopen the file.
                        jpegStreamOut.Close();
                        // The recursive call opens the file again with FileMode.Create, so each
                        // retry starts from an empty file.
                        WriteJpgFile(destinationFrame, outputFile, retry = retry - 1);
                        return;
                    }

                    throw new Exception("File IO error", e);
                }
                catch(COMException e)
                {
                    throw new Exception("File corrupt", e);
                }
                catch (ArgumentException e)
                {
                    throw new Exception("File corrupt", e);
                }
                catch (FileFormatException e)
                {
                    throw new Exception("File format", e);
                }
                catch(Exception e)
                {
                    throw new Exception("Error", e);
                }
                finally
                {
                    jpegStreamOut.Close();
                }
            }
        }

        /// <summary>
        /// Works like WriteJpgFile but uses BmpBitmapEncoder, with no quality setting.
        /// </summary>
        internal static void WriteBmpFile(BitmapFrame destinationFrame, string outputFile,
            int retry = 6)
        {
            using (Stream jpegStreamOut = File.Open(BmpFilename(outputFile), FileMode.Create, FileAccess.ReadWrite))
            {
                try
                {
                    var jpegEncoder = new BmpBitmapEncoder();

                    jpegEncoder.Frames.Add(destinationFrame);

                    jpegEncoder.Save(jpegStreamOut);
                }
                catch (OutOfMemoryException e)
                {
                    throw new Exception("Out of Memory", e);
                }
                catch (OverflowException e)
                {
                    throw new Exception("Overflow", e);
                }
                catch (ArithmeticException e)
                {
                    throw new Exception("Arithmetic error", e);
                }
                catch (IOException e)
                {
                    if (retry > 0)
                    {
                        Thread.Sleep(500);
                        jpegStreamOut.Close();
                        WriteBmpFile(destinationFrame, outputFile, retry = retry - 1);
                        return;
                    }

                    throw new Exception("File IO error", e);
                }
                catch(COMException e)
                {
                    throw new Exception("File corrupt", e);
                }
                catch (ArgumentException e)
                {
                    throw new Exception("File corrupt", e);
                }
                catch (FileFormatException e)
                {
                    throw new Exception("File format", e);
                }
                catch(Exception e)
                {
                    throw new Exception("Error", e);
                }
                finally
                {
                    jpegStreamOut.Close();
                }
            }
        }


        /// <summary>
        /// Tries the save while count is 0 or more, so the default of 5 gives up to 6 attempts 2 s
        /// apart. NotSupportedException and InvalidOperationException return false at once, without
        /// retrying.
        /// </summary>
        private static bool SaveImage(Stream fileStream, JpegBitmapEncoder jpegEncoder, int count = 5)
        {
            if (count < 0) return false;

            try
            {
                jpegEncoder.Save(fileStream);
                return true;
            }
            catch (NotSupportedException)
            {
                // format doesn't support save
                return false;
            }
            catch (InvalidOperationException)
            {
                // bad format
                return false;
            }
            catch (Exception)
            {
                Thread.Sleep(2000);
                return SaveImage(fileStream, jpegEncoder, count = count - 1);
            }
        }
    }
}
