/*
 * Stores and reads printer models, printers, the printers' numbered sources, the models' numbered
 * media, the printer/source/media links and ICC profile URLs per printer and medium, all through
 * Entity Framework Core. Every public method opens its own SldDataEntities on DataFile, so calls
 * share no tracked state and each one commits on its own. The add-or-update methods look a row up
 * by its natural key, which is a name or an owner plus a number. They create the row with a new
 * Guid when it is missing, then overwrite its name fields, so an existing row keeps its Id. Some
 * writes report a failed save as false through SaveEntityAsync; others let SaveChangesAsync throw.
 */
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using Microsoft.EntityFrameworkCore;

namespace SldData2;

/// <summary>
/// Printer models, printers, their sources and media, the printer/source/media lookups and the ICC
/// profiles in SldControllerData3.db. Each call opens its own context on DataFile.
/// </summary>
public class Data : ISldData
{
    /// <summary>
    /// With DataDirectory set, the file lies in that folder. Otherwise the bare file name resolves
    /// against the process's current directory.
    /// </summary>
    public Data()
    {
        var dir = AppDomain.CurrentDomain.GetData("DataDirectory");
        DataFile = dir != null ? Path.Combine(dir.ToString() ?? string.Empty, "SldControllerData3.db") : "SldControllerData3.db";
    }

    /// <summary>
    /// The path is used as given; no file name is appended.
    /// </summary>
    public Data(string dataFile)
    {
        DataFile = dataFile;
    }

    /// <summary>
    /// Only contexts opened after a change use the new path.
    /// </summary>
    public string DataFile { get; set; }

