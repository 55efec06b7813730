/*
 * Reads, writes and copies stored settings, printers, printer models and kiosk data held in a
 * database file, opening a new BelnezoDataEntities context on DataFile for each operation.
 * Settings are written from a dictionary and upserted by name. Copying opens two contexts, with
 * this instance's file as the source and the other instance's file as the target. Printers, then
 * kiosk data, then settings are upserted into the target, matched by Id or, for settings, by name.
 * The copy returns false as soon as a step reports failure or anything throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using SldData2;
using BelnezoDataEntities = ObveDex.SldDataEntities;

namespace ObveDex.CopyData
{
    /// <summary>
    /// Each implementation names its database through DataFile, which CopyTo uses to open the
    /// target of a copy.
    /// </summary>
    public interface IBackupRestore
    {
        Task<bool> SaveSettingsAsync(Dictionary<string, string> settingsDictionary);
        Task<Dictionary<string, string>> GetSettingsAsync();
        Task<bool> CopyTo(IBackupRestore data);
        string DataFile { get; set; }
    }

    public class BackupRestore : IBackupRestore
    {
        public string DataFile { get; set; }

        public BackupRestore(string dataFile)
        {
            DataFile = dataFile;
        }

        /// <summary>
        /// With a DataDirectory value set on the current AppDomain, the file is placed inside it;
        /// otherwise the bare DbFile name is used.
        /// </summary>
        public BackupRestore()
        {
            var dataDir = AppDomain.CurrentDomain.GetData("DataDirectory");
            if (dataDir != null)
                DataFile = System.IO.Path.Combine(dataDir.ToString() ?? string.Empty, BelnezoDataEntities.DbFile);
            else
                DataFile = BelnezoDataEntities.DbFile;
        }

        /// <summary>
        /// Upserts each entry: an existing row with the same SettingName gets the new value, and a
        /// missing one is added with a fresh Guid. An empty dictionary adds nothing but still
        /// saves. All changes are saved in one call, whose result is returned.
        /// </summary>
        public async Task<bool> SaveSettingsAsync(Dictionary<string, string> settingsDictionary)
        {
            await using var belnezoDataEntities = new BelnezoDataEntities(DataFile);

            foreach (var setting in settingsDictionary)
            {
                var settingModel =
                    await belnezoDataEntities.Settings.FirstOrDefaultAsync(p => p.SettingName == setting.Key);
                if (settingModel == null)
                {
                    settingModel = new Setting();
                    settingModel.SettingName = setting.Key;
                    settingModel.Id = Guid.NewGuid();
                    belnezoDataEntities.Settings.Add(settingModel);
                }

                settingModel.Value = setting.Value;
            }

            return await Data.SaveEntityAsync(belnezoDataEntities);
        }

        /// <summary>
        /// ToDictionaryAsync throws if two rows share a SettingName.
        /// </summary>
        public async Task<Dictionary<string, string>> GetSettingsAsync()
        {
            await using var belnezoDataEntities = new BelnezoDataEntities(DataFile);
            return await belnezoDataEntities.Settings.ToDictionaryAsync(p => p.SettingName, o => o.Value);
        }

        /// <summary>
        /// The copy runs from this instance's DataFile into data.DataFile, so a restore is done by
        /// calling it on the backup with the live store as the argument.
        /// </summary>
        public async Task<bool> CopyTo(IBackupRestore data)
        {
            await using var belnezoDatEntities = new BelnezoDataEntities(data.DataFile);
            try
            {
                return await CopyTo(belnezoDatEntities);
            }
            catch (Exception)
            {
                // A file that is not a backup (not a database, or without its tables) is not restored.
                return false;
            }
        }

        /// <summary>
        /// Steps save separately, so rows saved by an earlier step stay in the target when a later
        /// step returns false or throws.
        /// </summary>
        private async Task<bool> CopyTo(BelnezoDataEntities belnezoDataEntitiesOther)
        {
            await using var belnezoDataEntities = new BelnezoDataEntities(DataFile);
            if (!await CopyPrinters(belnezoDataEntities, belnezoDataEntitiesOther))
                return false;


            if (!await CopyRalreno(belnezoDataEntities, belnezoDataEntitiesOther))
                return false;

            // Unlike SaveSettingsAsync, new target settings keep the source Id. A target row with
            // the same name but a different Id keeps its own Id and only takes the value.
            foreach (var setting in belnezoDataEntities.Settings)
            {
                var settingModel =
                    await belnezoDataEntitiesOther.Settings.FirstOrDefaultAsync(p => p.SettingName == setting.SettingName);
                if (settingModel == null)
                {
                    settingModel = new Setting();
                    settingModel.SettingName = setting.SettingName;
                    settingModel.Id = setting.Id;
                    belnezoDataEntitiesOther.Settings.Add(settingModel);
                }

                settingModel.Value = setting.Value;
            }

            return await Data.SaveEntityAsync(belnezoDataEntitiesOther);
        }

        /// <summary>
        /// Printer models are saved to the target before printers are copied, so the models that
        /// printers point to by PrinterModelId are already there. Only the result of the last save
        /// is returned.
        /// </summary>
        private async Task<bool> CopyPrinters(BelnezoDataEntities belnezoDataEntities, BelnezoDataEntities belnezoDataEntitiesOther)
        {
            foreach (var printerModel in belnezoDataEntities.PrinterModels)
            {
                var printerModelSetting =
                    await belnezoDataEntitiesOther.PrinterModels.FirstOrDefaultAsync(p => p.Id == printerModel.Id);
                if (printerModelSetting == null)
                {
                    printerModelSetting = new PrinterModel();
                    printerModelSetting.Id = printerModel.Id;
                    await belnezoDataEntitiesOther.PrinterModels.AddAsync(printerModelSetting);
                }

                printerModelSetting.Model = printerModel.Model;
                printerModelSetting.ModelName = printerModel.ModelName;
            }

            await Data.SaveEntityAsync(belnezoDataEntitiesOther);

            // Each target printer's name and model reference are overwritten, and a missing one is
            // created under the source Id.
            foreach (var printerModel in belnezoDataEntities.Printers)
            {
                var printerSetting =
                        await belnezoDataEntitiesOther.Printers.FirstOrDefaultAsync(p => p.Id == printerModel.Id);
                if (printerSetting == null)
                {
                    printerSetting = new Printer();
                    printerSetting.Id = printerModel.Id;
                    await belnezoDataEntitiesOther.Printers.AddAsync(printerSetting);
                }

                printerSetting.PrinterName = printerModel.PrinterName;
                printerSetting.PrinterModelId = printerModel.PrinterModelId;
            }

            await Data.SaveEntityAsync(belnezoDataEntitiesOther);
            return await Data.SaveEntityAsync(belnezoDataEntitiesOther);
        }

        /// <summary>
        /// Kiosk folders and kiosk settings are matched by Id. Target rows with no match in the
        /// source are left untouched, and both sets are saved together.
        /// </summary>
        private async Task<bool> CopyRalreno(BelnezoDataEntities belnezoDataEntities, BelnezoDataEntities belnezoDataEntitiesOther)
        {
            foreach (var kioskFolder in belnezoDataEntities.RalrenoKioskFolders)
            {
                var kioskFolderSetting =
                        await belnezoDataEntitiesOther.RalrenoKioskFolders.FirstOrDefaultAsync(p => p.Id == kioskFolder.Id);
                if (kioskFolderSetting == null)
                {
                    kioskFolderSetting = new RalrenoKioskFolder();
                    kioskFolderSetting.Id = kioskFolder.Id;
                    await belnezoDataEntitiesOther.RalrenoKioskFolders.AddAsync(kioskFolderSetting);
                }

                kioskFolderSetting.FolderName = kioskFolder.FolderName;
            }

            foreach (var kiosk in belnezoDataEntities.RalrenoKioskSettings)
            {
                var kioskSetting =
                    await belnezoDataEntitiesOther.RalrenoKioskSettings.FirstOrDefaultAsync(p => p.Id == kiosk.Id);
                if (kioskSetting == null)
                {
                    kioskSetting = new RalrenoKioskSettings();
                    kioskSetting.Id = kiosk.Id;
                    await belnezoDataEntitiesOther.RalrenoKioskSettings.AddAsync(kioskSetting);
                }

                // Only IndexPrint and Quality are copied onto a matched or new kiosk setting.
                kioskSetting.IndexPrint = kiosk.IndexPrint;
                kioskSetting.Quality = kiosk.Quality;
            }

            // This single save covers both the folders and the kiosk settings, and its result
            // decides whether CopyTo goes on to the settings.
            return await Data.SaveEntityAsync(belnezoDataEntitiesOther);
        }
    }
}
