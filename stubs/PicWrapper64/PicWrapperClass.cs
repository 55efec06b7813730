// Stand-in for PicWrapper64.PicWrapperClass, the printer driver's managed media/DEVMODE wrapper
// (the real one wraps the driver's "CPic" object and is not available here). It answers from a
// small media table per printer model and builds a DEVMODEW block (printer name in the first 64
// bytes as UTF-16, then the size, media, source, quality and colour fields it was given, and the
// border/quality/colour values in the driver-private bytes after the public 220 bytes).
// Printers are those of the printer SDK stand-in (stubs/PsmSdk), read from the same list.
using System.Text;

namespace PicWrapper64
{
    public sealed class PicWrapperClass
    {
        // DEVMODEW layout (offsets of the public part; 220 bytes) and the driver-private part.
        private const int DeviceNameBytes = 64;
        private const int OffSpecVersion = 64, OffDriverVersion = 66, OffSize = 68, OffDriverExtra = 70, OffFields = 72;
        private const int OffOrientation = 76, OffPaperSize = 78, OffPaperLength = 80, OffPaperWidth = 82;
        private const int OffCopies = 86, OffDefaultSource = 88, OffPrintQuality = 90, OffColor = 92;
        private const int OffYResolution = 96, OffIcmMethod = 188, OffMediaType = 196;
        private const int PublicSize = 220;
        private const int OffQuality = PublicSize, OffBorder = PublicSize + 4, OffCm = PublicSize + 8;
        private const int DriverExtra = 12;

        private const int DmOrientation = 0x1, DmPaperSize = 0x2, DmPaperLength = 0x4, DmPaperWidth = 0x8,
            DmCopies = 0x100, DmDefaultSource = 0x200, DmPrintQuality = 0x400, DmColor = 0x800,
            DmYResolution = 0x2000, DmIcmMethod = 0x800000, DmMediaType = 0x2000000;
        private const short DmPaperUser = 256, DmColorColor = 2, DmOrientPortrait = 1;
        private const int DmIcmMethodNone = 1, DmIcmMethodSystem = 2;

        /// <summary>Unprintable margin of a print with border, in 0.1 mm.</summary>
        private const int BorderMarginMm10 = 30;

        private static readonly Dictionary<int, string> MediaNames = new()
        {
            { 700, "Glossy" }, { 701, "Lustre" }, { 702, "Matte" },
            { 720, "ProSLuster" }, { 723, "ProSGloss" }, { 730, "ProMatte" },
        };

        private static readonly Dictionary<string, int[]> MediaByModel = new()
        {
            { "D700", new[] { 700, 701, 702 } },
            { "D800", new[] { 700, 701, 702, 720, 723 } },
            { "D1000", new[] { 700, 701, 702, 720, 723, 730 } },
            { "D500", new[] { 700, 701, 702 } },
        };

        private static readonly Dictionary<string, (int number, string name)[]> SourcesByModel = new()
        {
            { "D700", new[] { (7, "Roll") } },
            { "D800", new[] { (7, "Roll") } },
            { "D1000", new[] { (294, "Roll"), (542, "Cassette") } },
            { "D500", new[] { (294, "Roll"), (542, "Cassette") } },
        };

        private static readonly MgdMediaData[] Qualities =
        {
            new() { number = 1, name = "Speed", isEnabled = true },
            new() { number = 2, name = "Standard", isEnabled = true },
            new() { number = 3, name = "Quality", isEnabled = true },
        };

        private static readonly MgdMediaData[] CmOptions =
        {
            new() { number = (int)PaperColorManagement.PIC_PWS_COLOR_NONE, name = "None", isEnabled = true },
            new() { number = (int)PaperColorManagement.PIC_PWS_COLOR_SYSTEM, name = "System", isEnabled = true },
        };

        private static readonly MgdMediaData[] BorderOptions =
        {
            new() { number = (int)PrintBorderSetting.PIC_PWS_BORDERLESS, name = "Borderless", isEnabled = true },
            new() { number = (int)PrintBorderSetting.PIC_PWS_WITHBORDER, name = "With border", isEnabled = true },
        };

