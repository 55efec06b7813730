using BeltaLix.Enums;
using BeltaLix.Ralreno;
using DorlaTor;

namespace Tests;

/// <summary>
/// 004 kiosk settings view data over an IRalrenoData store. Executing FolderCommand loads WinForms
/// (the "add" folder dialog sits in the same handler), so only its enabled state is checked here.
/// </summary>
public class RalrenoViewDataTests
{
    private sealed class FakeRalrenoData : IRalrenoData
    {
        public List<string> Folders = new() { @"\\kiosk\one", @"\\kiosk\two" };
        public List<SLDPrintQuality?> SavedQualities = new();
        public Task<RalrenoSettings> GetAllRalrenoSettingsAsync() => Task.FromResult(new RalrenoSettings(IndexIdPrint.FirstId, SLDPrintQuality.High, Folders.ToList()));
        public Task<(IndexIdPrint? indexIdPrint, SLDPrintQuality? quality)> GetRalrenoIndexQualityAsync() => throw new NotSupportedException();
        public Task AddRalrenoSettingsAsync(IndexIdPrint? indexIdPrint, SLDPrintQuality? quality) => throw new NotSupportedException();
        public Task AddRalrenoSettingsAsync(IndexIdPrint? indexIdPrint) => throw new NotSupportedException();
        public Task AddRalrenoSettingsAsync(SLDPrintQuality? quality) { SavedQualities.Add(quality); return Task.CompletedTask; }
        public Task<List<string>> GetRalrenoFolderListAsync() => Task.FromResult(Folders.ToList());
        public Task<bool> AddRalrenoFolderAsync(string name) => throw new NotSupportedException();
        public Task<bool> RemoveRalrenoFolderAsync(string folderName) => throw new NotSupportedException();
    }

    [Fact]
    public async Task Load_ShowsStoredFolders_QualityChangeSaves_DeleteNeedsSelection()
    {
        var store = new FakeRalrenoData();
        var viewData = new RalrenoViewData();
        await viewData.GetDataAsync(store);

        Assert.Equal(store.Folders, viewData.FolderList);
        Assert.Equal(SLDPrintQuality.High, viewData.SelectedSLDPrintQuality);
        viewData.SelectedSLDPrintQuality = SLDPrintQuality.Low;
        Assert.Equal(SLDPrintQuality.Low, store.SavedQualities.Last());

        Assert.False(viewData.FolderCommand.CanExecute("del"));
        viewData.SelectedFolder = @"\\kiosk\one";
        Assert.True(viewData.FolderCommand.CanExecute("del"));
    }
}
