/*
 * Feeds kiosk order files through ProcessXmlOrder and inspects what ends up in the static
 * QueueHandling queue. Print builds one print element of an order file. Processor creates a
 * processor with fixed quality and index settings and records every order notification. Queued
 * reads the queued orders of one order number, sorted by width. Each test removes what it queued,
 * or checks that nothing was queued.
 */
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.Status;
using SldControl.RalrenoKiosk;

namespace Tests;

/// <summary>The order queue is static, so the tests that fill it run alone.</summary>
[CollectionDefinition("SldControl", DisableParallelization = true)]
public class SldControlCollection;

/// <summary>016 ProcessXmlOrder: kiosk order files (images under rendering/&lt;TaskID&gt;) into the queue.</summary>
[Collection("SldControl")]
public class ProcessXmlOrderTests
{
    /// <summary>
    /// Border and Surface are always written as 0, and the sizes are inserted as they are, so 4
    /// becomes &lt;Width&gt;4&lt;/Width&gt;.
    /// </summary>
    private static string Print(string file, double width, double height, int qty) =>
        $"<Print><File>{file}</File><Width>{width}</Width><Height>{height}</Height><Qty>{qty}</Qty><Border>0</Border><Surface>0</Surface></Print>";

    private static (ProcessXmlOrder processor, List<PrinterOrderStatus> notified) Processor()
    {
        // The Quality and IdPrint set here must appear again on every queued order, as the first
        // test checks.
        var processor = new ProcessXmlOrder { Quality = SLDPrintQuality.Quality, IdPrint = IndexIdPrint.FirstIndex };
        var notified = new List<PrinterOrderStatus>();
        // The handler adds to a plain list, which the tests read only after the processing calls
        // have returned.
        processor.OrderMessageNotify += (_, status) => notified.Add(status);
        return (processor, notified);
    }

    /// <summary>
    /// Sorting by WidthInOrMm gives a fixed order for indexing; for example, the 6 in order comes
    /// before the 8 in one.
    /// </summary>
    private static List<WaitingOrder> Queued(string orderNumber) =>
        QueueHandling.QueuedOrders.Values.Where(o => o.OrderNumber == orderNumber).OrderBy(o => o.WidthInOrMm).ToList();

    [Fact]
    public void DX100_and_D700_orders_are_queued_one_waiting_order_per_size()
    {
        using var kiosk = new TempFolder();
        // Images sit under rendering/<TaskID>, so T7 has its three prints and T8 its one.
        foreach (var image in new[] { "a.jpg", "b.jpg", "c.jpg" }) kiosk.File($"rendering/T7/{image}", "jpg");
        kiosk.File("rendering/T8/d.jpg", "jpg");
        var dx100 = kiosk.File("order.xml",
            $"<DX100><TaskID>T7</TaskID><Prints>{Print("a.jpg", 4, 6, 1)}{Print("b.jpg", 6, 4, 2)}{Print("c.jpg", 8, 10, 1)}</Prints></DX100>");
        var d700 = kiosk.File("d700.xml", $"<D700><TaskID>T8</TaskID><Prints>{Print("d.jpg", 5, 7, 3)}</Prints></D700>");
        var (processor, notified) = Processor();
        try
        {
            processor.ProcessDx100Order(kiosk.Path, dx100);
            processor.ProcessD700Order(kiosk.Path, d700);

            // 4x6 and 6x4 both come out as 6x4; the DX100 order file is renamed, the D700 one is not
            Assert.False(File.Exists(dx100));
            Assert.True(File.Exists(dx100 + ".T7.processed"));
            Assert.True(File.Exists(d700));
            var dx = Queued("T7");
            // a.jpg (4x6, qty 1) and b.jpg (6x4, qty 2) merge into one 6x4 order of 3 prints, and
            // c.jpg makes a separate 8x10 order of 1.
            Assert.Equal(new[] { (6d, (double?)4d, 3), (8d, 10d, 1) }, dx.Select(o => (o.WidthInOrMm, o.HeightIn, o.PrintCount)));
            // Prints keep their order inside the merged order, so index 1 is b.jpg, with its path
            // resolved under the kiosk folder.
            Assert.Equal(Path.Combine(kiosk.Path, "rendering", "T7", "b.jpg"), dx[0].Prints[1].OriginalFilename);
            var d7 = Assert.Single(Queued("T8"));
            Assert.Equal((5d, (double?)7d, 3), (d7.WidthInOrMm, d7.HeightIn, d7.PrintCount));
            Assert.All(dx.Append(d7), o =>
            {
                Assert.Equal((SenderType.Kiosk, kiosk.Path, kiosk.Path), (o.SenderType, o.Sender, o.WorkingFolder));
                Assert.Equal((SLDPrintQuality.Quality, IndexIdPrint.FirstIndex), (o.PrintQuality, o.IndexPrint));
            });

            // There is one notification per queued order, in the same order as the sorted queue
            // entries.
            Assert.Equal(dx.Append(d7).Select(o => o.WaitingOrderId), notified.Select(s => s.SplitOrderId));
            Assert.All(notified, s => Assert.Equal((SuccessStatus.NotPrinted, SenderType.Kiosk, kiosk.Path), (s.OrderStatus, s.SenderType, s.OrderPath)));
        }
        finally
        {
            // Cleanup goes by order number, because the processor generates the waiting-order ids.
            foreach (var order in Queued("T7").Concat(Queued("T8"))) QueueHandling.RemoveQueuedOrder(order.WaitingOrderId);
        }
    }

    [Fact]
    public void An_order_with_a_missing_image_is_refused_and_nothing_of_it_is_queued()
    {
        using var kiosk = new TempFolder();
        kiosk.File("rendering/T9/a.jpg", "jpg");
        var order = kiosk.File("order.xml", $"<D700><TaskID>T9</TaskID><Prints>{Print("a.jpg", 6, 4, 1)}{Print("gone.jpg", 8, 10, 1)}</Prints></D700>");
        var (processor, notified) = Processor();

        // a.jpg exists but gone.jpg does not, and the exception comes out of the call.
        Assert.Equal("Missing image", Assert.Throws<Exception>(() => processor.ProcessD700Order(kiosk.Path, order)).Message);

        Assert.Empty(Queued("T9"));
        var refused = Assert.Single(notified);
        // The one notification is Failed, carries the task id as the order number and has the same
        // text as the exception.
        Assert.Equal((SuccessStatus.Failed, "T9", "Missing image", kiosk.Path), (refused.OrderStatus, refused.OrderNumber, refused.Message, refused.OrderPath));
    }
}