        private static readonly MgdMediaData[] PaperSizes =
        {
            new() { number = 1, name = "89 x 127 mm", width = 890, height = 1270, isEnabled = true },
            new() { number = 2, name = "102 x 152 mm", width = 1020, height = 1520, isEnabled = true },
            new() { number = 3, name = "127 x 178 mm", width = 1270, height = 1780, isEnabled = true },
            new() { number = 4, name = "152 x 203 mm", width = 1520, height = 2030, isEnabled = true },
        };

        private List<(string name, string model)>? _printers;

        /// <summary>Loads the printer list; every other call needs it.</summary>
        public void StartCpic() => _printers = SdkPrinterList.Read();

        public void StopCpic() => _printers = null;

        public void GetPrinterNames(out string[] names) => names = Printers.Select(p => p.name).ToArray();

        public void GetMediaData(ref string printerName, out MgdMediaData[] media, out MgdMediaData[] quality,
            out MgdMediaData[] cmOptions, out MgdMediaData[] borderOptions)
        {
            media = MediaFor(ModelOf(printerName));
            quality = Qualities.ToArray();
            cmOptions = CmOptions.ToArray();
            borderOptions = BorderOptions.ToArray();
        }

        public void GetSources(ref string printerName, out MgdMediaData[] sources, out bool isDuplexAllowed)
        {
            sources = SourcesByModel[ModelOf(printerName)]
                .Select(s => new MgdMediaData { number = s.number, name = s.name, isEnabled = true }).ToArray();
            isDuplexAllowed = false;
        }

        /// <summary>A source the model does not have gives no paper sizes and no media.</summary>
        public void GetDataForSource(ref string printerName, int sourceNumber, out MgdMediaData[] paperSizes,
            out MgdMediaData[] medias)
        {
            var model = ModelOf(printerName);
            bool known = SourcesByModel[model].Any(s => s.number == sourceNumber);
            paperSizes = known ? PaperSizes.ToArray() : Array.Empty<MgdMediaData>();
            medias = known ? MediaFor(model) : Array.Empty<MgdMediaData>();
        }

        public void GetDevMode(ref byte[] devMode, string printerName, int width, int height, int media, int border,
            int printQuality, int colorManagement, int source, ref int dpi, ref int realWidth, ref int realHeight,
            ref string message)
        {
            int x = 0, y = 0;
            GetDevMode(ref devMode, printerName, width, height, media, border, printQuality, colorManagement, source,
                ref dpi, ref realWidth, ref realHeight, ref x, ref y, ref message);
        }

        /// <summary>
        /// width/height: page size in 0.1 mm. On success devMode is the new block, message is empty,
        /// dpi is 300 (600 for quality 3), realWidth/realHeight the printable area in dots and x/y its
        /// offset from the page corner in dots (0 when borderless). On a refused setting devMode stays
        /// as given and message says why.
        /// </summary>
        public void GetDevMode(ref byte[] devMode, string printerName, int width, int height, int media, int border,
            int printQuality, int colorManagement, int source, ref int dpi, ref int realWidth, ref int realHeight,
            ref int x, ref int y, ref string message)
        {
            var printer = Printers.FirstOrDefault(p => p.name == printerName);
            if (printer.name == null)
            {
                message = $"Printer '{printerName}' not found";
                return;
            }

            var model = ModelKey(printer.model);
            if (!MediaByModel[model].Contains(media))
            {
                message = $"Media {media} is not supported by {printer.model}";
                return;
            }

            if (SourcesByModel[model].All(s => s.number != source))
            {
                message = $"Source {source} is not supported by {printer.model}";
                return;
            }

            if (width <= 0 || height <= 0)
            {
                message = $"Invalid page size {width} x {height}";
                return;
            }

            var block = new byte[PublicSize + DriverExtra];
            WriteName(block, printerName);
            Put16(block, OffSpecVersion, 0x0401);
            Put16(block, OffDriverVersion, 0x0100);
            Put16(block, OffSize, PublicSize);
            Put16(block, OffDriverExtra, DriverExtra);
            Put32(block, OffFields, DmOrientation | DmPaperSize | DmPaperLength | DmPaperWidth | DmCopies |
                                    DmDefaultSource | DmPrintQuality | DmColor | DmYResolution | DmIcmMethod | DmMediaType);
            int resolution = printQuality >= 3 ? 600 : 300;
            Put16(block, OffOrientation, DmOrientPortrait);
            Put16(block, OffPaperSize, DmPaperUser);
            Put16(block, OffPaperLength, height);
            Put16(block, OffPaperWidth, width);
            Put16(block, OffCopies, 1);
            Put16(block, OffDefaultSource, source);
            Put16(block, OffPrintQuality, resolution);
            Put16(block, OffColor, DmColorColor);
            Put16(block, OffYResolution, resolution);
            Put32(block, OffMediaType, media);
            Put32(block, OffQuality, printQuality);
            Put32(block, OffBorder, border);
            SetCm(block, colorManagement);

            int margin = border == (int)PrintBorderSetting.PIC_PWS_WITHBORDER ? BorderMarginMm10 : 0;
            dpi = resolution;
            realWidth = Dots(width - 2 * margin, resolution);
            realHeight = Dots(height - 2 * margin, resolution);
            x = Dots(margin, resolution);
            y = Dots(margin, resolution);
            message = "";
            devMode = block;
        }

