/*
 * Contract for turning a kiosk's XML command file into queued print jobs, with cancel, shared
 * print-quality and index-print settings, and status events.
 */
using BeltaLix.Enums;
using BeltaLix.Status;
using System;

namespace SldControl.RalrenoKiosk
{
    public interface IXmlOrderProcessing
    {
        void Cancel(string path);
        void ProcessDx100Order(string ralrenoPhotoOrderPath, string commandFile);
        void ProcessD700Order(string ralrenoPhotoOrderPath, string commandFile);
        event EventHandler<PrinterOrderStatus> OrderMessageNotify;

        SLDPrintQuality? Quality { get; set; }
        IndexIdPrint? IdPrint { get; set; }

    }
}
