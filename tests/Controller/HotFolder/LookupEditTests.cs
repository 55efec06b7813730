using BeltaLix.Enums;
using SldData2.LookupData;
using SLDController.ViewData;

namespace Tests;

/// <summary>
/// 017 lookup editor: LookupEditViewData saves a hot-folder lookup rule through 018.
/// </summary>
public class LookupEditTests
{
    [Fact]
    public async Task NewRule_IsSavedWithItsIndexPrint_AndReloadsUnchanged()
    {
        using var temp = new TempFolder();
        using var data = new ControllerData(temp.Path);
        Directory.CreateDirectory(Path.Combine(temp.Path, "4x6"));
        var id = Guid.NewGuid();
        var viewData = new LookupEditViewData();
        await viewData.LoadData(id);
        viewData.FolderName = "4x6";
        viewData.PrintWidthIn = "4";
        viewData.PrintLengthIn = "6";
        viewData.SelectedSurfaceTypeEnum = SurfaceTypeEnum.Luster;
        viewData.SelectedIndexPrint = IndexIdPrint.LastIndex;
        viewData.SelectedPrinter = "Printer A";

        Assert.Empty(await AsyncVoidContext.RunAsync(() => viewData.SaveCommand.Execute(null)));

        var saved = await new Lookup().GetLookupAsync(id);
        Assert.Equal(("4x6", 4.0, 6.0, SurfaceTypeEnum.Luster, IndexIdPrint.LastIndex, "Printer A"),
            (saved.FolderName, saved.PrintWidth, saved.PrintLength, saved.SurfaceType, saved.IndexIdPrint, saved.Printer));
        var reloaded = new LookupEditViewData();
        await reloaded.LoadData(id);
        Assert.Equal(IndexIdPrint.LastIndex, reloaded.SelectedIndexPrint);
        Assert.False(reloaded.SaveCommand.CanExecute(null));
    }

    [Fact]
    public async Task LengthOutside2To39Inches_IsRefusedWithAMessage()
    {
        using var temp = new TempFolder();
        using var data = new ControllerData(temp.Path);
        Directory.CreateDirectory(Path.Combine(temp.Path, "long"));
        var id = Guid.NewGuid();
        var viewData = new LookupEditViewData();
        await viewData.LoadData(id);
        viewData.FolderName = "long";
        viewData.PrintWidthIn = "8";
        viewData.PrintLengthIn = "40";

        var errors = await AsyncVoidContext.RunAsync(() => viewData.SaveCommand.Execute(null));

        // The refusal is a message box, and WPF is not loaded here.
        Assert.Contains("PresentationFramework", Assert.Single(errors).Message);
        Assert.Null(await new Lookup().GetLookupAsync(id));
    }
}