        /// <summary>False when the block is not a DEVMODE of this driver.</summary>
        public bool GetDevModeInfo(ref byte[] devMode, string printerName, out DevModeData info)
        {
            info = default;
            if (!IsValid(devMode))
                return false;
            info.mediaNumber = BitConverter.ToInt32(devMode, OffMediaType);
            info.source = BitConverter.ToInt16(devMode, OffDefaultSource);
            info.cm = BitConverter.ToInt32(devMode, OffCm);
            return true;
        }

        /// <summary>Returns a copy with colour management set to system (cm) or none.</summary>
        public void SetDevModeCm(ref byte[] devMode, out byte[] devModeOut, string printerName, bool cm, out string message)
        {
            if (!IsValid(devMode))
            {
                devModeOut = devMode;
                message = "Invalid DEVMODE";
                return;
            }

            devModeOut = devMode.ToArray();
            SetCm(devModeOut, (int)(cm ? PaperColorManagement.PIC_PWS_COLOR_SYSTEM : PaperColorManagement.PIC_PWS_COLOR_NONE));
            message = "";
        }

        private List<(string name, string model)> Printers =>
            _printers ?? throw new InvalidOperationException("StartCpic was not called");

        private string ModelOf(string printerName)
        {
            var printer = Printers.FirstOrDefault(p => p.name == printerName);
            if (printer.name == null)
                throw new ArgumentException($"Printer '{printerName}' not found", nameof(printerName));
            return ModelKey(printer.model);
        }

        /// <summary>Model names such as "SL-D800" map to their table; anything else uses the D700 table.</summary>
        private static string ModelKey(string model) =>
            MediaByModel.Keys.OrderByDescending(k => k.Length).FirstOrDefault(model.Contains) ?? "D700";

        private static MgdMediaData[] MediaFor(string model) => MediaByModel[model]
            .Select(m => new MgdMediaData { number = m, name = MediaNames[m], isEnabled = true }).ToArray();

        private static bool IsValid(byte[]? devMode) =>
            devMode != null && devMode.Length >= PublicSize + DriverExtra &&
            BitConverter.ToInt16(devMode, OffSize) == PublicSize &&
            BitConverter.ToInt16(devMode, OffDriverExtra) == DriverExtra;

        private static void SetCm(byte[] block, int colorManagement)
        {
            Put32(block, OffCm, colorManagement);
            Put32(block, OffIcmMethod,
                colorManagement == (int)PaperColorManagement.PIC_PWS_COLOR_SYSTEM ? DmIcmMethodSystem : DmIcmMethodNone);
        }

        private static void WriteName(byte[] block, string name)
        {
            // dmDeviceName is 32 UTF-16 characters including the terminating zero.
            var bytes = Encoding.Unicode.GetBytes(name.Length > 31 ? name[..31] : name);
            Array.Copy(bytes, block, Math.Min(bytes.Length, DeviceNameBytes - 2));
        }

        private static int Dots(int mm10, int dpi) => (int)Math.Round(mm10 * dpi / 254.0);

        private static void Put16(byte[] block, int offset, int value) =>
            BitConverter.TryWriteBytes(block.AsSpan(offset, 2), (short)value);

        private static void Put32(byte[] block, int offset, int value) =>
            BitConverter.TryWriteBytes(block.AsSpan(offset, 4), value);
    }
}
