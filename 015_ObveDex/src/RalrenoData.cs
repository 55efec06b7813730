/*
 * Stores the Ralreno kiosk configuration: one settings row with the index-print mode and print
 * quality, plus a list of folder names. Each method opens its own SldDataEntities on the path
 * chosen in the constructor and disposes it when done, so calls are independent and nothing is
 * cached between them. The settings row is whichever row FirstOrDefaultAsync returns. The writers
 * create that row on first use, and the readers either substitute defaults or report nulls. A
 * failed save throws an exception in the settings writers but returns false in the folder methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BeltaLix.Ralreno;
using BeltaLix.Enums;

namespace ObveDex
{
    public class RalrenoData : IRalrenoData
    {
        private string DataFile { get; set; }

        /// <summary>
        /// Builds the path the same way as Data's constructor, but takes the file name from
        /// SldDataEntities.DbFile and joins it to DataDirectory when the app domain sets one.
        /// </summary>
        public RalrenoData()
        {
            if (AppDomain.CurrentDomain.GetData("DataDirectory") is { } sldDataFile)
            {
                DataFile = Path.Combine(sldDataFile.ToString() ?? string.Empty, SldDataEntities.DbFile);
            }
            else
            {
                DataFile = SldDataEntities.DbFile;
            }
        }
       
        /// <summary>
        /// Any exception from SaveChangesAsync becomes false, so the original exception is not
        /// passed on to callers.
        /// </summary>
        private async Task<bool> SaveEntityAsync(SldDataEntities sldDataEntities)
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

        public async Task<RalrenoSettings> GetAllRalrenoSettingsAsync()
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);

            // A missing row is replaced by in-memory defaults (LeaveNoteDirectl, Normal2), which
            // are not written back to the database.
            var setting = await sldDataEntities.RalrenoKioskSettings.FirstOrDefaultAsync() ??
                          new RalrenoKioskSettings { IndexPrint = IndexIdPrint.LeaveNoteDirectl, Quality = SLDPrintQuality.Normal2 };
            // Folder names come back in the order the query returns them, with no sort applied.
            var folders = await sldDataEntities.RalrenoKioskFolders.Select(p => p.FolderName).ToListAsync();
            return new RalrenoSettings(setting.IndexPrint, setting.Quality, folders);
        }

        public async Task<(IndexIdPrint?, SLDPrintQuality?)> GetRalrenoIndexQualityAsync()
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);

            // Unlike GetAllRalrenoSettingsAsync, a missing row yields nulls rather than defaults,
            // so callers can tell "never saved" apart from saved values.
            var p = await sldDataEntities.RalrenoKioskSettings.FirstOrDefaultAsync();
            if (p == null)
            {
                return (null, null);
            }

            return (p.IndexPrint, p.Quality);
        }

        /// <summary>
        /// An argument left null keeps the stored value, so (null, Normal2) changes only the
        /// quality. If no row exists, a new one is added first, and a null argument leaves that
        /// field as the new entity sets it.
        /// </summary>
        public async Task AddRalrenoSettingsAsync(IndexIdPrint? indexIdPrint, SLDPrintQuality? quality)
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);
            RalrenoKioskSettings? setting;
            {
                setting = await sldDataEntities.RalrenoKioskSettings.FirstOrDefaultAsync();
                if (setting == null)
                {
                    setting = new RalrenoKioskSettings();
                    await sldDataEntities.RalrenoKioskSettings.AddAsync(setting);
                }

                if (indexIdPrint != null)
                {
                    setting.IndexPrint = indexIdPrint.Value; 
                }

                if (quality != null)
                {
                    setting.Quality = quality.Value;
                }

                // Throws instead of returning false, so a failed save cannot pass unnoticed by the
                // caller.
                if (!await SaveEntityAsync(sldDataEntities))
                {
                    throw new Exception("Could not save Ralreno Kiosk data");
                }
            }
        }

        /// <summary>
        /// Performs the same upsert as the two-argument overload, limited to the index-print mode.
        /// Passing null still creates the row if it is missing and saves it.
        /// </summary>
        public async Task AddRalrenoSettingsAsync(IndexIdPrint? indexIdPrint)
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);
            {
                var setting = await sldDataEntities.RalrenoKioskSettings.FirstOrDefaultAsync();
                if (setting == null)
                {
                    setting = new RalrenoKioskSettings();
                    await sldDataEntities.RalrenoKioskSettings.AddAsync(setting);
                }

                if (indexIdPrint != null)
                {
                    setting.IndexPrint = indexIdPrint.Value; 
                }

                if (!await SaveEntityAsync(sldDataEntities))
                {
                    throw new Exception("Could not save Ralreno Kiosk data");
                }
            }
        }

        /// <summary>
        /// Performs the same upsert as the two-argument overload, limited to print quality. Passing
        /// null still creates a missing row and saves it.
        /// </summary>
        public async Task AddRalrenoSettingsAsync(SLDPrintQuality? quality)
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);
            {
                var setting = await sldDataEntities.RalrenoKioskSettings.FirstOrDefaultAsync();
                if (setting == null)
                {
                    setting = new RalrenoKioskSettings();
                    await sldDataEntities.RalrenoKioskSettings.AddAsync(setting);
                }

                if (quality != null)
                {
                    setting.Quality = quality.Value;
                }

                if (!await SaveEntityAsync(sldDataEntities))
                {
                    throw new Exception("Could not save Ralreno Kiosk data");
                }
            }
        }

        public async Task<List<string>> GetRalrenoFolderListAsync()
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);
            return await sldDataEntities.RalrenoKioskFolders.Select(p => p.FolderName).ToListAsync();
        }
        /// <summary>
        /// Skips the add when a folder with the same name exists, ignoring case, so adding "Photos"
        /// after "photos" returns true without creating a row. Returns false only when the save
        /// fails.
        /// </summary>
        public async Task<bool> AddRalrenoFolderAsync(string name)
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);
            {
                var p = await sldDataEntities.RalrenoKioskFolders.FirstOrDefaultAsync(p => p.FolderName.ToLower() == name.ToLower());
                if (p != null)
                {
                    return true;
                }

                p = new RalrenoKioskFolder
                {
                    FolderName = name,
                    Id = Guid.NewGuid(),
                };
                await sldDataEntities.RalrenoKioskFolders.AddAsync(p);
                if (await SaveEntityAsync(sldDataEntities))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Matches the name exactly, including case, unlike the case-insensitive check in
        /// AddRalrenoFolderAsync. Returns false when no folder matches or when the save fails.
        /// </summary>
        public async Task<bool> RemoveRalrenoFolderAsync(string folderName)
        {
            await using var sldDataEntities = new SldDataEntities(DataFile);
            {
                var p = await sldDataEntities.RalrenoKioskFolders.FirstOrDefaultAsync(p => p.FolderName == folderName);
                if (p == null)
                {
                    return false;
                }

                sldDataEntities.RalrenoKioskFolders.Remove(p);
                return await SaveEntityAsync(sldDataEntities);
            }
        }
    }
}
