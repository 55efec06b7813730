/*
 * Lists printers for XML status output, each with ID, status, code and paper width; the name and
 * media fields stay in memory only.
 */
using System;
using System.Xml.Serialization;

namespace XmlLibrary
{
    [Serializable]
    public class Printer
    {
        [XmlIgnore] public string PrinterName;

        [XmlIgnore] public int MediaCode;

        [XmlIgnore] public string MediaName;

        public string ID { get; set; }
        public string Status { get; set; }

        public byte Code { get; set; }
        public double PaperWidth { get; set; }
    }

    [Serializable]
    public class PrinterStatusList
    {
        /// <summary>
        /// Has no setter, so it is not serialized; it always mirrors Printers.Count.
        /// </summary>
        public int Number => Printers.Count;

        public System.Collections.Generic.List<Printer> Printers { get; set; } = new System.Collections.Generic.List<Printer>();
    }
}
