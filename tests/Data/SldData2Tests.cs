/*
 * Tests the SldData2 layer against fresh database files. It covers the Lookup rules, the printer,
 * source, media and ICC profile store behind ISldData, and BackupRestore. Each test gives the file
 * path directly, through DataFile or the constructor, rather than through DataDirectory. A profile
 * can only be saved once the chain exists: model, printer, sources, media, and the links between
 * them. The last test seeds that chain plus columns edited through the entities, to see that a
 * backup round trip keeps them.
 */
using BeltaLix.Data;
using BeltaLix.Enums;
using Microsoft.EntityFrameworkCore;
using SldData2;
using SldData2.CopyData;
using SldData2.LookupData;

namespace Tests;

public class SldData2Tests
{
    [Fact]
    public async Task LookupRuleIsAddedListedReadForEditingAndDeleted()
    {
        using var t = new TempFolder();
        ILookup lookup = new Lookup { DataFile = t.File("SldControllerData3.db") };
        var id = Guid.NewGuid();

        // The arguments are: folder name, id, width and length in inches, surface as an int, index
        // setting, border and printer name.
        Assert.True(await lookup.AddLookupAsync("6x4", id, 6, 4, (int)SurfaceTypeEnum.Matte, IndexIdPrint.LastIndex, 1, "P1"));

        // The list view is checked here, and the border is read through GetAllLookupsAsync.
        var item = Assert.Single(await lookup.GetPageSettingsAsync());
        Assert.Equal((id, "6x4", 6d, 4d, SurfaceTypeEnum.Matte), (item.Id, item.FolderName, item.WidthIn, item.LengthIn, item.Surface));
        Assert.Equal(1, Assert.Single(await lookup.GetAllLookupsAsync()).Border);

        // GetLookupAsync returns the edit form, whose members are named PrintWidth, PrintLength,
        // SurfaceType, IndexIdPrint and Printer.
        var edit = await lookup.GetLookupAsync(id);
        Assert.Equal(("6x4", 6d, 4d, SurfaceTypeEnum.Matte, IndexIdPrint.LastIndex, "P1"),
            (edit.FolderName, edit.PrintWidth, edit.PrintLength, edit.SurfaceType, edit.IndexIdPrint, edit.Printer));

        // Deleting an id that is already gone returns false, and reading it afterwards gives null
        // instead of an exception.
        Assert.True(await lookup.DeleteLookup(id));
        Assert.False(await lookup.DeleteLookup(id));
        Assert.Empty(await lookup.GetPageSettingsAsync());
        Assert.Null(await lookup.GetLookupAsync(id));
    }

