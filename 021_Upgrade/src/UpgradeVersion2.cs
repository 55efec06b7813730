/*
 * Moves version 2 data into the current schema through two caller-owned contexts, one step per
 * table, and each step ends in its own save. Printer models, printers, media, colour management
 * and hot-folder settings keep their Ids, so foreign keys copied verbatim still resolve. Sources
 * change shape: old sources hang off a printer model, while current ones hang off a printer, so
 * they are fanned out per printer with new Ids. Because those Ids change, media/source lookups
 * cannot be copied by Id. They are instead rebuilt by matching source names and media numbers
 * against rows the earlier steps saved.
 */
using SldData.SldData2;
using SldData2;
using Microsoft.EntityFrameworkCore;

namespace Upgrade
{
    /// <summary>
    /// Copies every table from a version 2 database into a current one. Most rows are upserted by
    /// Id. Sources are upserted by printer and name, and lookups are rebuilt per printer.
    /// </summary>
    internal class UpgradeVersion2
    {
        /// <summary>
        /// Version 2 source context; the methods only read from it.
        /// </summary>
        private SldDataEntities2 _sldDataEntitiesV2;
        /// <summary>
        /// Current-format target context; every method ends by saving it.
        /// </summary>
        private SldDataEntities _sldDataEntities;

        public UpgradeVersion2(SldDataEntities2 sldDataEntitiesV2, SldDataEntities sldDataEntities)
        {
            _sldDataEntitiesV2 = sldDataEntitiesV2;
            _sldDataEntities = sldDataEntities;
        }
        /// <summary>
        /// Hotfolder settings can be upgraded
        /// </summary>
        internal async Task<bool> UpgradeHotFolder()
        {
            foreach (var setting in _sldDataEntitiesV2.HotfolderSettings)
            {
                // Matched by Id, so re-running the step overwrites existing rows instead of
                // duplicating them. All seven fields are copied, including Printer.
                var myLookup = await _sldDataEntities.HotfolderSettings.FirstOrDefaultAsync(p => p.Id == setting.Id);
                if (myLookup == null)
                {
                    myLookup = new SldData2.HotfolderSetting();
                    myLookup.Id = setting.Id;
                    await _sldDataEntities.HotfolderSettings.AddAsync(myLookup);
                }
                myLookup.IndexIdPrint = setting.IndexIdPrint;
                myLookup.WidthIn = setting.WidthIn;
                myLookup.LengthIn = setting.LengthIn;
                myLookup.MediaNumber = setting.MediaNumber;
                myLookup.Border = setting.Border;
                myLookup.FolderName = setting.FolderName;
                myLookup.Printer = setting.Printer;
            }
            return await Data.SaveEntityAsync(_sldDataEntities);
        }
        /// <summary>
        /// Printer models can be upgraded
        /// </summary>
        internal async Task<bool> UpgradePrinterModels()
        {
            foreach (var printerModel in _sldDataEntitiesV2.PrinterModels)
            {
                // Printer models keep their Ids because printers and media carry PrinterModelId
                // values that refer to them.
                var myPrinter = await _sldDataEntities.PrinterModels.FirstOrDefaultAsync(p => p.Id == printerModel.Id);
                if (myPrinter == null)
                {
                    myPrinter = new SldData2.PrinterModel();
                    myPrinter.Id = printerModel.Id;
                    _sldDataEntities.PrinterModels.Add(myPrinter);
                }
                myPrinter.Model = printerModel.Model;
                myPrinter.ModelName = printerModel.ModelName;

            }
            // Saved here so that later steps, which query the target database, can see these rows.
            return await Data.SaveEntityAsync(_sldDataEntities);
        }

        /// <summary>
        /// Media can be upgraded
        /// </summary>
        internal async Task<bool> UpgradeMedias()
        {
            foreach (var media in _sldDataEntitiesV2.Medias)
            {
                // Media keep their Ids, so the MediaId values copied later by
                // UpgradeColorManagements still refer to the same media.
                var newMedia = await _sldDataEntities.Medias.FirstOrDefaultAsync(p => p.Id == media.Id);
                if (newMedia == null)
                {
                    newMedia = new SldData2.Media();
                    newMedia.Id = media.Id;
                    await _sldDataEntities.Medias.AddAsync(newMedia);
                }
                newMedia.PrinterModelId = media.PrinterModelId;
                newMedia.MediaName = media.MediaName;
                newMedia.MediaNumber = media.MediaNumber;

            }

            return await Data.SaveEntityAsync(_sldDataEntities);
        }
        /// <summary>
        /// Update printer and sources lookup
        /// </summary>
        internal async Task<bool> UpgradePrinterMediaSourceLookups()
        {
            
            // This reads printers, media and sources from the target, so the printer, media and
            // source steps must already have been saved. Every target printer receives the old
            // media/source pairings of its own model's media, each with its own source.
            foreach (var printer in _sldDataEntities.Printers)
            {
                // Worked case: printer P1 has model M, and the target has a media of model M with
                // MediaNumber 5. The step considers every old pairing whose media has number 5 and
                // model M, and adds a P1 lookup for each source name not yet paired.
                foreach (var media in _sldDataEntities.Medias.Where(p => p.PrinterModelId == printer.PrinterModelId))
                {
                    // Old pairings are found through their media's number and model rather than by
                    // Id. Any old pairing with that number under that model is therefore picked
                    // up.
                    var myLookupOld = _sldDataEntitiesV2.MediaSourceLookups.Where(p => p.Media.MediaNumber == media.MediaNumber && p.Media.PrinterModelId == printer.PrinterModelId);
                    foreach (var source in myLookupOld)
                    {
                        var myLookupNew = _sldDataEntities.PrinterSourceMediaLookups.Where(p =>
                            p.PrinterId == printer.Id && p.Source!.SourceName==source.Source.SourceName && p.Media.MediaNumber == media.MediaNumber);
                        // Pairings that already exist are skipped, so running the step again adds
                        // nothing twice.
                        if (!await myLookupNew.AnyAsync())
                        {
                            var sldSource = await _sldDataEntities.Sources.FirstOrDefaultAsync(p => p.PrinterId == printer.Id && p.SourceName == source.Source.SourceName);
                            // The new lookup points at this printer's own source of the same name,
                            // which UpgradeSources created, and it gets a fresh Guid.
                            var newLookup = new PrinterSourceMediaLookup() { Id = Guid.NewGuid(), PrinterId = printer.Id,SourceId = sldSource!.Id, MediaId = media.Id };
                            await _sldDataEntities.PrinterSourceMediaLookups.AddAsync(newLookup);
                        }
                    }
                }
            }

            return await Data.SaveEntityAsync(_sldDataEntities);
        }

