/*
 * Copies the rows of eight tables from a source `SldDataEntities` context into a target one as an
 * upsert keyed by `Id`, except settings, which are matched by name. Each `Upgrade*` method walks
 * one source table, looks up the matching target row, and creates it with the source key if it is
 * absent. It then overwrites a fixed set of columns and saves the target through
 * `Data.SaveEntityAsync`, returning that call's result. Target rows that have no source match are
 * left in place, and columns outside each copied set keep their target values.
 */
using SldData2;
using Microsoft.EntityFrameworkCore;

namespace Upgrade
{
    internal class CopyCurrentVersion
    {
        /// <summary>
        /// Only read from; each method enumerates one of its tables.
        /// </summary>
        private SldDataEntities _sldDataEntitiesSource;
        /// <summary>
        /// Receives every insert and update, and each method ends by saving it.
        /// </summary>
        private SldDataEntities _sldDataEntitiesTarget;

        public CopyCurrentVersion(SldDataEntities sldDataEntitiesSource, SldDataEntities sldDataEntitiesTarget)
        {
            _sldDataEntitiesSource = sldDataEntitiesSource;
            _sldDataEntitiesTarget = sldDataEntitiesTarget;
        }

        internal async Task<bool> UpgradeHotFolder()
        {
            foreach (var setting in _sldDataEntitiesSource.HotfolderSettings)
            {
                // The lookup runs on the target context while the source table is still being
                // enumerated. This works because the two contexts are separate objects.
                var myLookup = await _sldDataEntitiesTarget.HotfolderSettings
                    .FirstOrDefaultAsync(p => p.Id == setting.Id);

                // When the target has no row, a new entity is tracked with the source `Id` copied
                // verbatim, so keys stay identical across both databases. The property copy below
                // then fills in its columns.
                if (myLookup == null)
                {
                    myLookup = new HotfolderSetting();
                    myLookup.Id = setting.Id;

                    await _sldDataEntitiesTarget.HotfolderSettings.AddAsync(myLookup);
                }

                // These assignments run for both new and existing rows. An existing row is fully
                // overwritten on these seven columns; for example, a source `Printer` value
                // replaces whatever the target held.
                myLookup.IndexIdPrint = setting.IndexIdPrint;
                myLookup.WidthIn = setting.WidthIn;
                myLookup.LengthIn = setting.LengthIn;
                myLookup.MediaNumber = setting.MediaNumber;
                myLookup.Border = setting.Border;
                myLookup.FolderName = setting.FolderName;
                myLookup.Printer = setting.Printer;
            }

            // Changes are saved once per table rather than once per row, so the result reports the
            // whole batch for this table.
            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }

