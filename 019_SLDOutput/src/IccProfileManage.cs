/*
 * Keeps ICC profile names per printer and media number in one shared list and returns them by that
 * pair. AddIccProfile updates a matching entry or adds a new one, and AddIccProfiles applies a
 * batch through it.
 */
using System.Diagnostics.CodeAnalysis;

namespace SLDOutput;

[SuppressMessage("ReSharper", "CollectionNeverQueried.Global")]
public static class IccProfileManage
{
    public static IList<IccProfileLookup> IccProfileLookups = [];

    public static string GetIccProfile(string printerName, int mediaNumber)
    {
        // Returns null when no entry matches both the printer name and the media number.
        var iccProfile = IccProfileLookups.Where(p => p.PrinterName == printerName && p.MediaNumber == mediaNumber)
            .Select(p => p.IccProfile)
            .FirstOrDefault();
        return iccProfile;
    }

    public static void AddIccProfile(string printerName, int mediaNumber, string profile)
    {
        // Updating in place keeps one entry per printer and media pair, as long as entries are
        // added through this method.
        var x = IccProfileLookups.FirstOrDefault(p => p.PrinterName == printerName && p.MediaNumber == mediaNumber);

        if (x == null)
        {
            x = new IccProfileLookup {MediaNumber = mediaNumber, PrinterName = printerName};
            IccProfileLookups.Add(x);
        }

        x.IccProfile = profile;
    }
    
    public static void AddIccProfiles(IList<(string printerName, int mediaNum, string profile)> profiles)
    {
        // Profiles are applied in order, so a later duplicate pair overwrites an earlier one.
        foreach (var profile in profiles)
        {
            AddIccProfile(profile.printerName, profile.mediaNum, profile.profile);
        }
    }
}

public class IccProfileLookup
{
    public string PrinterName { get; set; } = null!;
    public int MediaNumber { get; set; }
    public string IccProfile { get; set; } = null!;
}