        /// <summary>
        /// Sources can be upgraded
        /// </summary>
        internal async Task<bool> UpgradeSources()
        {
            // Old sources belong to a printer model. Each is copied to every target printer of
            // that model, so each printer has its own row for each source name.
            foreach (var printer in _sldDataEntities.Printers)
            {
                // Worked case: model M has old sources Tray1 and Roll, and the target holds
                // printers P1 and P2 of model M. This produces four target source rows, two for
                // each printer.
                var printerModelId = printer.PrinterModelId;
                var sourcesOld = _sldDataEntitiesV2.Sources.Where(p => p.PrinterModelId == printerModelId);
                foreach (var source in sourcesOld)
                { 
                    // Sources are matched by printer and name and created with a new Guid. Their old
                    // Ids are therefore not kept.
                    var newSource = await _sldDataEntities.Sources.FirstOrDefaultAsync(p=>p.PrinterId==printer.Id && p.SourceName==source.SourceName);
                    if (newSource == null)
                    {
                        newSource = new SldData2.Source();
                        newSource.Id = Guid.NewGuid();
                        newSource.SourceName = source.SourceName;
                        await _sldDataEntities.Sources.AddAsync(newSource);
                    }
                    // These fields are overwritten on every run. PrinterId ties the row to the
                    // printer being processed.
                    newSource.MediaSource = source.MediaSource;
                    newSource.SourceNumber = source.SourceNumber;
                    newSource.PrinterId = printer.Id;
                }
            }

            return await Data.SaveEntityAsync(_sldDataEntities);
        }
        /// <summary>
        /// Upgrade printer entity - printers
        /// </summary>
        internal async Task<bool> UpgradePrinters()
        {
            // Printers keep their Ids, so the PrinterId values in colour management and the
            // lookups built later refer to the same printers.
            foreach (var printer in _sldDataEntitiesV2.Printers)
            {
                var myPrinter = await _sldDataEntities.Printers.FirstOrDefaultAsync(p => p.Id == printer.Id);
                if (myPrinter == null)
                {
                    myPrinter = new SldData2.Printer();
                    myPrinter.Id = printer.Id;
                    _sldDataEntities.Printers.Add(myPrinter);
                }
                myPrinter.PrinterModelId = printer.PrinterModelId;
                myPrinter.PrinterName = printer.PrinterName;
            }
            return await Data.SaveEntityAsync(_sldDataEntities);
        }
        /// <summary>
        /// Upgrade colour management calibration
        /// </summary>
        internal async Task<bool> UpgradeColorManagements()
        {
            foreach (var colorManagement in _sldDataEntitiesV2.ColorManagements)
            {
                var myColorManagement =
                    await _sldDataEntities.ColorManagements.FirstOrDefaultAsync(p => p.Id == colorManagement.Id);
                if (myColorManagement == null)
                {
                    myColorManagement = new SldData2.ColorManagement();
                    myColorManagement.Id = colorManagement.Id;
                    _sldDataEntities.ColorManagements.Add(myColorManagement);
                }
                // MediaId and PrinterId are copied unchanged. They resolve only because the
                // earlier media and printer steps kept their Ids.
                myColorManagement.MediaId = colorManagement.MediaId;
                myColorManagement.IccProfileUrl = colorManagement.IccProfileUrl;
                myColorManagement.PrinterId = colorManagement.PrinterId;
            }
            return await Data.SaveEntityAsync(_sldDataEntities);

        }

        /// <summary>
        /// Settings can be upgraded
        /// </summary>
        internal async Task<bool> UpgradeSettings()
        {
            var fromSettings = _sldDataEntitiesV2.Settings;
            foreach (var setting in fromSettings)
            {
                // As in version 1, settings are matched by name. An existing setting keeps its own
                // Id and only its Value is replaced.
                var mySetting = await _sldDataEntities.Settings.FirstOrDefaultAsync(p=>p.SettingName==setting.SettingName);
                if (mySetting == null)
                {
                    mySetting = new SldData2.Setting();
                    mySetting.SettingName = setting.SettingName;
                    mySetting.Id = setting.Id;
                    await _sldDataEntities.Settings.AddAsync(mySetting);
                }
                mySetting.Value = setting.Value;
            }
            // The final save's result becomes the Settings entry in the caller's result
            // dictionary.
            return await Data.SaveEntityAsync(_sldDataEntities);

        }

    }
}
