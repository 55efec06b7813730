/*
 * Stores and reads hot-folder settings in a database file whose path the constructor fixes from
 * the app domain's DataDirectory value. Each method opens its own SldDataEntities context on that
 * path and disposes it when it returns, so no tracked entities carry over between calls. Reads
 * project HotfolderSetting rows into HfSetting, LookupItem or LookupData and turn the stored media
 * number into a SurfaceTypeEnum. Writes insert, update or remove one row by its Guid.
 */
using Microsoft.EntityFrameworkCore;
using SldData2;
using BeltaLix.Enums;

namespace SldData2.LookupData;

public class Lookup : ILookup
{
    /// <summary>
    /// If DataDirectory is set, the file is placed in that folder; otherwise the bare file name is
    /// used as given.
    /// </summary>
    public Lookup()
    {
        var dir = AppDomain.CurrentDomain.GetData("DataDirectory");
        if (dir != null)
        {
            DataFile = Path.Combine(dir.ToString() ?? string.Empty, "SldControllerData3.db");
        }
        else
        {
            DataFile = "SldControllerData3.db";
        }
    }

    public string DataFile { get; set; }

    /// <summary>
    /// A null media number maps to SurfaceTypeEnum.Generic, so Surface always has a value.
    /// </summary>
    public async Task<IList<HfSetting>> GetAllLookupsAsync()
    {
        await using var entities = new SldDataEntities(DataFile);
        return await entities.HotfolderSettings!
            .Select(p => new HfSetting()
            {
                WidthIn = p.WidthIn,
                LengthIn = p.LengthIn,
                Border = p.Border,
                FolderName = p.FolderName,
                Id = p.Id,
                IndexIdPrint = p.IndexIdPrint,
                Surface = (SurfaceTypeEnum?)p.MediaNumber ?? SurfaceTypeEnum.Generic,
                Printer = p.Printer,

            }).ToListAsync();
    }

    /// <summary>
    /// Inserts a row with the given id when none exists, then overwrites every field either way.
    /// Returns false instead of throwing if saving fails.
    /// </summary>
    public async Task<bool> AddLookupAsync(string folderName, Guid hotFolderId, double widthIn,
        double lengthIn, int mediaNumber, BeltaLix.Enums.IndexIdPrint index,
        int? border, string printer)
    {
        await using var entities = new SldDataEntities(DataFile);
        var hf = await entities.HotfolderSettings!.FirstOrDefaultAsync(p => p.Id == hotFolderId);
        if (hf == null)
        {
            hf = new HotfolderSetting() { Id = hotFolderId };
            await entities.HotfolderSettings.AddAsync(hf);
        }

        hf.FolderName = folderName;
        hf.LengthIn = lengthIn;
        hf.WidthIn = widthIn;
        hf.MediaNumber = mediaNumber;
        hf.IndexIdPrint = index;
        hf.Border = border;
        hf.Printer = printer;
        try
        {
            await entities.SaveChangesAsync();
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike the other reads, the surface stays null when no media number is stored. The
    /// borderless mode is fixed to Single for every item.
    /// </summary>
    async Task<IList<LookupItem>> ILookup.GetPageSettingsAsync()
    {
        await using var entities = new SldDataEntities(DataFile);
        var ienum = await entities.HotfolderSettings!
            .Select(p => new LookupItem(p.Id, p.FolderName, p.WidthIn, p.LengthIn, BeltaLix.Enums.PageBorderless.Single, p.IndexIdPrint, (SurfaceTypeEnum?)p.MediaNumber)).ToListAsync();
        return ienum;
    }

    /// <summary>
    /// Returns false when no row has the id; otherwise saving and its result are left to
    /// Data.SaveEntityAsync.
    /// </summary>
    public async Task<bool> DeleteLookup(Guid id)
    {
        await using var ent = new SldDataEntities(DataFile);
        var hf = await ent.HotfolderSettings!.FirstOrDefaultAsync(p => p.Id == id);
        if (hf == null)
        {
            return false;
        }

        ent.HotfolderSettings.Remove(hf);
        return await Data.SaveEntityAsync(ent);
    }

    /// <summary>
    /// Returns null when no row matches the id; a null media number becomes Generic.
    /// </summary>
    public async Task<LookupData> GetLookupAsync(Guid id)
    {
        await using var entities = new SldDataEntities(DataFile);
        var item = await entities.HotfolderSettings!.Where(p => p.Id == id)
            .Select(p => new LookupData()
            {
                FolderName = p.FolderName,
                PrintLength = p.LengthIn,
                PrintWidth = p.WidthIn,
                Printer = p.Printer,
                SurfaceType = (SurfaceTypeEnum?)p.MediaNumber ?? SurfaceTypeEnum.Generic,
                IndexIdPrint = p.IndexIdPrint,
            }).FirstOrDefaultAsync();
        return item;
    }
}

/// <summary>
/// Every value is fixed at construction except Printer, which stays settable.
/// </summary>
public class LookupData
{
    public string FolderName { get; init; }
    public double? PrintWidth { get; init; }
    public double? PrintLength { get; init; }
    public SurfaceTypeEnum SurfaceType { get; init; }
    public IndexIdPrint IndexIdPrint { get; init; }
    public string Printer { get; set; }
}
