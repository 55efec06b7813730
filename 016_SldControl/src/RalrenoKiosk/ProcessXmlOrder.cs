/*
 * Turns a kiosk XML order file into queued print jobs. Each entry point reads the order and raises
 * a failure status on any problem before throwing. It then splits the prints into one waiting
 * order per paper size and hands them to the print queue. Each failure goes through Refuse, and
 * each queued group is reported through Queue with the same OrderMessageNotify event. Quality and
 * IdPrint must be set before processing, because they are copied onto every waiting order that is
 * built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.Status;
using SLDOutput;
using XmlData;
using XmlLibrary;

namespace SldControl.RalrenoKiosk
{
    public class ProcessXmlOrder : IXmlOrderProcessing
    {
        /// <summary>
        /// Raised once for each queued size group, and once when an order is refused.
        /// </summary>
        public event EventHandler<PrinterOrderStatus> OrderMessageNotify;
        /// <summary>
        /// Explicit interface method that only forwards to CancelHandling; it is separate from the
        /// public Cancel flag below.
        /// </summary>
        void IXmlOrderProcessing.Cancel(string path)
        {
            CancelHandling.Cancel(path);
        }

        public bool Cancel { get; set; }
        public SLDPrintQuality? Quality { get; set; }
        public IndexIdPrint? IdPrint { get; set; }

        public void ProcessDx100Order(string ralrenoPhotoOrderPath, string commandFilename)
        {
            XmlPrintOrderDx100 printOrder;
            try
            {
                // The second argument is passed straight to the reader.
                printOrder = XmlFile.ReadOrderDX100(commandFilename, 5);
            }
            catch (Exception)
            {
                throw Refuse(ralrenoPhotoOrderPath, commandFilename, string.Empty, "Cannot process kiosk order");
            }
            if (printOrder == null)
            {
                throw Refuse(ralrenoPhotoOrderPath, commandFilename, string.Empty, "KIosk order is empty");
            }

            // ResetOrder returns the folder the order now lives in, and that folder replaces the
            // command file path for the rest of the processing.
            string folder = XmlCommands.ResetOrder(commandFilename, printOrder.TaskID);
            if (folder == null)
            {
                throw Refuse(ralrenoPhotoOrderPath, commandFilename, printOrder.TaskID, "Cannot rename kiosk order");
            }

            Queue(SplitAndAddXmlOrder(ralrenoPhotoOrderPath, folder, printOrder));
        }

        public void ProcessD700Order(string ralrenoPhotoOrderPath, string commandFilename)
        {
            (XmlPrintOrderD700 printingOrder, string vimeId) result;
            try
            {
                result = XmlFile.ReadOrderD700(commandFilename, 5);
            }
            catch (Exception )
            {
                // A failed read still resets the command file, with "error" as the tag, before the
                // order is refused.
                XmlCommands.ResetOrder(commandFilename,"error");
                throw Refuse(ralrenoPhotoOrderPath, commandFilename, string.Empty, "Cannot process order");
            }
            if (result.printingOrder == null)
            {
                XmlCommands.ResetOrder(commandFilename, "error");
                throw Refuse(ralrenoPhotoOrderPath, commandFilename, string.Empty, "Cannot process order");
            }

            // Unlike the DX100 path, the original command file path is passed on unchanged.
            Queue(SplitAndAddXmlOrder(ralrenoPhotoOrderPath, commandFilename, result.printingOrder));
        }

        /// <summary>
        /// Queues the size groups and reports each one as queued through OrderMessageNotify.
        /// </summary>
        private void Queue(IList<WaitingOrder> waitingOrders)
        {
            // The whole batch is queued before any notification is raised.
            QueueHandling.AddPrints2Queue(waitingOrders);
            foreach (var waitingOrder in waitingOrders)
            {
                OrderMessageNotify?.Invoke(this, new PrinterOrderStatus(waitingOrder.WaitingOrderId, waitingOrder.SenderType,
                    waitingOrder.OrderNumber, waitingOrder.Sender, null, PrinterModelEnum.Unknown, waitingOrder.WorkingFolder,
                    waitingOrder.PrintCount, SuccessStatus.NotPrinted) { Message = $"Queued {waitingOrder.PrintCount} prints" });
            }
        }

        /// <summary>
        /// Reports a refused order through OrderMessageNotify and returns the exception to throw.
        /// </summary>
        private Exception Refuse(string sender, string commandFilename, string orderNumber, string message)
        {
            // A refusal has no waiting order, so it gets a fresh Guid and a print count of 0, and
            // its folder is the command file's directory.
            OrderMessageNotify?.Invoke(this, new PrinterOrderStatus(Guid.NewGuid(), SenderType.Sld, orderNumber,
                sender, null, PrinterModelEnum.Unknown, Path.GetDirectoryName(commandFilename), 0, SuccessStatus.Failed)
                { Message = message });
            // The exception is returned rather than thrown so callers can write "throw
            // Refuse(...)" and the compiler sees the branch end.
            return new Exception(message);
        }

        private static string GetServer(string ralrenoPhotoOrderFolder) => Path.GetPathRoot(ralrenoPhotoOrderFolder);
        
        /// <summary>
        /// Looks only in parentFolder/rendering/orderId and then searches every level below it for
        /// a file with the same name, with any directory in the order's path dropped. Returns the
        /// first match, or null if any of these levels is missing.
        /// </summary>
        private static string FindImage(string parentFolder, string filenamePath, string orderId)
        {
            var filename = Path.GetFileName(filenamePath);
            var rendering = Directory.EnumerateDirectories(parentFolder, "rendering", System.IO.SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (rendering == null)
            {
                return null;
            }

            var orderFolder = Directory.EnumerateDirectories(rendering, orderId, System.IO.SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (orderFolder == null)
            {
                return null;
            }

            return Directory.EnumerateFiles(orderFolder, filename, System.IO.SearchOption.AllDirectories).FirstOrDefault();
        }
        
        /// <summary>
        /// Builds one WaitingOrder per distinct width and height. For example, prints of 4x6, 4x6
        /// and 5x7 give two orders, one with two prints and one with one. A missing image refuses
        /// the whole order before anything is queued.
        /// </summary>
        private IList<WaitingOrder> SplitAndAddXmlOrder(string ralrenoPhotoOrderFolder, string commandFilename, PrintOrder printingOrder)
        {
            // Runs first so that grouping sees the corrected orientation.
            ResortWidth(printingOrder);
            var orderId = printingOrder.Id;
            var order = ralrenoPhotoOrderFolder;
            var workOrderId = printingOrder.TaskID;
            var xmlType = SenderType.Sld;
            var vimeId = string.Empty;
            var surfaceType = BeltaLix.Enums.SurfaceTypeEnum.Default;

            var list = new List<WaitingOrder>();


            // Grouping uses the anonymous type's value equality on width and height.
            var sizeGroupes = printingOrder.Prints.GroupBy(p => new { Width = p.WidthIn, Height = p.HeightIn });
            // The border setting comes from the first print only and applies to every group; an
            // order with no prints makes First throw here.
            var border = printingOrder.Prints.First().Border > 0;

            foreach (var sizeGroup in sizeGroupes)
            {
                // Every group shares the same storage folder.
                var storagePath = Path.GetDirectoryName(commandFilename);
                var prints = new List<SldPrint>();
                // Display names restart at image1 in each size group.
                var index = 0;
                foreach (Print print in sizeGroup)
                {
                    // The image is found using the TaskID, not the order Id.
                    var imagePath = FindImage(ralrenoPhotoOrderFolder, print.File, printingOrder.TaskID);
                    if (imagePath == null)
                    {
                        throw Refuse(ralrenoPhotoOrderFolder, commandFilename, workOrderId, "Missing image");
                    }
                    prints.Add(new SldPrint(imagePath, print.Qty, print.WidthIn, print.HeightIn) { DisplayImageName = $"image{++index}" });
                }
                var newOrder = new WaitingOrder(
                    xmlType,
                    order,
                    Guid.NewGuid(),
                    workOrderId,
                    prints,
                    border,
                    null,
                    surfaceType,
                    vimeId,
                    storagePath,
                    DateTime.Now,
                    null)
                {
                    WidthInOrMm = sizeGroup.Key.Width,
                    HeightIn = sizeGroup.Key.Height,
                    IndexPrint = IdPrint,
                    PrintQuality = Quality
                };
                list.Add(newOrder);
            }
            return list;
        }
        
        /// <summary>
        /// Swaps width and height in place when the height is 4, 5, 6 or 8. The checks run one
        /// after another on the current values, so a swap can make a later check match. For
        /// example, W=4 and H=5 hits only the height-5 check and becomes W=5, H=4.
        /// </summary>
        private void ResortWidth(PrintOrder printingOrder)
        {
            foreach (var item in printingOrder.Prints)
            {
                // Each block below swaps the two values, even though the temporaries are named
                // differently from block to block.
                if(item.HeightIn.Equals(4))
                {
                    var tempWidth = item.HeightIn;
                    var tempHeight = item.WidthIn;
                    item.WidthIn = tempWidth;
                    item.HeightIn = tempHeight;
                }
                if (item.HeightIn.Equals(5))
                {
                    var tempWidth = item.WidthIn;
                    var tempHeight = item.HeightIn;
                    item.WidthIn = tempHeight;
                    item.HeightIn = tempWidth;
                }

                if (item.HeightIn.Equals(6))
                {
                    var tempWidth = item.HeightIn;
                    var tempHeight = item.WidthIn;
                    item.WidthIn = tempWidth;
                    item.HeightIn = tempHeight;
                }
                if (item.HeightIn.Equals(8))
                {
                    var tempWidth = item.WidthIn;
                    var tempHeight = item.HeightIn;
                    item.WidthIn = tempHeight;
                    item.HeightIn = tempWidth;
                }
            }
        }
    }
}
