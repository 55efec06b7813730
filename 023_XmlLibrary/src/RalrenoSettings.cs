/*
 * Builds the full paths of the XML exchange files by joining a caller's folder with fixed file
 * names, and creates shared folders. Nothing is cached; each helper recomputes its path from the
 * argument. The command file name is a public field, so reassigning it changes what CommandXmlFile
 * returns afterward.
 */
using System.IO;

namespace XmlLibrary
{
    public static class RalrenoSettings
    {
        /// <summary>
        /// The order file names have no path helper here and are read directly from these fields.
        /// </summary>
        public static string _orderXmlFile = "DX100-1.xml";
        public static string _orderD700XmlFile = "D700-1.xml";
        private static string _reportXmlFile = "report.xml";
        private static string _statusXmlFile = "order_status.xml";
        private static string _errorXmlFile = "error.xml";
        public static string _commandXmlFile = "command.xml";
        private static string _printerListXmlFile = "printer_list.xml";

        /// <summary>
        /// Appends a printer subfolder, so C:\srv becomes C:\srv\printer on Windows.
        /// </summary>
        public static string PrinterFolder(string dakisphotserver)
        {
            return Path.Combine(dakisphotserver, "printer");
        }

        private static string CombinePath(string path, string filename)
        {
            return Path.Combine(path, filename);
        }

        public static System.Collections.Generic.List<string> CommonFolders { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Returns true when the folder already exists or is created along with any missing parent
        /// folders, and false when creation throws.
        /// </summary>
        public static bool CreateCommonFolder(string folder)
        {
            bool result;
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                    result = true;
                }
                catch (System.Exception)
                {
                    result = false;
                }
            }
            else
            {
                return true;
            }

            return result;
        }

        public static string ReportXmlFile(string path)
        {
            return CombinePath(path, _reportXmlFile);
        }

        public static string StatusXmlFile(string path)
        {
            return CombinePath(path, _statusXmlFile);
        }

        public static string PrinterStatusXmlFile(string path)
        {
            return CombinePath(path, _printerListXmlFile);
        }

        public static string ErrorXmlFile(string path)
        {
            return CombinePath(path, _errorXmlFile);
        }

        public static string CommandXmlFile(string path)
        {
            return CombinePath(path, _commandXmlFile);
        }
        
    }
}