    [Fact]
    public async Task SldDataStoresSourcesAndMediaAndReturnsMediaDataWithProfile()
    {
        using var t = new TempFolder();
        ISldData data = new SldData2.Data(t.File("SldControllerData3.db"));

        var modelId = await data.AddUpdatePrinterModel("SL-D700", PrinterModelEnum.D700);
        // A second call with the same model name returns the same id, so AddUpdatePrinterModel
        // does not duplicate models.
        Assert.Equal(modelId, await data.AddUpdatePrinterModel("SL-D700", PrinterModelEnum.D700));
        Assert.Equal(modelId, await data.GetModelId("SL-D700"));
        var printerId = await data.AddUpdatePrinter("P1", modelId);
        var roll = await data.AddUpdateSource(printerId, (1, "Roll"));
        var tray = await data.AddUpdateSource(printerId, (2, "Tray"));
        var medias = await data.AddUpdateMedias(modelId, new List<(int, string)> { (700, "Glossy"), (701, "Lustre") });
        // Both media are linked to the roll and only Glossy to the tray, so Glossy ends up with
        // two links and Lustre with one.
        Assert.True(await data.UpdatePrinterMediaSourceLookups(medias.Select(p => p.mediaId).ToList(), roll.sourceId, printerId));
        Assert.True(await data.UpdatePrinterMediaSourceLookups(new List<Guid> { medias[0].mediaId }, tray.sourceId, printerId));
        Assert.True(await data.SaveIccProfile("P1", 700, "glossy.icc"));
        // Media number 999 has no link to the printer, so no profile is saved and the call returns
        // false.
        Assert.False(await data.SaveIccProfile("P1", 999, "none.icc"));

        var mediaData = await data.GetPrinterMediaData("P1");
        // Each media is listed once, 700 then 701, even though 700 is linked through two sources.
        Assert.Equal(new[] { 700, 701 }, mediaData.Select(p => p.MediaNumber));
        Assert.Equal(("Glossy", "glossy.icc"), (mediaData[0].MediaName, mediaData[0].IccProfileUrl));
        Assert.Null(mediaData[1].IccProfileUrl);
        // GetAllProfiles also lists media that have no profile, with a null file name.
        Assert.Contains(("P1", 701, (string)null), await data.GetAllProfiles());

        // A source the printer no longer reports goes, and its media links with it.
        Assert.True(await data.RemoveSources(printerId, new List<int> { 2 }));
        // Source numbers are removed per printer but read back per model; only source 1 remains.
        Assert.Equal(new[] { 1 }, (await data.GetSources(modelId)).Select(p => p.sourceNumber));
        Assert.True(await data.RemoveIccProfile("P1", 700));
        Assert.Null((await data.GetPrinterMediaData("P1"))[0].IccProfileUrl);
        // Called with no arguments, RemovePrinterMediaLookups leaves the printer with no media
        // data at all.
        Assert.True(await data.RemovePrinterMediaLookups());
        Assert.Empty(await data.GetPrinterMediaData("P1"));
    }

    [Fact]
    public async Task BackupToNewFileAndRestoreKeepDataAndSettings()
    {
        using var t = new TempFolder();
        var main = t.File("SldControllerData3.db");
        var data = new SldData2.Data(main);
        var modelId = await data.AddUpdatePrinterModel("SL-D700", PrinterModelEnum.D700);
        var printerId = await data.AddUpdatePrinter("P1", modelId);
        var source = await data.AddUpdateSource(printerId, (1, "Roll"));
        var media = await data.AddUpdateMedias(modelId, new List<(int, string)> { (700, "Glossy") });
        await data.UpdatePrinterMediaSourceLookups(new List<Guid> { media[0].mediaId }, source.sourceId, printerId);
        await data.SaveIccProfile("P1", 700, "glossy.icc");
        // The source's MediaSource and the profile's Correction are set straight through the
        // entities, so the round trip is checked on values written outside the Data methods.
        await using (var entities = new SldDataEntities(main))
        {
            (await entities.Sources.SingleAsync()).MediaSource = MediaSource.Cassette;
            (await entities.ColorManagements.SingleAsync()).Correction = "+2";
            await entities.SaveChangesAsync();
        }
        // The lookup goes into the same file because DataFile is set; its border is null and its
        // surface is the int 1.
        await new Lookup { DataFile = main }.AddLookupAsync("6x4", Guid.NewGuid(), 6, 4, 1, IndexIdPrint.None, null, "P1");

        IBackupRestore backup = new BackupRestore(t.File("backup.SLDdb"));
        Assert.True(await new BackupRestore(main).CopyTo(backup));
        // Settings are written into the backup after the copy and are expected to follow it on to
        // the restore.
        Assert.True(await backup.SaveSettingsAsync(new Dictionary<string, string> { ["IsMetric"] = "True" }));

        var restored = new BackupRestore(t.File("restored.db"));
        Assert.True(await backup.CopyTo(restored));
        Assert.Equal("True", (await restored.GetSettingsAsync())["IsMetric"]);
        await using var result = new SldDataEntities(restored.DataFile);
        Assert.Equal(MediaSource.Cassette, (await result.Sources.SingleAsync()).MediaSource);
        var profile = await result.ColorManagements.SingleAsync();
        Assert.Equal(("glossy.icc", "+2"), (profile.IccProfileUrl, profile.Correction));
        Assert.Equal("6x4", (await result.HotfolderSettings.SingleAsync()).FolderName);
        Assert.Single(await new SldData2.Data(restored.DataFile).GetPrinterMediaData("P1"));
    }
}
