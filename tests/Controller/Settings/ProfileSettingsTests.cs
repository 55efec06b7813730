using BeltaLix.Data;
using GarveVex;
using SLDOutput;
using SLDController.UserControls;
using SLDController.ViewData;

namespace Tests;

/// <summary>
/// 017 ICC profile settings: the driver stand-in's (PicWrapper64) sources and media go into the
/// database through ISldData and come back as the profile rows; a profile URL is copied to the same
/// media of the other printers of the same model.
/// </summary>
[Collection("PsmSdk")]
public class ProfileSettingsTests
{
    private static async Task InFolder(Func<TempFolder, Task> test)
    {
        var printers = Environment.GetEnvironmentVariable("PSM_STUB_PRINTERS");
        var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory");
        Environment.SetEnvironmentVariable("PSM_STUB_PRINTERS", "SL-D1000:Prof A:P1;SL-D1000:Prof B:P2;SL-D700:Prof C:P3");
        using var t = new TempFolder();
        AppDomain.CurrentDomain.SetData("DataDirectory", t.Path);
        try
        {
            await test(t);
        }
        finally
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
            Environment.SetEnvironmentVariable("PSM_STUB_PRINTERS", printers);
        }
    }

    private static async Task<List<PrinterAndMedia>> Rows(string printerName, PrinterModelEnum model) =>
        (await ProfileSettingsViewData.SaveMediaSources(printerName, model.ToString(), model))
        .Select(m => new PrinterAndMedia(printerName, model, m.MediaNumber, m.MediaName, m.IccProfileUrl)).ToList();

    [Fact]
    public Task GetPrinters_stores_the_drivers_sources_and_media_and_drops_a_source_no_longer_reported() => InFolder(async t =>
    {
        ISldData data = new SldData2.Data(Path.Combine(t.Path, "SldControllerData3.db"));
        var modelId = await data.AddUpdatePrinterModel("D1000", PrinterModelEnum.D1000);
        await data.AddUpdateSource(await data.AddUpdatePrinter("Prof A", modelId), (999, "Gone"));

        var rows = await ProfileSettingsViewData.SaveMediaSources("Prof A", "D1000", PrinterModelEnum.D1000);

        var driverMedia = PicInterop.GetPrinterSources("Prof A", out _)
            .SelectMany(s => PicInterop.GetPrinterMediaForSource("Prof A", s.number)).Distinct().OrderBy(m => m.number).ToList();
        Assert.Equal(6, driverMedia.Count);
        Assert.Equal(driverMedia, rows.Select(r => (r.MediaNumber, r.MediaName)));
        Assert.Equal(driverMedia, (await data.GetPrinterMediaData("Prof A")).Select(r => (r.MediaNumber, r.MediaName)));
        Assert.Equal(new[] { 294, 542 }, (await data.GetSources(modelId)).Select(s => s.sourceNumber).Order());
    });

    [Fact]
    public Task Copy_puts_the_profile_url_on_the_same_media_of_printers_of_the_same_model_only() => InFolder(async t =>
    {
        var a = await Rows("Prof A", PrinterModelEnum.D1000);
        var b = await Rows("Prof B", PrinterModelEnum.D1000);
        var c = await Rows("Prof C", PrinterModelEnum.D700);
        a.Single(r => r.MediaNumber == 701).ProfileUrl = "lustre.icc";

        var updates = new List<(string, int, string)>();
        ProfileSettingsViewData.CopyProfiles(a, b, updates);
        ProfileSettingsViewData.CopyProfiles(a, c, updates);

        Assert.Equal(("Prof B", 701, "lustre.icc"), Assert.Single(updates));
        Assert.Null(c.Single(r => r.MediaNumber == 701).ProfileUrl);

        ISldData data = new SldData2.Data(Path.Combine(t.Path, "SldControllerData3.db"));
        Assert.True(await data.SaveIccProfiles(updates));
        Assert.Equal("lustre.icc", (await data.GetPrinterMediaData("Prof B")).Single(m => m.MediaNumber == 701).IccProfileUrl);

        // A second copy finds nothing left to change.
        updates.Clear();
        ProfileSettingsViewData.CopyProfiles(a, b, updates);
        Assert.Empty(updates);
    });

    [Fact]
    public Task A_saved_profile_is_found_by_the_print_engine_once_the_profiles_are_handed_on() => InFolder(async t =>
    {
        await Rows("Prof A", PrinterModelEnum.D1000);
        ISldData data = new SldData2.Data(Path.Combine(t.Path, "SldControllerData3.db"));
        Assert.True(await data.SaveIccProfile("Prof A", 701, "lustre.icc"));

        // as the start, a rescan and the ICC window's closing do
        await ProfileSettingsViewData.AddIccProfilesAsync();

        Assert.Equal("lustre.icc", IccProfileManage.GetIccProfile("Prof A", 701));
        Assert.Null(IccProfileManage.GetIccProfile("Prof A", 700));
    });
}
