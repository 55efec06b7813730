using System.Reflection;
using BeltaLix.Order;
using ImageManage;

namespace Tests;

/// <summary>
/// 010 ImageManage: the parts of its jobs that run without WPF (decoding, metadata and rendering need
/// Windows). PagePlan is not tested here: its result holds a WPF Int32Rect.
/// </summary>
public class ImagingTests
{
    // ImageData.SortPrintOrder reads each file's dates through WPF and then sorts with ImageSorter.
    [Fact]
    public void ImageSorter_PutsNewestFirst_ByDateTakenElseFileCreation()
    {
        var prints = new List<SldPrint>
        {
            new("old.jpg", 1, 152, 102) { DateTaken = new DateTime(2019, 12, 31, 23, 59, 0) },
            new("created.jpg", 1, 152, 102) { FileCreation = new DateTime(2021, 6, 1, 9, 0, 0) },
            new("new.jpg", 1, 152, 102) { DateTaken = new DateTime(2024, 1, 2, 8, 0, 0), FileCreation = new DateTime(2018, 1, 1) },
        };

        prints.Sort(new ImageSorter());

        Assert.Equal(new[] { "new.jpg", "created.jpg", "old.jpg" }, prints.Select(p => p.OriginalFilename));
    }

    // PrintLength decodes the image size through WPF, then applies this private rule.
    [Fact]
    public void PrintLength_Rule_FollowsAspectRatioClampedTo89To1000Mm()
    {
        static int? Length(int width, int height, int widthMm, bool fitAlong) =>
            (int?)typeof(ImageResize).GetMethod("GetLength", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { width, height, widthMm, fitAlong });

        Assert.Equal(228, Length(3000, 2000, 152, true));
        Assert.Equal(228, Length(2000, 3000, 152, true));
        Assert.Equal(101, Length(3000, 2000, 152, false));
        Assert.Equal(89, Length(4000, 1000, 152, false));
        Assert.Equal(1000, Length(8000, 1000, 152, true));
    }

    [Fact]
    public void DeleteImageTempFile_DeletesTheFile_AndIgnoresMissingOrBlankNames()
    {
        using var folder = new TempFolder();
        var file = folder.File("print.jpg", "jpeg");

        ManageImageFile.DeleteImageTempFile(file);
        Assert.False(File.Exists(file));

        ManageImageFile.DeleteImageTempFile(file);
        ManageImageFile.DeleteImageTempFile(" ");
    }
}
