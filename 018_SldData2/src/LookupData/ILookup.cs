/*
 * Declares asynchronous operations over lookup entries stored in the file named by DataFile:
 * listing page settings and all lookups, adding one with its print parameters, and fetching or
 * deleting by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeltaLix.Enums;

namespace SldData2.LookupData
{
    public interface ILookup
    {
        string DataFile { get; set; }
        Task<IList<LookupItem>> GetPageSettingsAsync();
        Task<IList<HfSetting>> GetAllLookupsAsync();
        Task<bool> AddLookupAsync(string folderName, Guid hotFolderId, double widthIn, double lengthIn, int mediaNumber, IndexIdPrint index, int? border, string printer);

        Task<LookupData> GetLookupAsync(Guid id);

        Task<bool> DeleteLookup(Guid id);
    }
}
