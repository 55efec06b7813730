using BeltaLix.Order;

namespace Tests;

public class WidthConversionTests
{
    [Theory]
    [InlineData(6, 152)]      // lab-rounded sizes, others truncate
    [InlineData(3, 76)]
    [InlineData(49.5, 49)]    // above 49 counts as mm
    public void GetMmTreatsWidthsAbove49AsMillimetres(double width, int mm) =>
        Assert.Equal(mm, ConvertWidth.GetMm(width));

    [Theory]
    [InlineData(49.9, 49.9)]  // below 50 is inches
    [InlineData(254, 10)]
    public void GetInTreatsWidthsFrom50AsMillimetres(double width, double inches) =>
        Assert.Equal(inches, ConvertWidth.GetIn(width), 3);
}
