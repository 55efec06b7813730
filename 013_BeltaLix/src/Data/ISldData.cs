/*
 * Declares the asynchronous store for printer models, printers, media sources, media and ICC
 * profiles, and the printer model enum whose Description attributes carry the model names. Model
 * ids come from AddUpdatePrinterModel or GetModelId and are passed into the printer, source and
 * media calls. The media-source lookup ties a list of media ids to one source on one printer. ICC
 * profiles are keyed by printer name and media number.
 */
using BeltaLix.PrinterMedia;
using System.ComponentModel;

namespace BeltaLix.Data;

public interface ISldData
{
    Task<Guid> AddUpdatePrinterModel(string printerModelName, PrinterModelEnum printerModel);
    Task<Guid> AddUpdatePrinter(string printerName, Guid printerModelId);
    Task<IList<Guid>> AddUpdateSources(Guid printerModelId, Dictionary<short, string> sources);
    /// <summary>
    /// Returns each media number paired with the Guid stored for it, so callers can map numbers to
    /// ids.
    /// </summary>
    Task<IList<(int mediaNumber, Guid mediaId)>> AddUpdateMedias(Guid printerModelId,
        IList<(int mediaNumber, string mediaName)> medias);
    Task<bool> RemovePrinterMediaLookups();
    Task<bool> UpdatePrinterMediaSourceLookups(IList<Guid> mediaIds, Guid sourceId, Guid printerId);
    Task<IList<(int mediaNumber, Guid mediaId)>> AddUpdateSources(Guid printerModelId,
        IList<(int sourceNumber, string sourceName)> sources);
    Task<IList<PrinterMediaData>> GetPrinterMediaData(string printerName);
    Task<Guid> GetModelId(string printerModelName);
    Task<(int source, Guid sourceId)> AddUpdateSource(Guid printerId, (int source, string sourceName) source);
    Task<List<(int sourceNumber, Guid sourceId, string name)>> GetSources(Guid printerModelId);
    Task<bool> RemoveSources(Guid printerId, IList<int> sourceNumbers);
    Task<bool> SaveIccProfile(string printerName, int mediaNumber, string fileName);
    Task<bool> SaveIccProfiles(IList<(string printerName, int media, string fileName)> nameProfiles);
    Task<bool> RemoveIccProfile(string printerName, int mediaNumber);
    /// <summary>
    /// A profile entry may come back without a file name, since fileName is nullable.
    /// </summary>
    Task<IList<(string printerName, int mediaNumber, string? fileName)>> GetAllProfiles();
}
public enum PrinterModelEnum
{
    /// <summary>
    /// Value 0, shared by Mc400 below; it has no description, so description lookups fall back to
    /// the member name.
    /// </summary>
    Unknown,
    [Description("SL-D700")] D700,
    [Description("SL-D800")] D800,
    [Description("SL-D1000")] D1000,
    [Description("MIVOLIX SL-D500 Series")] D500,
    [Description("KODAK 305 Photo Printer")] Kodak305,
    // Other printer families named by shared code; no printer of this product reports them.
    Ultra3_5, Ultra3_5_Gloss, Cp1500_3_5, SureLab770, Dnp, DnpLib,
    // Other names for the models above (each with its model's description): printer choice groups
    // roll models, the roll+cassette model and the cassette-only model.
    [Description("SL-D700")] SLD700 = D700,
    [Description("SL-D700")] D70 = D700,
    [Description("SL-D700")] Roll64IJ = D700,
    [Description("SL-D800")] SLD800 = D800,
    [Description("SL-D800")] Roll44IJ = D800,
    [Description("SL-D1000")] Combined = D1000,
    [Description("MIVOLIX SL-D500 Series")] SLD500 = D500,
    [Description("MIVOLIX SL-D500 Series")] Roll64IJ4Cass = D500,
    [Description("MIVOLIX SL-D500 Series")] D820 = D500,
    /// <summary>
    /// Carries no Description attribute.
    /// </summary>
    Mc400 = Unknown
}
