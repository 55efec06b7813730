using System.Reflection;
using System.Xml.Serialization;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.Ralreno;
using BeltaLix.Status;
using ObveDex;
using SLDConnector.RalrenoKioskPoller;
using SLDConnector.Views;
using XmlLibrary;
using Settings = SLDConnector.Properties.Settings;

namespace Tests;

/// <summary>
/// 014's kiosk job from MainViewData.StartXml (kiosk folder and quality from the ObveDex store) to the
/// status files the kiosk reads. MainViewData's status handler runs on the WPF dispatcher, so it is
/// detached here and the kiosk file writing it calls (UpdateRalrenoKiosk) is called directly.
/// </summary>
public class KioskStatusFilesTests
{
    private static T Read<T>(string file)
    {
        using var stream = File.OpenRead(file);
        return (T)new XmlSerializer(typeof(T)).Deserialize(stream)!;
    }

    [Fact]
    public async Task StartXml_queues_a_kiosk_order_and_its_progress_and_finish_are_written_back_for_the_kiosk()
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

            var queued = KioskPollerTests.Queued(kiosk.Path);
            Assert.Equal(new[] { 1, 2 }, queued.Select(p => p.PrintCount));
            Assert.All(queued, p =>
            {
                Assert.Equal(SenderType.Kiosk, p.SenderType);
                Assert.Equal("T1", p.OrderNumber);
                Assert.Equal(kiosk.Path, p.WorkingFolder);
                Assert.Equal(IndexIdPrint.LastIndex, p.IndexPrint);
                Assert.Equal(SLDPrintQuality.Quality, p.PrintQuality);
            });
            Assert.True(File.Exists(order + ".T1.processed"));

            // the print engine reports the larger group printing, then finished
            var update = typeof(MainViewData).GetMethod("UpdateRalrenoKiosk", BindingFlags.NonPublic | BindingFlags.Static)!;
            var printing = new PrinterOrderStatus(queued[1].WaitingOrderId, queued[1].SenderType, "T1", kiosk.Path, 1,
                PrinterModelEnum.D700, queued[1].WorkingFolder, 2, SuccessStatus.IsPrinting)
            { Printer = "SL-D700", PrinterLetter = "A", PagesPrinted = 1, Message = "Printing" };
            update.Invoke(null, new object[] { kiosk.Path, printing });

            var done = Assert.Single(Directory.GetFiles(kiosk.Path, "order_status.xml.*.done"));
            var status = Read<OrderStatus>(done[..^".done".Length]);
            Assert.Equal(("T1", "A: SL-D700", "Printing", 2, 1),
                (status.OrderNo, status.machineID, status.Status, status.orderNum, status.printedNum));
            Assert.False(File.Exists(Path.Combine(kiosk.Path, "report.xml")));

            update.Invoke(null, new object[] { kiosk.Path, printing with { OrderStatus = SuccessStatus.Finished, Message = "Printed" } });
            var report = Read<LogMessages>(Path.Combine(kiosk.Path, "report.xml"));
            Assert.Equal(("T1", "success", "Printed"), (report.TaskID, report.LogMessage.Type, report.LogMessage.Text));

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
