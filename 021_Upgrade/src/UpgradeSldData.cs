/*
 * Picks which older data file, if any, to carry into the current SldControllerData3.db, then runs
 * the matching table-by-table copy. CheckData looks at the current file first. Only when that file
 * is missing or empty does Upgrade look for the version 2 file and then the version 1 file. Each
 * copy opens a source and a target context with await using, runs an UpgradeVersion1 or
 * UpgradeVersion2 object's steps in a fixed order, and returns one bool per step keyed by a step
 * name. CopyV3 runs a similar step sequence between two databases that both use the current
 * format.
 */
using SldData.SldData1;
using SldData.SldData2;
using SldData2;
using Microsoft.EntityFrameworkCore;

namespace Upgrade
{
    public class UpgradeSldData
    {
        /// <summary>
        /// Returns the per-step results of an upgrade, or an empty dictionary when no older file
        /// was found.
        /// </summary>
        public async Task<Dictionary<string,bool>> CheckData(string dataFolder)
        {
            // The current database counts as in use when it holds a printer model, a hot-folder
            // rule or a setting. An empty file is upgraded again.
            var  sldData3 = Path.Combine(dataFolder, "SldControllerData3.db");
            if (!File.Exists(sldData3))
            {
                return await Upgrade(dataFolder, sldData3);
            }
            if (!await IsInUse(sldData3))
            {
                return await Upgrade(dataFolder, sldData3);
            }
            // This result is returned when the current database already holds data.
            // Callers can tell it apart from an upgrade by its single "OK" entry.
            return new Dictionary<string, bool>() { {"OK",true} };
        }

        /// <summary>
        /// Version 2 is checked before version 1. A folder holding both files is therefore upgraded
        /// from version 2 only, and the version 1 file is ignored.
        /// </summary>
        private async Task<Dictionary<string, bool>> Upgrade(string dataFolder, string sldData3)
        {
            var sldData2 = Path.Combine(dataFolder, SldDataEntities2.DataFile);
            if (File.Exists(sldData2))
            {
                return await UpgradeV2(sldData3, sldData2);
            }
            var sldData1 = Path.Combine(dataFolder, SldDataEntities1.DataFile);
            if (File.Exists(sldData1))
            {
                return await UpgradeV1(sldData1, sldData3);
            }
            // With neither older file present, the empty dictionary tells the caller that no step
            // ran.
            return new Dictionary<string, bool>();
        }

        /// <summary>
        /// Any row in one of the three tables is enough. The || checks short-circuit, so a later
        /// table is queried only while the earlier ones are empty.
        /// </summary>
        private async Task<bool> IsInUse(string data2)
        {
            await using var context = new SldData2.SldDataEntities(data2);
            return await context.PrinterModels.AnyAsync() || await context.HotfolderSettings.AnyAsync() || await context.Settings.AnyAsync();
        }

    /// <summary>
    /// The arguments run source then target, the reverse of UpgradeV2's order. Only hot-folder
    /// settings and settings are copied from version 1.
    /// </summary>
    public async Task<Dictionary<string,bool>> UpgradeV1(string data1, string data2)
    {
        var result = new Dictionary<string,bool>();
        await using var fromDatabase = new SldDataEntities1(data1);
        await using var toDatabase = new SldData2.SldDataEntities(data2);
        var versionUpgrade = new UpgradeVersion1(fromDatabase, toDatabase);
        result.Add("Hotfolder", await versionUpgrade.UpgradeHotFolder());
        result.Add("Settings", await versionUpgrade.UpgradeSettings());
        return result;
    }

    public async Task<Dictionary<string,bool>> UpgradeV2(string data3, string data2)
    {
        var result = new Dictionary<string,bool>();
        await using var fromDatabase = new SldDataEntities2(data2);
        await using var toDatabase = new SldData2.SldDataEntities(data3);
        // Order matters here. UpgradeSources reads target printers, so printers must be saved
        // first, and the lookup step needs printers, media and sources already saved. A false
        // result is still recorded, and the steps after it run anyway.
        var versionUpgrade = new UpgradeVersion2(fromDatabase, toDatabase);
        result.Add("Printer models",await versionUpgrade.UpgradePrinterModels());
        result.Add("Printers",await versionUpgrade.UpgradePrinters());
        result.Add("Sources",await versionUpgrade.UpgradeSources());
        result.Add("Media",await versionUpgrade.UpgradeMedias());
        result.Add("ColourManagement", await versionUpgrade.UpgradeColorManagements());
        result.Add("PrinterMedia",await versionUpgrade.UpgradePrinterMediaSourceLookups());
        result.Add("Hotfolder", await versionUpgrade.UpgradeHotFolder());
        result.Add("Settings", await versionUpgrade.UpgradeSettings());
        return result;

    }    
    public async Task<Dictionary<string,bool>> CopyV3(string dataSource, string dataTarget)
    {
        var result = new Dictionary<string,bool>();
        await using var sldDataEntitiesSource = new SldData2.SldDataEntities(dataSource);
        await using var sldDataEntitiesTarget = new SldData2.SldDataEntities(dataTarget);
        // Both contexts use the current model. The keys match UpgradeV2's, except that the lookup
        // step is named PrinterMediaSource and runs before colour management.
        var currentVersion = new CopyCurrentVersion(sldDataEntitiesSource, sldDataEntitiesTarget);
            result.Add("Printer models", await currentVersion.UpgradePrinterModels());
            result.Add("Printers", await currentVersion.UpgradePrinters());
            result.Add("Sources", await currentVersion.UpgradeSources());
            result.Add("Media", await currentVersion.UpgradeMedias());
            result.Add("PrinterMediaSource", await currentVersion.UpgradePrinterMediaSourceLookups());
            result.Add("ColourManagement", await currentVersion.UpgradeColorManagements());
            result.Add("Hotfolder", await currentVersion.UpgradeHotFolder());
            result.Add("Settings", await currentVersion.UpgradeSettings());
            return result;
        }


    }

}
