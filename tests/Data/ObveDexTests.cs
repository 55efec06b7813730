/*
 * Tests the ObveDex kiosk store RalrenoData and BackupRestore, each against a database file in a
 * TempFolder. KioskStore shows how the store finds its file: it reads the AppDomain's
 * DataDirectory entry while it is constructed. The backup test seeds printers, kiosk folders and
 * kiosk settings through SldDataEntities, copies the file to a backup and then on to a restore
 * target, and reads each kind back.
 */
using BeltaLix.Enums;
using BeltaLix.Ralreno;
using ObveDex;
using ObveDex.CopyData;

namespace Tests;

public class ObveDexTests
{
    /// <summary>SLDConnector's kiosk store, as the program opens it: on the database in DataDirectory.</summary>
    internal static IRalrenoData KioskStore(string folder)
    {
        // DataDirectory is process-wide, so the old value is kept and put back in finally, even if
        // the constructor throws.
        var before = AppDomain.CurrentDomain.GetData("DataDirectory");
        AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        try
        {
            // The store picks up its file here, at construction. The first test finds the database
            // under the folder even though DataDirectory was already restored.
            return new RalrenoData();
        }
        finally
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", before);
        }
    }

    [Fact]
    public async Task KioskStoreKeepsFoldersOnceAndOneIndexQualityRow()
    {
        using var t = new TempFolder();
        var store = KioskStore(t.Path);

        // Folder names are kept once, whatever their case. Adding "photos" after "Photos" still
        // returns true, but only the first spelling is listed.
        Assert.True(await store.AddRalrenoFolderAsync("Photos"));
        Assert.True(await store.AddRalrenoFolderAsync("photos"));
        Assert.Equal(new[] { "Photos" }, await store.GetRalrenoFolderListAsync());
        Assert.True(await store.RemoveRalrenoFolderAsync("Photos"));
        // Removing a name that is no longer stored returns false rather than throwing.
        Assert.False(await store.RemoveRalrenoFolderAsync("Photos"));
        Assert.Empty(await store.GetRalrenoFolderListAsync());

        // With no settings row yet, both values come back null.
        Assert.Equal((null, null), await store.GetRalrenoIndexQualityAsync());
        await store.AddRalrenoSettingsAsync(IndexIdPrint.LastIndex, SLDPrintQuality.Quality);
        // The quality-only overload updates the single settings row. The index from the first call
        // stays, and the quality becomes Speed.
        await store.AddRalrenoSettingsAsync(SLDPrintQuality.Speed);
        Assert.Equal((IndexIdPrint.LastIndex, SLDPrintQuality.Speed), await store.GetRalrenoIndexQualityAsync());
        Assert.True(File.Exists(Path.Combine(t.Path, SldDataEntities.DbFile)));
    }

    [Fact]
    public async Task BackupAndRestoreCopyKioskDataPrintersAndSettings()
    {
        using var t = new TempFolder();
        var main = t.File(SldDataEntities.DbFile);
        await using (var entities = new SldDataEntities(main))
        {
            var model = new SldData2.PrinterModel { Id = Guid.NewGuid(), ModelName = "SL-D700" };
            entities.Printers.Add(new SldData2.Printer { Id = Guid.NewGuid(), PrinterName = "P1", PrinterModel = model });
            entities.RalrenoKioskFolders.Add(new RalrenoKioskFolder { Id = Guid.NewGuid(), FolderName = "Photos" });
            entities.RalrenoKioskSettings.Add(new RalrenoKioskSettings { IndexPrint = IndexIdPrint.FirstId, Quality = SLDPrintQuality.Quality });
            await entities.SaveChangesAsync();
        }
        // The IsMetric setting is written into the same file through ObveDex.Data after the
        // entities are disposed.
        Assert.True(await new ObveDex.Data(main).SaveSettingAsync("IsMetric", "True"));

        IBackupRestore backup = new BackupRestore(t.File("backup.SLDdb"));
        Assert.True(await new BackupRestore(main).CopyTo(backup));
        var restored = new BackupRestore(t.File("restored.db"));
        Assert.True(await backup.CopyTo(restored));
        // A text file with the backup extension is refused: CopyTo returns false and the restore
        // target is left to the earlier copy.
        Assert.False(await new BackupRestore(t.File("photo.SLDdb", "not a backup")).CopyTo(restored));

        Assert.Equal("True", (await restored.GetSettingsAsync())["IsMetric"]);
        await using var result = new SldDataEntities(restored.DataFile);
        Assert.Equal("P1", result.Printers.Single().PrinterName);
        Assert.Equal("Photos", result.RalrenoKioskFolders.Single().FolderName);
        var kiosk = result.RalrenoKioskSettings.Single();
        Assert.Equal((IndexIdPrint.FirstId, SLDPrintQuality.Quality), (kiosk.IndexPrint, kiosk.Quality));
    }
}