    /// <summary>
    /// Saves the context's pending changes; a failed save returns false instead of throwing.
    /// </summary>
    public static async Task<bool> SaveEntityAsync(SldDataEntities sldDataEntities)
    {
        try
        {
            await sldDataEntities.SaveChangesAsync();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Models are matched by name.
    /// </summary>
    public async Task<Guid> AddUpdatePrinterModel(string printerModelName, PrinterModelEnum printerModel)
    {
        await using var entities = new SldDataEntities(DataFile);
        var model = await entities.PrinterModels.FirstOrDefaultAsync(p => p.ModelName == printerModelName);
        if (model == null)
        {
            model = new PrinterModel { Id = Guid.NewGuid(), ModelName = printerModelName };
            entities.PrinterModels.Add(model);
        }

        // The enum is written on every call, so an existing name with a different model value is
        // switched to the new one.
        model.Model = printerModel;
        await entities.SaveChangesAsync();
        return model.Id;
    }

    /// <summary>
    /// Printers are matched by name.
    /// </summary>
    public async Task<Guid> AddUpdatePrinter(string printerName, Guid printerModelId)
    {
        await using var entities = new SldDataEntities(DataFile);
        var printer = await entities.Printers.FirstOrDefaultAsync(p => p.PrinterName == printerName);
        if (printer == null)
        {
            printer = new Printer { Id = Guid.NewGuid(), PrinterName = printerName };
            entities.Printers.Add(printer);
        }

        // The printer is moved to the given model on every call. Its Id stays the same, so its
        // sources, links and profiles keep pointing at it.
        printer.PrinterModelId = printerModelId;
        await entities.SaveChangesAsync();
        return printer.Id;
    }

    /// <summary>
    /// Sources belong to printers, so the sources are stored for every printer of the model.
    /// </summary>
    public async Task<IList<Guid>> AddUpdateSources(Guid printerModelId, Dictionary<short, string> sources)
    {
        // The short keys are widened to int for the shared helper, and only the ids are kept. With
        // 2 printers and 3 sources, the list holds 6 ids, grouped by printer.
        return (await AddUpdateModelSources(printerModelId, sources.Select(p => ((int)p.Key, p.Value)).ToList()))
            .Select(p => p.sourceId).ToList();
    }

    public async Task<IList<(int mediaNumber, Guid mediaId)>> AddUpdateSources(Guid printerModelId,
        IList<(int sourceNumber, string sourceName)> sources)
    {
        // Each pair holds a source number and a source id, one pair per printer of the model. A
        // source number therefore repeats once for each printer.
        return (await AddUpdateModelSources(printerModelId, sources)).Select(p => (p.sourceNumber, p.sourceId)).ToList();
    }

    private async Task<List<(int sourceNumber, Guid sourceId)>> AddUpdateModelSources(Guid printerModelId,
        IList<(int sourceNumber, string sourceName)> sources)
    {
        await using var entities = new SldDataEntities(DataFile);
        var result = new List<(int sourceNumber, Guid sourceId)>();
        // A model with no printers yields an empty result and stores nothing.
        var printerIds = await entities.Printers.Where(p => p.PrinterModelId == printerModelId).Select(p => p.Id).ToListAsync();
        foreach (var printerId in printerIds)
        {
            foreach (var source in sources)
            {
                // All upserts share this context and are committed by the single save after the
                // loops. If that save throws, none of them is stored.
                result.Add((source.sourceNumber, (await AddUpdateSource(entities, printerId, source)).Id));
            }
        }

        await entities.SaveChangesAsync();
        return result;
    }

    public async Task<(int source, Guid sourceId)> AddUpdateSource(Guid printerId, (int source, string sourceName) source)
    {
        // Only the one printer is touched, and the returned number is the one passed in.
        await using var entities = new SldDataEntities(DataFile);
        var newSource = await AddUpdateSource(entities, printerId, source);
        await entities.SaveChangesAsync();
        return (source.source, newSource.Id);
    }

    /// <summary>
    /// Sources are matched by printer and source number.
    /// </summary>
    private static async Task<Source> AddUpdateSource(SldDataEntities entities, Guid printerId, (int source, string sourceName) source)
    {
        // The number is narrowed to short to match SourceNumber. Out-of-range values wrap, so
        // 32768 becomes -32768.
        var sourceNumber = (short)source.source;
        var newSource = await entities.Sources.FirstOrDefaultAsync(p => p.PrinterId == printerId && p.SourceNumber == sourceNumber);
        if (newSource == null)
        {
            newSource = new Source { Id = Guid.NewGuid(), PrinterId = printerId, SourceNumber = sourceNumber };
            entities.Sources.Add(newSource);
        }

        newSource.SourceName = source.sourceName;
        return newSource;
    }

    /// <summary>
    /// The sources of every printer of the model.
    /// </summary>
    public async Task<List<(int sourceNumber, Guid sourceId, string name)>> GetSources(Guid printerModelId)
    {
        await using var entities = new SldDataEntities(DataFile);
        // The filter goes through the Printer navigation. Sources of every printer of the model
        // come back, so a source number appears once per printer.
        var sources = await entities.Sources.Where(p => p.Printer.PrinterModelId == printerModelId)
            .Select(p => new { p.SourceNumber, p.Id, p.SourceName }).ToListAsync();
        return sources.Select(p => ((int)p.SourceNumber, p.Id, p.SourceName)).ToList();
    }

    /// <summary>
    /// The lookups of a removed source go with it.
    /// </summary>
    public async Task<bool> RemoveSources(Guid printerId, IList<int> sourceNumbers)
    {
        await using var entities = new SldDataEntities(DataFile);
        // The numbers are converted to short first, so Contains compares against the short column.
        var numbers = sourceNumbers.Select(p => (short)p).ToList();
        entities.Sources.RemoveRange(await entities.Sources
            .Where(p => p.PrinterId == printerId && numbers.Contains(p.SourceNumber)).ToListAsync());
        // If no source matches, there is nothing to remove, and the save still returns true.
        return await SaveEntityAsync(entities);
    }

    /// <summary>
    /// Media are matched by model and media number.
    /// </summary>
    public async Task<IList<(int mediaNumber, Guid mediaId)>> AddUpdateMedias(Guid printerModelId,
        IList<(int mediaNumber, string mediaName)> medias)
    {
        await using var entities = new SldDataEntities(DataFile);
        var result = new List<(int mediaNumber, Guid mediaId)>();
        foreach (var (mediaNumber, mediaName) in medias)
        {
            // Media belong to the model, not to a printer, so every printer of the model shares
            // the same media rows.
            var media = await entities.Medias.FirstOrDefaultAsync(p => p.PrinterModelId == printerModelId && p.MediaNumber == mediaNumber);
            if (media == null)
            {
                media = new Media { Id = Guid.NewGuid(), PrinterModelId = printerModelId, MediaNumber = mediaNumber };
                entities.Medias.Add(media);
            }

            media.MediaName = mediaName;
            result.Add((mediaNumber, media.Id));
        }

        // A failed save throws here; it is not turned into false.
        await entities.SaveChangesAsync();
        return result;
    }

    public async Task<bool> RemovePrinterMediaLookups()
    {
        await using var entities = new SldDataEntities(DataFile);
        // Every link row of every printer is loaded and deleted. An empty table still returns
        // true.
        entities.PrinterSourceMediaLookups.RemoveRange(await entities.PrinterSourceMediaLookups.ToListAsync());
        return await SaveEntityAsync(entities);
    }

    /// <summary>
    /// A link that exists already is kept as it is.
    /// </summary>
    public async Task<bool> UpdatePrinterMediaSourceLookups(IList<Guid> mediaIds, Guid sourceId, Guid printerId)
    {
        await using var entities = new SldDataEntities(DataFile);
        // Distinct drops repeated ids from the input, so each link is checked and added at most
        // once per call.
        foreach (var mediaId in mediaIds.Distinct())
        {
            if (!await entities.PrinterSourceMediaLookups.AnyAsync(p => p.PrinterId == printerId && p.SourceId == sourceId && p.MediaId == mediaId))
            {
                entities.PrinterSourceMediaLookups.Add(new PrinterSourceMediaLookup
                    { Id = Guid.NewGuid(), PrinterId = printerId, SourceId = sourceId, MediaId = mediaId });
            }
        }

        return await SaveEntityAsync(entities);
    }

    /// <summary>
    /// The media the printer's sources hold, each with the sources that hold it and its ICC profile.
    /// </summary>
    public async Task<IList<PrinterMediaData>> GetPrinterMediaData(string printerName)
    {
        await using var entities = new SldDataEntities(DataFile);
        // Each link row yields the linked medium's id, number and name, and the source's
        // MediaSource value.
        var lookups = await entities.PrinterSourceMediaLookups.Where(p => p.Printer.PrinterName == printerName)
            .Select(p => new { p.MediaId, p.Media.MediaNumber, p.Media.MediaName, p.Source.MediaSource })
            .ToListAsync();
        // Profiles are read separately and matched in memory by media id, within this printer
        // only.
        var profiles = await entities.ColorManagements.Where(p => p.Printer.PrinterName == printerName)
            .Select(p => new { p.MediaId, p.IccProfileUrl }).ToListAsync();
        // Links are grouped by medium, so a medium held by several sources becomes one entry. For
        // example, medium 2 in sources 1 and 3 gives one entry whose MediaSources holds both
        // values, duplicates removed. Entries are ordered by media number, and a medium with no
        // profile gets a null URL.
        return lookups.GroupBy(p => p.MediaId).OrderBy(p => p.First().MediaNumber)
            .Select(p => new PrinterMediaData
            {
                MediaNumber = p.First().MediaNumber,
                MediaName = p.First().MediaName,
                IccProfileUrl = profiles.FirstOrDefault(c => c.MediaId == p.Key)?.IccProfileUrl,
                MediaSources = p.Select(s => s.MediaSource).Distinct().ToList()
            })
            .ToList();
    }

    public async Task<Guid> GetModelId(string printerModelName)
    {
        await using var entities = new SldDataEntities(DataFile);
        // Returns Guid.Empty when no model has that name.
        return await entities.PrinterModels.Where(p => p.ModelName == printerModelName).Select(p => p.Id).FirstOrDefaultAsync();
    }

    public Task<bool> SaveIccProfile(string printerName, int mediaNumber, string fileName)
    {
        // The result follows SaveIccProfiles, so it is also false when the printer or medium is
        // not stored.
        return SaveIccProfiles(new List<(string printerName, int media, string fileName)> { (printerName, mediaNumber, fileName) });
    }

    /// <summary>
    /// One profile per printer and media. A printer or media not stored makes the result false.
    /// </summary>
    public async Task<bool> SaveIccProfiles(IList<(string printerName, int media, string fileName)> nameProfiles)
    {
        await using var entities = new SldDataEntities(DataFile);
        var allFound = true;
        foreach (var (printerName, mediaNumber, fileName) in nameProfiles)
        {
            var printer = await entities.Printers.FirstOrDefaultAsync(p => p.PrinterName == printerName);
            // The medium is searched under the printer's model, since media are stored per model.
            // An unknown printer skips the query.
            var media = printer == null ? null : await entities.Medias
                .FirstOrDefaultAsync(p => p.PrinterModelId == printer.PrinterModelId && p.MediaNumber == mediaNumber);
            if (media == null)
            {
                // The missing pair is skipped, but the other pairs are still written.
                allFound = false;
                continue;
            }

            // An existing profile for the pair is reused and overwritten instead of being added
            // again.
            var profile = await entities.ColorManagements.FirstOrDefaultAsync(p => p.PrinterId == printer.Id && p.MediaId == media.Id);
            if (profile == null)
            {
                profile = new ColorManagement { Id = Guid.NewGuid(), PrinterId = printer.Id, MediaId = media.Id };
                entities.ColorManagements.Add(profile);
            }

            profile.IccProfileUrl = fileName;
        }

        // SaveEntityAsync runs first, so the found pairs are saved even when one is missing. For
        // example, two entries, one with an unknown printer, save the other entry and still return
        // false.
        return await SaveEntityAsync(entities) && allFound;
    }

    /// <summary>
    /// False when the printer has no profile for the media.
    /// </summary>
    public async Task<bool> RemoveIccProfile(string printerName, int mediaNumber)
    {
        await using var entities = new SldDataEntities(DataFile);
        // Matches by media number among the printer's profiles, and removes every matching row.
        var profiles = await entities.ColorManagements
            .Where(p => p.Printer.PrinterName == printerName && p.Media.MediaNumber == mediaNumber).ToListAsync();
        if (!profiles.Any())
        {
            return false;
        }

        entities.ColorManagements.RemoveRange(profiles);
        return await SaveEntityAsync(entities);
    }

    /// <summary>
    /// Every printer and media pair of the lookups, with its profile or null.
    /// </summary>
    public async Task<IList<(string printerName, int mediaNumber, string fileName)>> GetAllProfiles()
    {
        await using var entities = new SldDataEntities(DataFile);
        // Distinct over the printer and media ids collapses a medium linked through several
        // sources into one pair.
        var pairs = await entities.PrinterSourceMediaLookups
            .Select(p => new { p.PrinterId, p.MediaId, p.Printer.PrinterName, p.Media.MediaNumber }).Distinct().ToListAsync();
        var profiles = await entities.ColorManagements.Select(p => new { p.PrinterId, p.MediaId, p.IccProfileUrl }).ToListAsync();
        // Pairs without a stored profile get a null file name. Profiles whose pair has no link are
        // not returned.
        return pairs.Select(p => (p.PrinterName, p.MediaNumber,
                profiles.FirstOrDefault(c => c.PrinterId == p.PrinterId && c.MediaId == p.MediaId)?.IccProfileUrl))
            .ToList();
    }
}
