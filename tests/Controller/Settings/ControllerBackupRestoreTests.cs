using BeltaLix.Enums;
using SldData2.LookupData;
using SLDController.ViewData;
using ControllerSettings = SLDController.Properties.Settings;

namespace Tests;

/// <summary>
/// 017 Settings backup and restore: the database and every setting go into a backup file and come
/// back from it.
/// </summary>
public class ControllerBackupRestoreTests
{
    [Fact]
    public async Task Backup_then_restore_brings_back_the_database_and_the_settings()
    {
        var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory");
        using var t = new TempFolder();
        AppDomain.CurrentDomain.SetData("DataDirectory", t.Path);
        try
        {
            ILookup lookup = new Lookup();
            var id = Guid.NewGuid();
            Assert.True(await lookup.AddLookupAsync("6x4", id, 6, 4, (int)SurfaceTypeEnum.Matte, IndexIdPrint.None, 0, "P1"));
            ControllerSettings.Default.LogoFile = "logo.png";
            ControllerSettings.Default.InputProfile = 1;
            ControllerSettings.Default.EnableHotFolder = true;
            ControllerSettings.Default.Border = 2.5;

            var settingsViewData = new SettingsViewData();
            var backupFile = Path.Combine(t.Path, "SLDController_250101-120000.SLDdb");
            Assert.True(await settingsViewData.BackupAsync(backupFile));

            Assert.True(await lookup.DeleteLookup(id));
            ControllerSettings.Default.LogoFile = "other.png";
            ControllerSettings.Default.InputProfile = 0;
            ControllerSettings.Default.EnableHotFolder = false;
            ControllerSettings.Default.Border = 0;

            Assert.Equal((true, true), await settingsViewData.RestoreAsync(backupFile));

            Assert.Equal(id, Assert.Single(await lookup.GetPageSettingsAsync()).Id);
            Assert.Equal(("logo.png", 1, true, 2.5), (ControllerSettings.Default.LogoFile, ControllerSettings.Default.InputProfile,
                ControllerSettings.Default.EnableHotFolder, ControllerSettings.Default.Border));
        }
        finally
        {
            ControllerSettings.Default.Reload();
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
        }
    }
}
