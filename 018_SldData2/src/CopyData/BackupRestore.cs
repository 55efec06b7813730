/*
 * Reads and writes named settings in a data file, and copies every configuration table from this
 * instance's file into another instance's file. The public CopyTo opens a context on the target
 * path. The private CopyTo opens one on this instance's file and runs eight table steps in a fixed
 * order. Each step is an upsert: it looks up each source row in the target by Id (by SettingName
 * for settings), creates the row with the source key if it is missing, overwrites its fields, then
 * saves the target. Target rows that are absent from the source are left untouched. Each step's
 * outcome becomes an UpgradeReport, and the reports are reduced to one bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.EntityFrameworkCore;
using SldData2;
using SldData2.CopyData;

namespace SldData2.CopyData
{
    /// <summary>
    /// Contract for a settings store backed by the file at DataFile, whose CopyTo pushes this
    /// store's records into another store's file.
    /// </summary>
    public interface IBackupRestore
    {
        public Task<bool> SaveSettingsAsync(Dictionary<string, string> settingsDictionary);
        public Task<Dictionary<string, string>> GetSettingsAsync();

        /// <summary>
        /// Copies from this store into data; only data.DataFile is used from the argument.
        /// </summary>
        public Task<bool> CopyTo(IBackupRestore data);

        public string DataFile { get; set; }

    }

    public class BackupRestore: IBackupRestore
    {

        public string DataFile { get; set; }

        /// <summary>
        /// The path is kept as given and is only opened when a method creates a context on it.
        /// </summary>
        public BackupRestore(string dataFile)
        {
            DataFile = dataFile;
        }
        public BackupRestore()
        {
            // DataDirectory is an AppDomain data slot; when nothing has set it, the bare file name
            // resolves against the process's current working directory.
            var dataDir = AppDomain.CurrentDomain.GetData("DataDirectory");
            if (dataDir != null)
            {
                DataFile = Path.Combine(dataDir.ToString() ?? string.Empty, "SldControllerData3.db");
            }
            else
            {
                DataFile = "SldControllerData3.db";
            }
        }

        /// <summary>
        /// Upserts each pair by SettingName in one context and saves once, so the result is the
        /// single bool from Data.SaveEntityAsync. Dictionary keys are unique, so no name is added
        /// twice in one call, even though added rows are not yet saved when later keys are looked
        /// up. An empty dictionary still reaches the save with nothing changed.
        /// </summary>
        public async Task<bool> SaveSettingsAsync(Dictionary<string, string> settingsDictionary)
        {
            await using var data = new SldDataEntities(DataFile);
            foreach (var setting in settingsDictionary)
            {
                var val = await data.Settings.FirstOrDefaultAsync(p => p.SettingName == setting.Key);
                if (val == null)
                {
                    // Only new settings get a fresh Guid; existing ones keep their Id and have
                    // only Value replaced.
                    val = new Setting
                    {
                        SettingName = setting.Key,
                        Id = Guid.NewGuid()
                    };
                    data.Settings.Add(val);
                }
                val.Value = setting.Value;
            }

            return await Data.SaveEntityAsync(data);

        }

        public async Task<Dictionary<string, string>> GetSettingsAsync()
        {
            await using var data = new SldDataEntities(DataFile);
            // ToDictionaryAsync throws if two stored rows share a SettingName.
            return await data.Settings.ToDictionaryAsync(p => p.SettingName, o => o.Value);
        }

        public async Task<bool> CopyTo(IBackupRestore data)
        {
            // Context on the target file; it is disposed when this method returns, after every
            // copy step has used it.
            await using var dataentities = new SldDataEntities(data.DataFile);
            IList<UpgradeReport> success = new List<UpgradeReport>();
            try
            {
                // If any step throws, this assignment never happens, so success stays the empty
                // list and receives a single failing entry below; tables saved before the throw
                // remain written in the target.
                success = await CopyTo(dataentities);
            }
            catch (Exception ex)
            {
                ShowError(ex);
                success.Add(new UpgradeReport("Data error", false));
            }
            // Without an exception there are eight reports, e.g. seven true plus Settings false
            // gives false.
            return success.All(p => p.Result);
        }

        /// <summary>
        /// The one WPF call, kept in its own method so the copy itself runs without WPF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowError(Exception ex)
        {
            // MessageBox.Show is modal, so CopyTo's task does not complete until the user closes
            // the box.
            MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Order follows the Id references. Printer models come first; printers and media carry
        /// PrinterModelId; sources carry PrinterId; lookups carry PrinterId, MediaId and SourceId;
        /// color management carries PrinterId and MediaId. Each table is therefore saved after the
        /// tables its Id fields point to. Every step runs even when an earlier one returns false;
        /// only an exception stops the sequence.
        /// </summary>
        private async Task<IList<UpgradeReport>> CopyTo(SldDataEntities sldDataEntitiesOther)
        {
            IList<UpgradeReport> upgradeReports = new List<UpgradeReport>();
            // Source context on this instance's file; it is only read, never saved.
            await using var sldDataEntities = new SldDataEntities(DataFile);
            var result = await CopyPrinterModels(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Printermodel", result));
            result = await CopyPrinters(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Printers", result));
            result = await CopyMedias(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Media", result));
            result = await CopySources(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Sources", result));
            result = await CopyMediaSourceLookups(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("SourceLookups", result));
            result = await CopyColorManagements(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Colormanagement", result));
            result = await CopyHotFolder(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Hotfolder", result));
            result = await CopySettings(sldDataEntities, sldDataEntitiesOther);
            upgradeReports.Add(new UpgradeReport("Settings", result));
            return upgradeReports;
        }

        /// <summary>
        /// Unlike the other steps this matches by SettingName, so a name already in the target
        /// keeps the target's Id; only missing names are created with the source Id.
        /// </summary>
        private async Task<bool> CopySettings(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var setting in sldDataEntities.Settings)
            {
                var mySetting = await sldDataEntitiesOther.Settings.FirstOrDefaultAsync(p => p.SettingName == setting.SettingName);
                if (mySetting == null)
                {
                    mySetting = new Setting
                    {
                        SettingName = setting.SettingName,
                        Id = setting.Id
                    };
                    await sldDataEntitiesOther.Settings.AddAsync(mySetting);
                }
                mySetting.Value = setting.Value;
            }

            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopyHotFolder(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var setting in sldDataEntities.HotfolderSettings)
            {
                var hfSetting = await sldDataEntitiesOther.HotfolderSettings.FirstOrDefaultAsync(p => p.Id == setting.Id);
                if (hfSetting == null)
                {
                    hfSetting = new HotfolderSetting { Id = setting.Id };
                    sldDataEntitiesOther.HotfolderSettings.Add(hfSetting);
                }

                hfSetting.IndexIdPrint = setting.IndexIdPrint;
                hfSetting.WidthIn = setting.WidthIn;
                hfSetting.LengthIn = setting.LengthIn;
                hfSetting.MediaNumber = setting.MediaNumber;
                hfSetting.Border = setting.Border;
                hfSetting.FolderName = setting.FolderName;
                hfSetting.Printer = setting.Printer;
            }
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopyPrinterModels(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var printerModel in sldDataEntities.PrinterModels)
            {
                // A missing row is created with the source's Id, so running the copy again finds
                // and updates it instead of adding a duplicate.
                var mypModel = await sldDataEntitiesOther.PrinterModels.FirstOrDefaultAsync(p => p.Id == printerModel.Id);
                if (mypModel == null)
                {
                    mypModel = new PrinterModel { Id = printerModel.Id };
                    sldDataEntitiesOther.PrinterModels.Add(mypModel);
                }
                mypModel.ModelName = printerModel.ModelName;
                mypModel.Model = printerModel.Model;
            }
            // Each step saves separately, so a false result here does not undo tables saved by
            // earlier steps.
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopyPrinters(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var printer in sldDataEntities.Printers)
            {
                var myPrinter = await sldDataEntitiesOther.Printers.FirstOrDefaultAsync(p => p.Id == printer.Id);
                if (myPrinter == null)
                {
                    myPrinter = new Printer { Id = printer.Id };
                    sldDataEntitiesOther.Printers.Add(myPrinter);
                }
                // PrinterModelId is copied unchanged, pointing at the row CopyPrinterModels wrote
                // under the same Id.
                myPrinter.PrinterModelId = printer.PrinterModelId;
                myPrinter.PrinterName = printer.PrinterName;
            }
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopySources(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var source in sldDataEntities.Sources)
            {
                var mySource = await sldDataEntitiesOther.Sources.FirstOrDefaultAsync(p => p.Id == source.Id);
                if (mySource == null)
                {
                    mySource = new Source { Id = source.Id };
                    sldDataEntitiesOther.Sources.Add(mySource);
                }
                mySource.PrinterId = source.PrinterId;
                mySource.SourceNumber = source.SourceNumber;
                mySource.SourceName = source.SourceName;
                mySource.MediaSource = source.MediaSource;
            }
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopyMediaSourceLookups(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var mediaSourceLookup in sldDataEntities.PrinterSourceMediaLookups)
            {
                var mySourceLookup = await sldDataEntitiesOther.PrinterSourceMediaLookups.FirstOrDefaultAsync(p => p.Id == mediaSourceLookup.Id);
                if (mySourceLookup == null)
                {
                    mySourceLookup = new PrinterSourceMediaLookup { Id = mediaSourceLookup.Id };
                    sldDataEntitiesOther.PrinterSourceMediaLookups.Add(mySourceLookup);
                }
                // All three reference Ids are copied as stored, matching rows saved by the
                // printer, media and source steps.
                mySourceLookup.PrinterId = mediaSourceLookup.PrinterId;
                mySourceLookup.MediaId = mediaSourceLookup.MediaId;
                mySourceLookup.SourceId = mediaSourceLookup.SourceId;
            }
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopyMedias(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var media in sldDataEntities.Medias)
            {
                var myMedia = await sldDataEntitiesOther.Medias.FirstOrDefaultAsync(p => p.Id == media.Id);
                if (myMedia == null)
                {
                    myMedia = new Media { Id = media.Id };
                    sldDataEntitiesOther.Medias.Add(myMedia);
                }
                myMedia.PrinterModelId = media.PrinterModelId;
                myMedia.MediaName = media.MediaName;
                myMedia.MediaNumber = media.MediaNumber;
            }
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }

        private async Task<bool> CopyColorManagements(SldDataEntities sldDataEntities, SldDataEntities sldDataEntitiesOther)
        {
            foreach (var colorManagement in sldDataEntities.ColorManagements)
            {
                var cmgt = await sldDataEntitiesOther.ColorManagements.FirstOrDefaultAsync(p => p.Id == colorManagement.Id);
                if (cmgt == null)
                {
                    cmgt = new ColorManagement { Id = colorManagement.Id };
                    // AddAsync, like Add in the other steps, only starts tracking the row; nothing
                    // is written until the save below.
                    await sldDataEntitiesOther.ColorManagements.AddAsync(cmgt);
                }
                cmgt.PrinterId = colorManagement.PrinterId;
                cmgt.MediaId = colorManagement.MediaId;
                cmgt.IccProfileUrl = colorManagement.IccProfileUrl;
                cmgt.Correction = colorManagement.Correction;
            }
            return await Data.SaveEntityAsync(sldDataEntitiesOther);
        }


    }
}
