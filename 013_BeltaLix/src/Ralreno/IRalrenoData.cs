/*
 * Declares async storage for the Ralreno settings, an index/ID print choice and a print quality,
 * each nullable, plus a list of folder names that can be added or removed.
 */
using BeltaLix.Enums;

namespace BeltaLix.Ralreno;

public interface IRalrenoData
{
    Task<RalrenoSettings> GetAllRalrenoSettingsAsync();
    public Task<(IndexIdPrint? indexIdPrint, SLDPrintQuality? quality)> GetRalrenoIndexQualityAsync();
    public Task AddRalrenoSettingsAsync(IndexIdPrint? indexIdPrint, SLDPrintQuality? quality);
    public Task AddRalrenoSettingsAsync(IndexIdPrint? indexIdPrint);
    public Task AddRalrenoSettingsAsync(SLDPrintQuality? quality);
    public Task<List<string>> GetRalrenoFolderListAsync();
    public Task<bool> AddRalrenoFolderAsync(string name);
    public Task<bool> RemoveRalrenoFolderAsync(string folderName);
}
