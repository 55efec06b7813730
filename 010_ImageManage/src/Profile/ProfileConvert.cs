/*
 * Reads image metadata to classify the colour space as ExifData, and reports the date taken and
 * orientation along the way. GetImageData is the entry point. It calls ProfileType, which works
 * through BitmapMetadata queries in a fixed order. IsRGB checks pixel formats, and ProfileSettings
 * decides whether ICC profile handling is configured.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BeltaLix.Enums;

namespace ImageManage.Profile
{
    public static class ProfileConvert
    {
        private static readonly ColorContext SRgb = new ColorContext(PixelFormats.Bgr24);
        /// <summary>
        /// Returns the colour-space class for a frame and sets dateTaken. Any exception gives
        /// ExifData.Error. Because dateTaken is passed by reference, it may keep a value read
        /// before the failure.
        /// </summary>
        internal static ExifData GetImageData(BitmapFrame myBitmapFrame, out string? dateTaken)
        {
            dateTaken = null;
            try
            {
                var profileType = ProfileType(myBitmapFrame.Metadata, out var _, out dateTaken);
                return profileType;
            }
            catch (Exception)
            {
                return ExifData.Error;
            }
        }
        private static void GetProfile(BitmapFrame bitmapFrame)
        {
            var i = 0;
            foreach (var color in bitmapFrame.ColorContexts)
            {
                i++;
                using var s = color.OpenProfileStream();
                var bytes = new byte[s.Length];
                s.Read(bytes, 0, (int)s.Length);
                File.WriteAllBytes("c:\\temp\\profile" + i.ToString() + ".bin", bytes);
            }
        }

        /// <summary>
        /// Compares the four bytes at offset 52 of bArray with searchArray, so bArray must hold at
        /// least 56 bytes.
        /// </summary>
        private static bool GetHpIccDevice(byte[] bArray)
        {
            // Hp look like: 'sRGB'
            // 874c4149 30353138 2020a7a3 11ae4a2e 7580a0d9 3d960f3d 
            var searchArray = new byte[] { 0x73, 0x52, 0x47, 0x42 };
            var headerDeviceManufacturer = new byte[4]; // up to 4 characters after the 52 offset
            Array.Copy(bArray, 52, headerDeviceManufacturer, 0, 4);
            return headerDeviceManufacturer.SequenceEqual(searchArray);
    }

        /// <summary>
        /// Only Bgr24, Bgr32 and Bgra32 count. Other formats, such as Pbgra32 or Rgb24, return
        /// false.
        /// </summary>
        internal static bool IsRGB(BitmapSource myBitmapFrame)
        {
            if (myBitmapFrame.Format == PixelFormats.Bgr24
                || myBitmapFrame.Format == PixelFormats.Bgr32
                || myBitmapFrame.Format == PixelFormats.Bgra32                                
                )
                return true;

            return false;
        }


        private static ExifData ProfileType(ImageMetadata metadata, out string? format, out string? dateTaken)
        {
            return ProfileType(metadata, out format, out dateTaken, out var _);
        }
        private static ExifData ProfileType(ImageMetadata metadata, out string? format, out string? dateTaken,
            out ushort? orientation)
        {
            var data = metadata as BitmapMetadata;
            dateTaken = null;
            orientation = null;
            if (data != null)
            {
                // The metadata is frozen when possible, so the later queries read a fixed
                // snapshot.
                if (data.CanFreeze) data.Freeze();

                format = data.Format;

                if (data.ContainsQuery("/app1/ifd/exif/subifd:{uint=36867}"))
                {
                    var obj = data.GetQuery("/app1/ifd/exif/subifd:{uint=36867}");
                    // dateTaken is set only when the value is a string.
                    if (obj != null) dateTaken = obj as string;              
                }
                if (data.ContainsQuery("System.Photo.Orientation"))
                {
                    var obj = data.GetQuery("System.Photo.Orientation");
                    // This cast expects the orientation value to be boxed as ushort.
                    if (obj != null) orientation = (ushort) obj;
                }
                object? uShortValue = null;
                if (data.ContainsQuery("/app1/{ushort=0}/{ushort=34665}/{ushort=40961}"))
                {
                    uShortValue =
                        data.GetQuery("/app1/{ushort=0}/{ushort=34665}/{ushort=40961}");
                }

                // The date and orientation are read before this return, so they still reach the
                // caller when the colour-space value is missing.
                if (uShortValue == null) return ExifData.NoExif;

                // A value of 1 is classed as sRGB directly. Any other value goes on to the string
                // check below.
                if ((ushort) uShortValue == 1) return ExifData.sRGB;

                object? stringValue = null;
                if (data.ContainsQuery("/app1/{ushort=0}/{ushort=34665}/{ushort=40965}/{ushort=1}"))
                {
                    stringValue = data.GetQuery("/app1/{ushort=0}/{ushort=34665}/{ushort=40965}/{ushort=1}");
                }

                // stringValue still can be null
                switch (stringValue as string)
                {
                    case null: return ExifData.Other;
                    case "R98":
                        return ExifData.sRGB;
                    case "R03":
                        return ExifData.AdobeRGB;
                    default:
                        return ExifData.Other;
                }

            }

            // Metadata that isn't BitmapMetadata gives an empty format and NoExif.
            format = "";
            return ExifData.NoExif;
        }
        

    }

    public class ProfileSettings  
    {
        public string? IccProfileUri;  // path to ICC file
        public ProfileOption UseIccProfile; 
        public ProfileSource ProfileSource;
        public bool AddProfile; // attach ICC profile to image

        /// <summary>
        /// False when no profile option is chosen, or when the File option has no IccProfileUri;
        /// true in every other case.
        /// </summary>
        public bool IsSet
        {
            get
            {
                if (UseIccProfile == ProfileOption.Nothing) return false;
                if (UseIccProfile == ProfileOption.File && IccProfileUri == null) return false;

                return true;
            }
        }
    }
}
