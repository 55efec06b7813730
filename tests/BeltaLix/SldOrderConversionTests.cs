/*
 * Tests for ConvertSplitOrder.Convert2SldOrder. An order's own IndexPrint and PrintQuality take
 * priority over the defaults passed in, and null values fall back to those defaults. The first
 * test also checks that the id, path, widths, prints and cancellation link carry over.
 */
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderStatus;

namespace Tests;

public class SldOrderConversionTests
{
    /// <summary>
    /// Width 152 is above 49, so it is read as millimetres. Index and quality are nullable so the
    /// fallback can be tested.
    /// </summary>
    private static WaitingOrder Order(IndexIdPrint? index, SLDPrintQuality? quality) =>
        new(SenderType.Remote, "remote", Guid.NewGuid(), "R7", new List<SldPrint> { new("a.jpg", 1, 152, 102) }, true,
            null, SurfaceTypeEnum.Any, "", "work", new DateTime(2024, 5, 1), "P1")
        {
            WidthInOrMm = 152, IndexPrint = index, PrintQuality = quality
        };

    [Fact]
    public void OrderOwnQualityAndIndexPrintOverrideTheDefaults()
    {
        var order = Order(IndexIdPrint.LastIndex, SLDPrintQuality.Quality);
        var sldOrder = ConvertSplitOrder.Convert2SldOrder(order, IndexIdPrint.None, SLDPrintQuality.Speed, true);

        Assert.Equal(SLDPrintQuality.Quality, sldOrder.Quality);
        Assert.Equal(IndexIdPrint.LastIndex, sldOrder.IndexIdPrint);
        Assert.Equal(order.WaitingOrderId, sldOrder.Id);
        Assert.Equal("work", sldOrder.Path);
        Assert.Equal(152, sldOrder.WidthMm);
        // 152 mm gives WidthIn 6, matching the 6-inch to 152 mm pair in WidthConversionTests.
        Assert.Equal(6, sldOrder.WidthIn);
        Assert.True(sldOrder.Sorted);
        Assert.Same(order.Prints, sldOrder.SldPrints);
        // Cancelling the waiting order also cancels the order it became.
        order.TokenSource.Cancel();
        Assert.True(sldOrder.CancellationTokenSource.IsCancellationRequested);
    }

    [Fact]
    public void WithoutOwnSettingsTheDefaultsAreUsed()
    {
        // Both own settings are null, so FirstId and Speed passed here must appear in the result.
        var sldOrder = ConvertSplitOrder.Convert2SldOrder(Order(null, null), IndexIdPrint.FirstId,
            SLDPrintQuality.Speed, false);

        Assert.Equal(SLDPrintQuality.Speed, sldOrder.Quality);
        Assert.Equal(IndexIdPrint.FirstId, sldOrder.IndexIdPrint);
    }
}
