/*
 * Calls OrderManage's Hotfolder_AlertOrders handler directly, with no poller, passing a hand-built
 * HotFolderJobs, and checks what happens to each job folder. A lookup rule stored under the test's
 * DataDirectory decides which subfolder is queued. The subfolder with no rule is reported through
 * missingChannels and left on disk. The queued WaitingOrder is read from the static
 * QueueHandling.QueuedOrders and removed in finally, because that queue outlives the test.
 */
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.Status;
using HotFolderSettings;
using Poller;
using SldData2.LookupData;
using SLDController.HotFolder;

namespace Tests;

/// <summary>
/// 017 hot-folder orders: OrderManage turns ready job folders into queued orders by their lookup
/// rules (018, in a database under DataDirectory).
/// </summary>
public class OrderManageTests
{
    [Fact]
    public async Task KeptFiles_MoveToOrdersProcessed_AndFolderWithoutRuleIsMissing()
    {
        using var temp = new TempFolder();
        using var data = new ControllerData(temp.Path);
        WaitingOrder? waitingOrder = null;
        try
        {
            var lookupId = Guid.NewGuid();
            // The rule is named Prints5x7 and the folder below is prints5x7, so the match the
            // assertions rely on does not depend on case.
            await new Lookup().AddLookupAsync("Prints5x7", lookupId, 5, 7, (int)SurfaceTypeEnum.Matte,
                IndexIdPrint.FirstId, 0, "Printer A");
            var image = temp.File("prints5x7/a.jpg", "image");
            var other = temp.File("nolookup/b.jpg", "image");
            var orderManage = new OrderManage();
            List<string>? missing = null;
            var statuses = new List<PrinterOrderStatus?>();
            orderManage.missingChannels += (_, folders) => missing = folders;
            orderManage.alertOrder += status => statuses.Add(status);

            // A null job is passed first. The first status the alertOrder handler records is
            // expected to be null.
            orderManage.Hotfolder_AlertOrders(this, null);
            orderManage.Hotfolder_AlertOrders(this, new HotFolderJobs(Guid.NewGuid(), temp.Path,
                new List<string> { Path.GetDirectoryName(image)!, Path.GetDirectoryName(other)! }, false));

            // Only the folder's own name is reported for a subfolder with no rule, not its full
            // path.
            Assert.Equal(new[] { "nolookup" }, missing);
            Assert.True(File.Exists(other));
            waitingOrder = QueueHandling.QueuedOrders.Values.Single(p => p.LookupId == lookupId);
            Assert.Equal(("Printer A", SurfaceTypeEnum.Matte, IndexIdPrint.FirstId), (waitingOrder.PrinterName, waitingOrder.Surface, waitingOrder.IndexPrint));
            Assert.Equal("image"u8.ToArray(), Assert.Single(waitingOrder.Prints).ImageBytes);
            Assert.False(File.Exists(image));
            // A kept file moves into FolderNames.OrdersProcessed, under a subfolder named by the
            // order number. Its original path is gone, while its bytes are already held in the
            // order's print.
            Assert.True(File.Exists(Path.Combine(temp.Path, FolderNames.OrdersProcessed, waitingOrder.OrderNumber, "a.jpg")));
            Assert.Null(statuses[0]);
            Assert.Equal((waitingOrder.WaitingOrderId, SuccessStatus.NotPrinted), (statuses[1]!.SplitOrderId, statuses[1]!.OrderStatus));
        }
        finally
        {
            if (waitingOrder != null) QueueHandling.RemoveQueuedOrder(waitingOrder.WaitingOrderId);
        }
    }
}
