using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.Status;
using HotFolderSettings;
using Poller;
using SldData2;
using SldData2.LookupData;

namespace SLDController.HotFolder;

/// <summary>
/// Turns the ready job folders of the hot folder into waiting orders. Each job folder is a
/// subfolder of the hot folder; the lookup rule with its name gives the print size, surface, index
/// print and printer. Subfolders without a rule are reported through missingChannels.
/// </summary>
public class OrderManage
{
    /// <summary>
    /// The printer list of the lookup editor starts with this entry for "no printer chosen".
    /// </summary>
    private const string NoPrinter = "---";

    private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff" };

    /// <summary>
    /// Raised with the names of the subfolders that have no lookup rule.
    /// </summary>
    public event EventHandler<List<string>>? missingChannels;

    /// <summary>
    /// Raised with the queued status of each new order, and with null while the hot folder waits
    /// for files that are still arriving.
    /// </summary>
    public event AlertOrder? alertOrder;

    /// <summary>
    /// Handles HotFolder.AlertOrders. It runs on the poller's thread and returns once the jobs are
    /// queued, so the poller does not look at the same files again meanwhile.
    /// </summary>
    public void Hotfolder_AlertOrders(object? sender, HotFolderJobs? hotFolderJobs)
    {
        if (hotFolderJobs == null)
        {
            alertOrder?.Invoke(null!);
            return;
        }

        ProcessJobsAsync(hotFolderJobs).GetAwaiter().GetResult();
    }

    private async Task ProcessJobsAsync(HotFolderJobs hotFolderJobs)
    {
        ILookup lookup = new Lookup();
        IList<HfSetting> lookups = await lookup.GetAllLookupsAsync();

        var missing = new List<string>();
        var queued = new List<PrinterOrderStatus>();
        foreach (string jobFolder in hotFolderJobs.JobFolders)
        {
            string folderName = Path.GetFileName(jobFolder);
            HfSetting? hfSetting = lookups.FirstOrDefault(p =>
                string.Equals(p.FolderName, folderName, StringComparison.OrdinalIgnoreCase));
            if (hfSetting == null)
            {
                missing.Add(folderName);
                continue;
            }

            List<string> files = Directory.EnumerateFiles(jobFolder, "*", SearchOption.AllDirectories)
                .Where(p => ImageExtensions.Contains(Path.GetExtension(p).ToLowerInvariant()))
                .OrderBy(p => p)
                .ToList();
            if (!files.Any())
                continue;

            WaitingOrder waitingOrder = GetWaitingOrder(jobFolder, folderName, files, hfSetting);
            QueueHandling.AddPrints2Queue(new List<WaitingOrder> { waitingOrder });
            RemoveFiles(hotFolderJobs, jobFolder, files, waitingOrder.OrderNumber);

            queued.Add(new PrinterOrderStatus(waitingOrder.WaitingOrderId, waitingOrder.SenderType,
                waitingOrder.OrderNumber, waitingOrder.Sender, null, PrinterModelEnum.Unknown,
                waitingOrder.WorkingFolder, waitingOrder.PrintCount, SuccessStatus.NotPrinted)
            {
                Message = $"Queued {waitingOrder.PrintCount} prints"
            });
        }

        // Reported after every job folder is done, so a listener's failure cannot hold up a job.
        if (missing.Any())
            missingChannels?.Invoke(this, missing);

        foreach (PrinterOrderStatus printerOrderStatus in queued)
            alertOrder?.Invoke(printerOrderStatus);
    }

    /// <summary>
    /// One order per job folder, one print of each image at the rule's size. The images are read
    /// into the order, so the files can be deleted or moved as soon as it is queued.
    /// </summary>
    private static WaitingOrder GetWaitingOrder(string jobFolder, string folderName, List<string> files,
        HfSetting hfSetting)
    {
        var prints = files.Select(p => new SldPrint(p, 1, hfSetting.WidthIn, hfSetting.LengthIn)
        {
            ImageBytes = File.ReadAllBytes(p)
        }).ToList();

        string? printer = hfSetting.Printer == NoPrinter ? null : hfSetting.Printer;

        return new WaitingOrder(SenderType.Hotfolder, "Hotfolder", Guid.NewGuid(),
            $"{folderName}_{DateTime.Now:yyMMdd-HHmmss}", prints, hfSetting.Border > 0, null,
            hfSetting.Surface ?? SurfaceTypeEnum.Any, jobFolder, jobFolder, DateTime.Now, printer!)
        {
            WidthInOrMm = hfSetting.WidthIn,
            HeightIn = hfSetting.LengthIn,
            IndexPrint = hfSetting.IndexIdPrint,
            LookupId = hfSetting.Id
        };
    }

    /// <summary>
    /// Deletes the processed files, or keeps them in the hot folder's Orders.Processed folder, which
    /// the poller skips.
    /// </summary>
    private static void RemoveFiles(HotFolderJobs hotFolderJobs, string jobFolder, List<string> files,
        string orderNumber)
    {
        foreach (string file in files)
        {
            if (hotFolderJobs.DeleteFolder)
            {
                File.Delete(file);
                continue;
            }

            string processedFile = Path.Combine(hotFolderJobs.Folder, FolderNames.OrdersProcessed, orderNumber,
                Path.GetRelativePath(jobFolder, file));
            Directory.CreateDirectory(Path.GetDirectoryName(processedFile)!);
            File.Move(file, processedFile);
        }
    }
}