        /// <summary>
        /// Same upsert as hot-folder settings, covering only `Model` and `ModelName`.
        /// </summary>
        internal async Task<bool> UpgradePrinterModels()
        {
            foreach (var printerModel in _sldDataEntitiesSource.PrinterModels)
            {
                var myPrinterModel = await _sldDataEntitiesTarget.PrinterModels
                    .FirstOrDefaultAsync(p => p.Id == printerModel.Id);

                if (myPrinterModel == null)
                {
                    myPrinterModel = new PrinterModel();
                    myPrinterModel.Id = printerModel.Id;

                    _sldDataEntitiesTarget.PrinterModels.Add(myPrinterModel);
                }

                myPrinterModel.Model = printerModel.Model;
                myPrinterModel.ModelName = printerModel.ModelName;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }


        internal async Task<bool> UpgradeMedias()
        {
            foreach (var media in _sldDataEntitiesSource.Medias)
            {
                var newMedia = await _sldDataEntitiesTarget.Medias
                    .FirstOrDefaultAsync(p => p.Id == media.Id);

                if (newMedia == null)
                {
                    newMedia = new Media();
                    newMedia.Id = media.Id;

                    await _sldDataEntitiesTarget.Medias.AddAsync(newMedia);
                }

                // `PrinterModelId` is copied without remapping. It therefore points to the right
                // model only if the target's printer models share the source's `Id` values, as
                // `UpgradePrinterModels` keeps them.
                newMedia.PrinterModelId = media.PrinterModelId;
                newMedia.MediaName = media.MediaName;
                newMedia.MediaNumber = media.MediaNumber;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }



        internal async Task<bool> UpgradePrinterMediaSourceLookups()
        {
            foreach (var mediaSourceLookup in _sldDataEntitiesSource.PrinterSourceMediaLookups)
            {
                var newMediaSourceLookup = await _sldDataEntitiesTarget.PrinterSourceMediaLookups
                    .FirstOrDefaultAsync(p => p.Id == mediaSourceLookup.Id);

                if (newMediaSourceLookup == null)
                {
                    newMediaSourceLookup = new PrinterSourceMediaLookup();
                    newMediaSourceLookup.Id = mediaSourceLookup.Id;

                    await _sldDataEntitiesTarget.PrinterSourceMediaLookups.AddAsync(newMediaSourceLookup);
                }

                // All three reference ids are copied as raw values. They depend on printers, media
                // and sources keeping their source `Id` in the target.
                newMediaSourceLookup.PrinterId = mediaSourceLookup.PrinterId;
                newMediaSourceLookup.MediaId = mediaSourceLookup.MediaId;
                newMediaSourceLookup.SourceId = mediaSourceLookup.SourceId;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }


        /// <summary>
        /// Upserts sources by `Id`. The `PrinterId` it copies relies on the same unchanged-key
        /// scheme as the other tables.
        /// </summary>
        internal async Task<bool> UpgradeSources()
        {
            foreach (var source in _sldDataEntitiesSource.Sources)
            {
                var newSource = await _sldDataEntitiesTarget.Sources
                    .FirstOrDefaultAsync(p => p.Id == source.Id);

                if (newSource == null)
                {
                    newSource = new Source();
                    newSource.Id = source.Id;

                    await _sldDataEntitiesTarget.Sources.AddAsync(newSource);
                }

                newSource.MediaSource = source.MediaSource;
                newSource.SourceNumber = source.SourceNumber;
                newSource.PrinterId = source.PrinterId;
                newSource.SourceName = source.SourceName;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }


        /// <summary>
        /// Upserts printers by `Id`, copying the model reference and name.
        /// </summary>
        internal async Task<bool> UpgradePrinters()
        {
            foreach (var printer in _sldDataEntitiesSource.Printers)
            {
                var myPrinter = await _sldDataEntitiesTarget.Printers
                    .FirstOrDefaultAsync(p => p.Id == printer.Id);

                if (myPrinter == null)
                {
                    myPrinter = new Printer();
                    myPrinter.Id = printer.Id;

                    _sldDataEntitiesTarget.Printers.Add(myPrinter);
                }

                myPrinter.PrinterModelId = printer.PrinterModelId;
                myPrinter.PrinterName = printer.PrinterName;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }


        /// <summary>
        /// Upserts colour-management rows by `Id`, including the ICC profile URL and correction
        /// value as stored in the source.
        /// </summary>
        internal async Task<bool> UpgradeColorManagements()
        {
            foreach (var colorManagement in _sldDataEntitiesSource.ColorManagements)
            {
                var myColorManagement = await _sldDataEntitiesTarget.ColorManagements
                    .FirstOrDefaultAsync(p => p.Id == colorManagement.Id);

                if (myColorManagement == null)
                {
                    myColorManagement = new ColorManagement();
                    myColorManagement.Id = colorManagement.Id;

                    _sldDataEntitiesTarget.ColorManagements.Add(myColorManagement);
                }

                myColorManagement.MediaId = colorManagement.MediaId;
                myColorManagement.PrinterId = colorManagement.PrinterId;
                myColorManagement.IccProfileUrl = colorManagement.IccProfileUrl;
                myColorManagement.Correction = colorManagement.Correction;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }


        internal async Task<bool> UpgradeSettings()
        {
            foreach (var setting in _sldDataEntitiesSource.Settings)
            {
                // Unlike the other tables, settings are matched on `SettingName`, not `Id`.
                var mySetting = await _sldDataEntitiesTarget.Settings
                    .FirstOrDefaultAsync(p => p.SettingName == setting.SettingName);

                if (mySetting == null)
                {
                    mySetting = new Setting();
                    mySetting.SettingName = setting.SettingName;
                    // `Id` is copied only when the setting is inserted. An existing setting keeps
                    // its own target `Id`: for a source row {Id 5, name X} and a target row {Id 9,
                    // name X}, only `Value` changes and the `Id` stays 9.
                    mySetting.Id = setting.Id;

                    await _sldDataEntitiesTarget.Settings.AddAsync(mySetting);
                }

                // Only the value is synchronised. The name is already equal by the lookup, and the
                // `Id` is deliberately left alone for existing rows.
                mySetting.Value = setting.Value;
            }

            return await Data.SaveEntityAsync(_sldDataEntitiesTarget);
        }


    }
}
