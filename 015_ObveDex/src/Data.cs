/*
 * Reads and writes name/value settings in the Settings table and maps numeric media codes to the
 * trays they may be fed from. The database path is fixed at construction, either taken from the
 * app domain's DataDirectory or passed in. Each method opens its own SldDataEntities on that path
 * and disposes it before returning, so no tracked entities carry over between calls. DevModeRecord
 * converts stored 96-per-inch sizes to inches and classifies a surface name.
 */
using Microsoft.EntityFrameworkCore;
using BeltaLix.Enums;
using SldData2;

namespace ObveDex;

/// <summary>
/// Handles general key/value settings and media-to-tray lookups against the same SQLite file name
/// used by RalrenoData when no DataDirectory is set.
/// </summary>
public class Data
{

    public string DataFile { get; set; }

    /// <summary>
    /// Uses the DataDirectory value when the app domain has one; otherwise it uses a bare file
    /// name, which resolves against the current working directory.
    /// </summary>
    public Data()
    {
        if (AppDomain.CurrentDomain.GetData("DataDirectory") is { } sldDataFile)
        {
            DataFile = Path.Combine(sldDataFile.ToString() ?? string.Empty, "sldData.db");
        }
        else
        {
            DataFile = "sldData.db";
        }
    }

    public Data(string dataFile)
    {
        DataFile = dataFile;
    }

    public record DevModeRecord(Guid Id, string PrinterName, string Model, string Description, string PageName,
        int PageNumber, double Width96, double Height96, string SurfaceName)
    {
        /// <summary>
        /// Rounds to one decimal place, so a Width96 of 816 gives 8.5 and 820 also gives 8.5.
        /// </summary>
        public double WidthIn => Math.Round(Width96 / 96, 1);
        public double HeightIn => Math.Round(Height96 / 96, 1);
        /// <summary>
        /// The checks run in the order gloss, lust, matt on the lowercased name, so "Gloss Lustre"
        /// yields Gloss, and a name containing none of them yields Undefined.
        /// </summary>
        public SurfaceTypeEnum SurfaceType
        {
            get
            {
                if (SurfaceName.ToLower().Contains("gloss"))
                {
                    return SurfaceTypeEnum.Gloss;
                }

                if (SurfaceName.ToLower().Contains("lust"))
                {
                    return SurfaceTypeEnum.Lustre;
                }

                if (SurfaceName.ToLower().Contains("matt"))
                {
                    return SurfaceTypeEnum.Matte;
                }

                return SurfaceTypeEnum.Undefined;
            }
        }
    }

    /// <summary>
    /// Most listed codes accept Back or Front, code 447 accepts only Front, and the grouped codes
    /// get SelectAutomatically. Any other code returns null, so callers have to handle that case.
    /// </summary>
    public static IList<MediaSource> GetMediaSource(int media)
    {
        switch (media)
        {
            case 438:
            case 439:
            case 440:
                return new List<MediaSource> { MediaSource.SelectAutomatically };
            case 441:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 442:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 443:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 444:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 445:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 446:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 447:
                return new List<MediaSource> { MediaSource.Front };
            case 448:
                return new List<MediaSource> { MediaSource.Back, MediaSource.Front };
            case 700:
            case 701:
            case 702:
            case 703:
            case 704:
            case 705:
            case 720:
            case 723:
            case 730:
                return new List<MediaSource> { MediaSource.SelectAutomatically };
        }

        return null;
    }

#nullable disable
    public async Task<Dictionary<string, string>> GetSettingsAsync()
    {
        await using var sldDataEntities = new SldDataEntities(DataFile);
        // ToDictionaryAsync throws if two rows share a SettingName, because dictionary keys must
        // be unique.
        return await sldDataEntities.Settings.ToDictionaryAsync(p => p.SettingName, o => o.Value);
    }

    /// <summary>
    /// Works as an upsert keyed by an exact name match. A missing setting gets a new row with a
    /// fresh Guid, and an existing one only has its Value replaced.
    /// </summary>
    public async Task<bool> SaveSettingAsync(string setting, string value)
    {
        await using var sldDataEntities = new SldDataEntities(DataFile);
        {
            var p = await sldDataEntities.Settings.FirstOrDefaultAsync(p => p.SettingName == setting);
            if (p == null)
            {
                p = new Setting();
                p.SettingName = setting;
                p.Id = Guid.NewGuid();
                sldDataEntities.Settings.Add(p);
            }

            p.Value = value;
            return await SaveEntityAsync(sldDataEntities);
        }
    }

    public async Task<string> GetSettingValueAsync(string setting)
    {
        await using var sldDataEntities = new SldDataEntities(DataFile);
        {
            var p = await sldDataEntities.Settings.FirstOrDefaultAsync(p => p.SettingName == setting);
            // Returns null both when the setting is absent and when its stored value is null.
            return p?.Value;
        }
    }

    /// <summary>
    /// Turns every exception from SaveChangesAsync into false, so callers see only success or
    /// failure and not the cause.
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

    private double Get96(int itemMm)
    {
        // Converts millimetres to 96-per-inch units, so 100 mm gives 9600 / 25.4 ≈ 377.95.
        return 96 * itemMm / 25.4;
    }

    private int GetMm(double item96)
    {
        // Reverses Get96 and rounds to whole millimetres, so 377.95 maps back to 100.
        return (int)Math.Round(25.4 * item96 / 96, 0);
    }
}
