using System.Reflection;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using SldData2.LookupData;
using SLDController.ViewData;
using SLDOutput;

namespace Tests;

/// <summary>
/// 017 hot-folder job from MainViewData.StartHotFolder: the poller (011) hands the settled subfolders
/// to OrderManage, which queues them by their lookup rules.
/// </summary>
public class HotFolderTests
{
    [Fact]
    public async Task StartHotFolder_QueuesTheRuleFolderOnceWritten_AndDeletesItsFiles()
    {
        using var temp = new TempFolder();
        using var data = new ControllerData(temp.Path);
        var lookupId = Guid.NewGuid();
        await new Lookup().AddLookupAsync("4x6", lookupId, 4, 6, (int)SurfaceTypeEnum.Luster, IndexIdPrint.LastIndex, 0, "---");
        var mainViewData = new MainViewData();
        WaitingOrder? waitingOrder = null;
        try
        {
            // The Settings window stops the hot folder and starts it again as it closes (OnSettingsAsync).
            mainViewData.StartHotFolder(Path.Combine(temp.Path, "hot"), true, true);
            typeof(MainViewData).GetMethod("StopHotFolder", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(mainViewData, null);
            var first = temp.File("hot/4x6/a.jpg", "image a");
            var second = temp.File("hot/4x6/b.jpg", "image b");
            var other = temp.File("hot/nolookup/c.jpg", "image c");

            // A file still open for writing keeps the job back (the poller polls every 5 s at least).
            using (new FileStream(second, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                mainViewData.StartHotFolder(Path.Combine(temp.Path, "hot"), true, true);
                await Task.Delay(TimeSpan.FromSeconds(12));
                Assert.DoesNotContain(QueueHandling.QueuedOrders.Values, p => p.LookupId == lookupId);
                Assert.True(File.Exists(first));
                // the poller's "files still arriving" has reached the view data
                Assert.True(mainViewData.WaitingHotfolder);
            }

            var deadline = DateTime.Now.AddSeconds(20);
            while ((waitingOrder = QueueHandling.QueuedOrders.Values.FirstOrDefault(p => p.LookupId == lookupId)) == null
                   && DateTime.Now < deadline)
                await Task.Delay(200);

            Assert.NotNull(waitingOrder);
            Assert.Equal((SenderType.Hotfolder, 4.0, 6.0, SurfaceTypeEnum.Luster, IndexIdPrint.LastIndex, null, 2),
                (waitingOrder.SenderType, waitingOrder.WidthIn, waitingOrder.HeightIn, waitingOrder.Surface,
                    waitingOrder.IndexPrint, waitingOrder.PrinterName, waitingOrder.Prints.Count));
            Assert.False(File.Exists(first) || File.Exists(second));
            Assert.True(File.Exists(other));
        }
        finally
        {
            if (waitingOrder != null) QueueHandling.RemoveQueuedOrder(waitingOrder.WaitingOrderId);
            Detach(mainViewData);
        }
    }

    /// <summary>
    /// Nothing public stops the hot folder, and the constructor subscribes a static event: both would
    /// outlive the test.
    /// </summary>
    private static void Detach(MainViewData mainViewData)
    {
        var hotfolder = typeof(MainViewData).GetField("hotfolder", BindingFlags.NonPublic | BindingFlags.Instance)!;
        ((HotFolderSettings.HotFolder?)hotfolder.GetValue(mainViewData))?.StopPoller();
        var printItemEvent = typeof(ManageBusyOrders).GetField(nameof(ManageBusyOrders.PrintItemEvent), BindingFlags.NonPublic | BindingFlags.Static)!;
        var handlers = ((Delegate?)printItemEvent.GetValue(null))?.GetInvocationList().Where(p => p.Target != mainViewData).ToArray();
        printItemEvent.SetValue(null, Delegate.Combine(handlers ?? Array.Empty<Delegate>()));
    }
}
