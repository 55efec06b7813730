using BeltaLix.Data;
using SLDController.ViewData;
using SLDOutput;

namespace Tests;

/// <summary>
/// 017 ICC profile settings: a profile stored for a printer's media through ISldData reaches the print
/// engine, which takes it by printer and media from IccProfileManage.
/// </summary>
public class ProfileSettingsTests
{
    [Fact]
    public async Task A_saved_profile_is_found_by_the_print_engine_once_the_profiles_are_handed_on()
    {
        var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory");
        using var t = new TempFolder();
        AppDomain.CurrentDomain.SetData("DataDirectory", t.Path);
        try
        {
            // as the ICC window stores the printer's source and media, then a profile for one of them
            ISldData data = new SldData2.Data();
            var modelId = await data.AddUpdatePrinterModel("SL-D1000", PrinterModelEnum.D1000);
            var printerId = await data.AddUpdatePrinter("Prof A", modelId);
            var source = await data.AddUpdateSource(printerId, (294, "Roll"));
            var media = await data.AddUpdateMedias(modelId, new List<(int, string)> { (700, "Glossy"), (701, "Lustre") });
            Assert.True(await data.UpdatePrinterMediaSourceLookups(media.Select(m => m.mediaId).ToList(), source.sourceId, printerId));
            Assert.True(await data.SaveIccProfile("Prof A", 701, "lustre.icc"));

            // as the start, a rescan and the ICC window's closing do
            await ProfileSettingsViewData.AddIccProfilesAsync();

            Assert.Equal("lustre.icc", IccProfileManage.GetIccProfile("Prof A", 701));
            Assert.Null(IccProfileManage.GetIccProfile("Prof A", 700));
        }
        finally
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
        }
    }
}
