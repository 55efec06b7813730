/*
 * Tests UpgradeSldData, which finds earlier database files in a folder and moves their content
 * into SldControllerData3.db. Each test writes an old-format file through its own context, calls
 * CheckData on the folder, and reads the new file through SldData2.SldDataEntities. CheckData
 * returns a dictionary of step names to success flags, which the tests compare whole or value by
 * value.
 */
using BeltaLix.Data;
using BeltaLix.Enums;
using Microsoft.EntityFrameworkCore;
using SldData.SldData1;
using SldData.SldData2;
using Upgrade;
using V2 = SldData.SldData2;

namespace Tests;

public class UpgradeTests
{
    [Fact]
    public async Task CheckDataUpgradesVersion1FileOnce()
    {
        using var t = new TempFolder();
        // The file takes the name from SldDataEntities1.DataFile, so CheckData finds it in the
        // folder.
        await using (var v1 = new SldDataEntities1(t.File(SldDataEntities1.DataFile)))
        {
            v1.HotfolderSettings.Add(new SldData.SldData1.HotfolderSetting { Id = Guid.NewGuid(), FolderName = "6x4", WidthIn = 6, LengthIn = 4, Border = 1, IndexIdPrint = IndexIdPrint.FirstId });
            v1.Settings.Add(new SldData.SldData1.Setting { Id = Guid.NewGuid(), SettingName = "Hotfolder", Value = "C:\\hf" });
            await v1.SaveChangesAsync();
        }

        var result = await new UpgradeSldData().CheckData(t.Path);

        // A version 1 file gives exactly two steps, Hotfolder and Settings, both true.
        Assert.Equal(new Dictionary<string, bool> { ["Hotfolder"] = true, ["Settings"] = true }, result);
        await using (var v3 = new SldData2.SldDataEntities(t.File("SldControllerData3.db")))
        {
            var hf = await v3.HotfolderSettings.SingleAsync();
            Assert.Equal(("6x4", 1, IndexIdPrint.FirstId), (hf.FolderName, hf.Border, hf.IndexIdPrint));
            Assert.Equal("C:\\hf", (await v3.Settings.SingleAsync()).Value);
        }
        // The upgraded file holds no printer models, yet it is not upgraded again.
        Assert.Equal(new Dictionary<string, bool> { ["OK"] = true }, await new UpgradeSldData().CheckData(t.Path));
    }

    [Fact]
    public async Task CheckDataUpgradesVersion2FileWithLookupsPerPrinter()
    {
        using var t = new TempFolder();
        await using (var v2 = new SldDataEntities2(t.File(SldDataEntities2.DataFile)))
        {
            // Three models with the same media number: one printer of the first, two of the second (same source
            // name) and none of the third (its own source name).
            foreach (var (model, printers) in new[] { (PrinterModelEnum.D700, new[] { "A" }), (PrinterModelEnum.D800, new[] { "B1", "B2" }), (PrinterModelEnum.D1000, new string[0]) })
            {
                var pm = new V2.PrinterModel { Id = Guid.NewGuid(), Model = model, ModelName = model.ToString() };
                // Each model gets its own media row numbered 700 and its own source numbered 1, so
                // only the model tells them apart.
                var media = new V2.Media { Id = Guid.NewGuid(), PrinterModel = pm, MediaNumber = 700, MediaName = "Glossy" + model };
                var source = new V2.Source { Id = Guid.NewGuid(), PrinterModel = pm, SourceNumber = 1, SourceName = printers.Any() ? "Roll" : "Ribbon", MediaSource = MediaSource.Cassette };
                v2.MediaSourceLookups.Add(new MediaSourceLookup { Id = Guid.NewGuid(), Media = media, Source = source });
                foreach (var name in printers)
                {
                    var printer = new V2.Printer { Id = Guid.NewGuid(), PrinterModel = pm, PrinterName = name };
                    // Each printer gets a profile named after itself: three profiles across the
                    // two models that have printers.
                    v2.ColorManagements.Add(new V2.ColorManagement { Id = Guid.NewGuid(), Printer = printer, Media = media, IccProfileUrl = name + ".icc" });
                }
            }
            v2.Settings.Add(new V2.Setting { Id = Guid.NewGuid(), SettingName = "IsMetric", Value = "True" });
            await v2.SaveChangesAsync();
        }

        // CheckData creates SldControllerData3.db from the version 2 file in the same folder.
        var result = await new UpgradeSldData().CheckData(t.Path);
        // run again, the sources stay with their printers
        Assert.All(await new UpgradeSldData().UpgradeV2(t.File("SldControllerData3.db"), t.File(SldDataEntities2.DataFile)), p => Assert.True(p.Value, p.Key));

        // A version 2 upgrade reports eight steps, and each must be true.
        Assert.Equal(8, result.Count);
        Assert.All(result, p => Assert.True(p.Value, p.Key));
        await using var v3 = new SldData2.SldDataEntities(t.File("SldControllerData3.db"));
        var lookups = await v3.PrinterSourceMediaLookups
            .Select(p => new { p.Printer.PrinterName, PrinterModel = p.Printer.PrinterModelId, MediaModel = p.Media.PrinterModelId, SourcePrinter = p.Source.PrinterId, p.PrinterId, p.Source.MediaSource })
            .ToListAsync();
        // There is one lookup per printer, A, B1 and B2. The model with no printer adds none, and
        // the second UpgradeV2 run adds no duplicates.
        Assert.Equal(new[] { "A", "B1", "B2" }, lookups.Select(p => p.PrinterName).Order());
        // Each lookup's media and printer share a model, and its source belongs to that printer.
        // So sources held per model in version 2 end up per printer, still marked Cassette.
        Assert.All(lookups, p => Assert.True(p.PrinterModel == p.MediaModel && p.SourcePrinter == p.PrinterId && p.MediaSource == MediaSource.Cassette));
        // All three profiles survive both runs, with none doubled.
        Assert.Equal(3, await v3.ColorManagements.CountAsync());
        Assert.Equal("True", (await v3.Settings.SingleAsync()).Value);
    }
}
