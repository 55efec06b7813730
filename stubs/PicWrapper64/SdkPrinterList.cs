// Part of the PicWrapper64 stand-in: the printers it knows are those the printer SDK stand-in
// (stubs/PsmSdk/psm_sdk_stub.c) simulates, read from the same source: the environment variable
// PSM_STUB_PRINTERS, else psm_stub_printers.txt beside the application, else one printer per model.
// Entries "model:name:serial", separated by ';' or new lines.
namespace PicWrapper64
{
    internal static class SdkPrinterList
    {
        private const string Default =
            "SL-D700:SL-D700:D700SIM01;SL-D800:SL-D800:D800SIM01;SL-D1000:SL-D1000:D1000SIM01;SL-D500:SL-D500:D500SIM01";

        public static List<(string name, string model)> Read()
        {
            string? text = Environment.GetEnvironmentVariable("PSM_STUB_PRINTERS");
            var file = Path.Combine(AppContext.BaseDirectory, "psm_stub_printers.txt");
            if (string.IsNullOrEmpty(text) && File.Exists(file))
                text = File.ReadAllText(file);
            if (string.IsNullOrWhiteSpace(text))
                text = Default;

            return text.Split(';', '\n')
                .Select(entry => entry.TrimEnd('\r').Split(':'))
                .Where(parts => parts.Length >= 2 && parts[0].Length > 0 && parts[1].Length > 0)
                .Select(parts => (parts[1], parts[0]))
                .ToList();
        }
    }
}
