using BeltaLix.Enums;
using DorlaTor;

namespace Tests;

/// <summary>
/// 004 kiosk settings view data over SLDConnector's kiosk store (015 RalrenoData). Executing
/// FolderCommand loads WinForms (the "add" folder dialog sits in the same handler), so only its
/// enabled state is checked here.
/// </summary>
public class RalrenoViewDataTests
{
    [Fact]
    public async Task Load_ShowsStoredFolders_QualityChangeSaves_DeleteNeedsSelection()
    {
        using var t = new TempFolder();
        var store = ObveDexTests.KioskStore(t.Path);
        Assert.True(await store.AddRalrenoFolderAsync(@"\\kiosk\one"));
        Assert.True(await store.AddRalrenoFolderAsync(@"\\kiosk\two"));
        await store.AddRalrenoSettingsAsync(IndexIdPrint.FirstId, SLDPrintQuality.High);

        var viewData = new RalrenoViewData();
        await viewData.GetDataAsync(store);

        Assert.Equal(new[] { @"\\kiosk\one", @"\\kiosk\two" }, viewData.FolderList);
        Assert.Equal(SLDPrintQuality.High, viewData.SelectedSLDPrintQuality);
        viewData.SelectedSLDPrintQuality = SLDPrintQuality.Low;
        KioskPollerTests.WaitFor(() => store.GetRalrenoIndexQualityAsync().Result.quality == SLDPrintQuality.Low, 5);

        Assert.False(viewData.FolderCommand.CanExecute("del"));
        viewData.SelectedFolder = @"\\kiosk\one";
        Assert.True(viewData.FolderCommand.CanExecute("del"));
    }
}
