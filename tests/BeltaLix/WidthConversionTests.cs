using BeltaLix.Order;

namespace Tests;

public class WidthConversionTests
{
    [Theory]
    [InlineData(6, 152)]      // lab-rounded sizes
    [InlineData(3.5, 89)]
    [InlineData(3, 76)]       // others truncate
    [InlineData(49, 1244)]    // below 50 is still inches
    [InlineData(49.5, 49)]    // above 49 counts as mm
    [InlineData(152.7, 152)]
    public void GetMmTreatsWidthsAbove49AsMillimetres(double width, int mm) =>
        Assert.Equal(mm, ConvertWidth.GetMm(width));

    [Theory]
    [InlineData(49.9, 49.9)]  // below 50 is inches
    [InlineData(50, 2)]
    [InlineData(152, 6)]
    [InlineData(254, 10)]
    public void GetInTreatsWidthsFrom50AsMillimetres(double width, double inches) =>
        Assert.Equal(inches, ConvertWidth.GetIn(width), 3);

    [Fact]
    public void SldPrintSizesSwitchUnitsAt40()
    {
        var inches = new SldPrint("a.jpg", 1, 6, 4);
        Assert.Equal(152.4, inches.WidthMm);
        Assert.Equal(101.6, inches.LengthMm);
        Assert.Equal(6, inches.WidthIn);

        var mm = new SldPrint("a.jpg", 1, 152.7, 102);
        Assert.Equal(152, mm.WidthMm);
        Assert.Equal(102, mm.LengthMm);
        Assert.Equal(6, mm.WidthIn);
        Assert.Equal(4, mm.LengthIn);

        // The remote form sets inches through WidthIn/HeightIn.
        var remote = new SldPrint { WidthIn = 5, HeightIn = 7 };
        Assert.Equal(127, remote.WidthMm);
        Assert.Equal(7, remote.LengthIn);
    }
}
