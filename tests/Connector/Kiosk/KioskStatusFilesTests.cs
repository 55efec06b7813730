using BeltaLix.Enums;
using BeltaLix.Ralreno;
using ObveDex;
using SLDConnector.RalrenoKioskPoller;
using SLDConnector.Views;
using Settings = SLDConnector.Properties.Settings;

namespace Tests;

/// <summary>
/// 014's kiosk job from MainViewData.StartXml: kiosk folders and index/quality from the ObveDex store,
/// as Settings leaves them. The window's status handler that StartXml attaches puts each status on
/// the WPF dispatcher, which does not run here, so it is taken off again; the status files it writes
/// through SendXmlStatus are tested in PrintEngineTests.
/// </summary>
public class KioskStatusFilesTests
{
    [Fact]
    public async Task StartXml_polls_the_stored_kiosk_folders_with_the_stored_index_and_quality_and_stops_when_none_is_left()
    {
        using var kiosk = new TempFolder();
        using var data = new TempFolder();
        kiosk.File("rendering/T1/a.jpg", "a");
        kiosk.File("rendering/T1/sub/b.jpg", "b");
        var order = kiosk.File("DX100-1.xml", $"<DX100><TaskID>T1</TaskID>{KioskPollerTests.Prints}</DX100>");
        var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory");
        var enabled = Settings.Default.EnableRalrenoKiosk;
        var xml = XmlManage.XmlManageInstance();
        var main = new MainViewData();
        AppDomain.CurrentDomain.SetData("DataDirectory", data.Path);
        try
        {
            IRalrenoData store = new RalrenoData();
            Assert.True(await store.AddRalrenoFolderAsync(kiosk.Path));
            await store.AddRalrenoSettingsAsync(IndexIdPrint.LastIndex, SLDPrintQuality.Quality);
            Settings.Default.EnableRalrenoKiosk = true;

            await main.StartXml();
            xml._xmlOrderProcessing.OrderMessageNotify -= main._orderProcessing_OrderStatusEvent;
            KioskPollerTests.WaitFor(() => KioskPollerTests.Queued(kiosk.Path).Count == 2);
            Assert.All(KioskPollerTests.Queued(kiosk.Path), p =>
                Assert.Equal((IndexIdPrint.LastIndex, SLDPrintQuality.Quality), (p.IndexPrint, p.PrintQuality)));

            // the folder removed in Settings, whose closing starts the kiosk polling again: an order dropped there stays
            Assert.True(await store.RemoveRalrenoFolderAsync(kiosk.Path));
            await main.StartXml();
            xml._xmlOrderProcessing.OrderMessageNotify -= main._orderProcessing_OrderStatusEvent;
            File.WriteAllText(order, $"<DX100><TaskID>T5</TaskID>{KioskPollerTests.Prints}</DX100>");
            Thread.Sleep(4500);
            Assert.True(File.Exists(order));
        }
        finally
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
            Settings.Default.EnableRalrenoKiosk = enabled;
            KioskPollerTests.CleanUp(kiosk.Path);
        }
    }
}
