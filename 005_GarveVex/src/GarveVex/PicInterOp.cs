/*
 * Queries printer media, paper sources and DEVMODE buffers through PicWrapperClass and converts
 * the wrapper's MgdMediaData arrays into lists, dictionaries and records. Each static method
 * creates its own wrapper, calls StartCpic, queries, and calls StopCpic, so it needs no PicInterop
 * instance. The GetDevMode methods instead share one wrapper that is started in the constructor
 * and stopped in Dispose, so an instance must be created before them and disposed after them.
 * Media numbers are mapped to a MediaSource tray by a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.InteropServices;
using PicWrapper64;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using MediaSource = BeltaLix.Enums.MediaSource;

namespace GarveVex
{
    public sealed class PicInterop : IDisposable
    {
        /// <summary>
        /// Started once in the constructor and shared by the instance GetDevMode methods until
        /// Dispose stops it.
        /// </summary>
        private readonly PicWrapperClass picWrapperClass;

        public PicInterop()
        {
            picWrapperClass = new PicWrapperClass();
            picWrapperClass.StartCpic();
            
        }

        /// <summary>
        /// Starts a throwaway session and reports how many printer names came back, e.g. "3
        /// printers"; any exception is returned as its text instead of being thrown.
        /// </summary>
        public static string TestPicWrapper()
        {
            try
            {
                var instance = new PicWrapperClass();
                instance.StartCpic();
                instance.GetPrinterNames(out string[] names);
                instance.StopCpic();
                return $"{names.Length} printers";
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// Copies the media, quality and colour-management arrays into name/number lists and
        /// discards the fourth wrapper output. The session is stopped before the loops, which only
        /// read the arrays already returned.
        /// </summary>
        public static void GetMedia(string printerName, out List<MediaType> media, out List<MediaType> quality, out List<MediaType> cmOptions)
        {
            var instance = new PicWrapperClass();
            instance.StartCpic();
            instance.GetMediaData(ref printerName, out var pMediaTypeArray,
                out var pQualityTypeArray,
                out var pCmOptionsArray,
                out _);
            instance.StopCpic();
            media = new List<MediaType>();
            foreach (var mededData in pMediaTypeArray)
            {
                media.Add(new MediaType { Name = mededData.name, Number = mededData.number });
            }

            quality = new List<MediaType>();
            foreach (var mededData in pQualityTypeArray)
            {
                quality.Add(new MediaType { Name = mededData.name, Number = mededData.number });
            }

            cmOptions = new List<MediaType>();
            foreach (var mededData in pCmOptionsArray)
            {
                cmOptions.Add(new MediaType { Name = mededData.name, Number = mededData.number });
            }
        }

        /// <summary>
        /// Keys the result by media number; Dictionary.Add throws ArgumentException if the wrapper
        /// reports the same number twice.
        /// </summary>
        public static Dictionary<int, string> GetMedias(string printerName)
        {
            var mediaTypes = new Dictionary<int, string>();


            var instance = new PicWrapperClass();
            instance.StartCpic();
            instance.GetMediaData(ref printerName,
                out var pMediaTypeArray,
                out _,
                out _,
                out _);

            instance.StopCpic();
            foreach (var mededData in pMediaTypeArray)
            {
                mediaTypes.Add(mededData.number, mededData.name);
            }

            return mediaTypes;
        }
        /// <summary>
        /// Uses one session for all printers. A printer whose query throws is skipped silently, and
        /// a printer that reports no media gets no MediaPrinter, so the result can be shorter than
        /// the input.
        /// </summary>
        public static IList<MediaPrinter> GetMedias(IEnumerable<(string name, PrinterModelEnum model, nint handle)> printerNames)
        {
            IList<MediaPrinter> mediaPrinters = new List<MediaPrinter>();
            var instance = new PicWrapperClass();
            instance.StartCpic();
            foreach (var printerName in printerNames)
            {
                try
                {
                    var name = printerName.name;
            
                    instance
                        .GetMediaData(ref name,
                            out var pMediaTypeArray,
                            out _,
                            out _,
                            out _);
            
            
                    foreach (var mededData in pMediaTypeArray)
                    {
                        // The lookup is by name, so two inputs with the same name share one
                        // MediaPrinter, which keeps the model and handle of the first.
                        var mediaPrinter = mediaPrinters.FirstOrDefault(p => p.PrinterName == printerName.name);
                        if (mediaPrinter == null)
                        {
                            mediaPrinter = new MediaPrinter(printerName.name, printerName.model, printerName.handle);
                            mediaPrinters.Add(mediaPrinter);
                        }

                        // TryAdd keeps the first name for a repeated media number rather than
                        // throwing.
                        mediaPrinter.MediaRecords.TryAdd(mededData.number, mededData.name);
                    }
                }
                catch (Exception)
                {
                }
            }

            instance.StopCpic();

            return mediaPrinters;
        }

        /// <summary>
        /// Lists every source the wrapper reports, enabled or not, and passes through whether
        /// duplex is allowed.
        /// </summary>
        public static List<(int number, string name)> GetPrinterSources(string printerName, out bool isDuplex)
        {
            var sources = new List<(int number, string name)>();
            var instance = new PicWrapperClass();
            instance.StartCpic();
            var printerNameCopy = printerName;
            instance.GetSources(ref printerNameCopy, out MgdMediaData[] psources, out var isDuplexAllowed);
            foreach (var mededData in psources)
            {
                sources.Add(new(mededData.number, mededData.name));
            }

            isDuplex = isDuplexAllowed;

            instance.StopCpic();
            return sources;
        }
        /// <summary>
        /// Returns only the media whose isEnabled flag is set for the given source number; the
        /// wrapper's first output is discarded.
        /// </summary>
        public static List<(int number, string name)> GetPrinterMediaForSource(string printerName, int sourceNumber)
        {
            var mediaTypes = new List<(int number, string name)>();


            var instance = new PicWrapperClass();
            instance.StartCpic();
            var printerNameCopy = printerName;


            instance.GetDataForSource(ref printerNameCopy, sourceNumber, out _, out var pMedias);

            foreach (var mededData in pMedias)
            {
                if (mededData.isEnabled)
                {
                    mediaTypes.Add(new(mededData.number, mededData.name));
                }
            }

            instance.StopCpic();
            return mediaTypes;
        }


        /// <summary>
        /// Groups media descriptions by printer name; a printer with no media gets no key, and a
        /// repeated name appends to the same list. Unlike the overload that takes handles, one
        /// failing printer aborts the loop and the exception propagates, while the finally block
        /// still runs StopCpic.
        /// </summary>
        public static Dictionary<string, List<MediaDescription>> GetPrinterMedias(List<(string name, PrinterModelEnum model)> printerNames)
        {
            var mediaTypes = new Dictionary<string, List<MediaDescription>>();


            var instance = new PicWrapperClass();
            instance.StartCpic();
            try
            {
                foreach (var printerName in printerNames)
                {
                    var name = printerName.name;
                    instance
                        .GetMediaData(ref name,
                            out var pMediaTypeArray,
                            out _,
                            out _,
                            out _);

                    foreach (var mededData in pMediaTypeArray)
                    {
                        if (!mediaTypes.ContainsKey(printerName.name))
                        {
                            mediaTypes.Add(printerName.name, new List<MediaDescription>());
                        }

                        mediaTypes[printerName.name].Add(new MediaDescription
                        {
                            MediaName = mededData.name,
                            MediaNumber = mededData.number,
                            PrinterModelEnum = printerName.model,
                            MediaSources = new List<MediaSource> { GetMediaSource(mededData.number) }
                        });
                    }
                }
            }
            finally
            {
                instance.StopCpic();
            }
            return mediaTypes;
        }

        /// <summary>
        /// Single-printer form of the grouped overload that returns the descriptions directly; an
        /// empty media array gives an empty list.
        /// </summary>
        public static List<MediaDescription> GetPrinterMedias((string name, PrinterModelEnum model) printerName)
        {
            var mediaDescriptions = new List<MediaDescription>();



            var instance = new PicWrapperClass();
            instance.StartCpic();
            var name = printerName.name;
            instance
                .GetMediaData(ref name,
                out var pMediaTypeArray,
                out _,
                out _,
                out _);

            foreach (var mededData in pMediaTypeArray)
            {
                mediaDescriptions.Add(new MediaDescription
                {
                    MediaName = mededData.name,
                    MediaNumber = mededData.number,
                    PrinterModelEnum = printerName.model,
                    MediaSources = new List<MediaSource> { GetMediaSource(mededData.number) }
                });
            }

            instance.StopCpic();

            return mediaDescriptions;
        }

        /// <summary>
        /// Fixed lookup from media number to tray: 447 gives T1, 441 to 446 and 448 give T2, and
        /// every other number, listed or not, gives B, so 999 maps to B.
        /// </summary>
        private static MediaSource GetMediaSource(int media)
        {
            return media switch
            {
                438 => MediaSource.B,
                439 => MediaSource.B,
                440 => MediaSource.B,
                441 => MediaSource.T2,
                442 => MediaSource.T2,
                443 => MediaSource.T2,
                444 => MediaSource.T2,
                445 => MediaSource.T2,
                446 => MediaSource.T2,
                447 => MediaSource.T1,
                448 => MediaSource.T2,
                700 => MediaSource.B,
                701 => MediaSource.B,
                702 => MediaSource.B,
                703 => MediaSource.B,
                704 => MediaSource.B,
                705 => MediaSource.B,
                720 => MediaSource.B,
                723 => MediaSource.B,
                730 => MediaSource.B,
                _ => MediaSource.B,
            };
        }


        /// <summary>
        /// Builds a DEVMODE buffer through the instance session with the border always set to
        /// borderless. Colour management is system when printerColorManage is true and none
        /// otherwise. Width is passed before height, and the real paper width and height from the
        /// wrapper come back as realPaperSize.
        /// </summary>
        public byte[] GetDevMode1(string printerName, int source, int height, int width, int surface, int printQuality, bool printerColorManage, out Int32Size realPaperSize,
            out int dpi, out string message)
        {
            message = "";
            dpi = 0;
            // The returned buffer is whatever the wrapper leaves in this ref variable.
            byte[] devTemp = new byte[] { };

            int realWidth = 0;
            int realHeight = 0;

            int colorMangement =
                (int)PaperColorManagement.PIC_PWS_COLOR_NONE;
            if (printerColorManage)
            {
                colorMangement = (int)PaperColorManagement.PIC_PWS_COLOR_SYSTEM;
            }

            int border = (int)PrintBorderSetting.PIC_PWS_BORDERLESS;

                picWrapperClass.GetDevMode(ref devTemp,
                    printerName,
                    width,
                    height,
                    surface,
                    border,
                    printQuality,
                    colorMangement,
                    source,
                    ref dpi,
                    ref realWidth,
                    ref realHeight,
                    ref message);

                
                realPaperSize = new(realWidth, realHeight);
                return devTemp;

            
        }
        /// <summary>
        /// Like GetDevMode1, but it takes a media number and an SLDPrintQuality, lets the caller
        /// choose the border (true selects with-border, false keeps borderless) and also returns x
        /// and y from the wrapper.
        /// </summary>
        public byte[] GetDevMode(string printerName, int height, int width, int source, int mediaNumber, bool border, BeltaLix.Enums.SLDPrintQuality printQuality, bool printerColorManage,
            out Int32Size realPaperSize, out int x, out int y, out int dpi, out string message)
        {
            message = "";
            dpi = 0;
            byte[] devTemp = new byte[] { };

            int realWidth = 0;
            int realHeight = 0;

            int colorMangement =
                (int)PaperColorManagement.PIC_PWS_COLOR_NONE;
            if (printerColorManage)
            {
                colorMangement = (int)PaperColorManagement.PIC_PWS_COLOR_SYSTEM;
            }



                int nonBorder = (int)PrintBorderSetting.PIC_PWS_BORDERLESS;
            if (border)
            {
                nonBorder = (int)PrintBorderSetting.PIC_PWS_WITHBORDER;
            }

            // x and y must be assigned before they are passed by ref, so they start at 0 and keep
            // that value unless the wrapper writes them.
            x = 0;
            y = 0;
            picWrapperClass.GetDevMode(ref devTemp,
                printerName,
                width,
                height,
                mediaNumber,
                nonBorder,
                (int)printQuality,
                colorMangement,
                source,
                ref dpi,
                ref realWidth,
                ref realHeight,
                ref x,
                ref y,
                ref message);


            realPaperSize = new(realWidth, realHeight);

            return devTemp;
        }

        /// <summary>
        /// Получить информации о принтере
        /// </summary>
        public static (int? mediaNumber, short? source, int colorMode) GetMedia(byte[] devMode, string printerName)
        {
            var instance = new PicWrapperClass();
            instance.StartCpic();

            try
            {
                // When GetDevModeInfo returns false the result is (null, null, 0); an exception is
                // written to the console and rethrown, and the finally block always runs StopCpic.
                if (instance.GetDevModeInfo(ref devMode, printerName, out DevModeData devInfo))
                {
                    return ((int?)devInfo.mediaNumber, (short?)devInfo.source, devInfo.cm);
                }
                return (default, default, 0);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            finally
            {
                instance.StopCpic();
            }
        }

        /// <summary>
        /// Returns the buffer the wrapper produces with colour management switched per setting; the
        /// wrapper's message is discarded.
        /// </summary>
        public static byte[] SetCm(byte[] devMode, string printerName, bool setting)
        {
            byte[] devModeReturn;
            string message = "";
            bool cm = setting;

            var instance = new PicWrapperClass();
            instance.StartCpic();
            instance.SetDevModeCm(ref devMode, out devModeReturn, printerName, cm, out message);
            instance.StopCpic();

            return devModeReturn;
        }

        /// <summary>
        /// Stops the session started by the constructor, after which this instance should not be
        /// used for GetDevMode calls.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                picWrapperClass.StopCpic();
            }
        }





        /// <summary>
        /// Managed copy of the MgdMediaData fields; Combined formats the number, a colon, the name,
        /// a space and the flag, so 441, "A", true gives "441:A True".
        /// </summary>
        public struct LocalMediaData
        {
            public string name { get; set; }
            public int number { get; set; }
            public bool isEnabled { get; set; }
            public int width { get; set; }
            public int height { get; set; }

            public string Combined => $"{number}:{name} {isEnabled}";

        }
        /// <summary>
        /// Name and number pair that fills the three lists GetMedia returns.
        /// </summary>
        public struct MediaType
        {
            public string Name;
            public int Number;
        }

        /// <summary>
        /// Projects each MgdMediaData field by field into a LocalMediaData and keeps the order; an
        /// empty input gives an empty array.
        /// </summary>
        public static LocalMediaData[] GetLocalMediaDatas(MgdMediaData[] mgdMediaDatas)
        {
            return mgdMediaDatas.Select(p => new LocalMediaData()
            {
                name = p.name,
                number = p.number,
                isEnabled = p.isEnabled,
                width = p.width,
                height = p.height,
            }).ToArray();
        }
    }
}
