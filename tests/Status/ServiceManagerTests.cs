/*
 * Runs the shared ServiceManager singleton against a fake gRPC status server and checks, pass by
 * pass, which records ManageData sends for one bar view. The fake's lists keep growing across
 * passes, so each assertion counts cumulative sends: everything on the first pass, nothing when
 * unchanged, only the changed ink, everything again after Reset, and a refused paper status that
 * is then retried.
 */
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Status;
using GarveVex;
using ProtoLibrary.ImageflowServices;
using SLDStatus;
using SLDStatus.BarChart;
using SureLabInterfaces;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

/// <summary>
/// Runs one at a time with the other tests that share the ServiceManager instance and other
/// statics.
/// </summary>
[Collection("SLDStatus")]
public class ServiceManagerTests
{
    internal static BarViewData NewBar(string name, nint handle, PrinterModelEnum model) => new()
    {
        printerStatusSelection = new PrinterStatusSelection(new PrinterStatusDetail
            { Name = name, Handle = handle, PrinterModelEnum = model, Serial = "", ModelName = "" })
    };

    [Fact]
    public async Task Changed_data_is_sent_once_and_again_after_Reset()
    {
        await using var server = await FakeStatusServer.StartAsync();
        var manager = ServiceManager.ServiceManagerInstance;
        manager.Server = FakeStatusServer.Address.ToString();
        manager.Port = server.Port.ToString();
        manager.IsEnabled = true;
        try
        {
            var bar = NewBar("StatusTestPrinter", 0x7701, PrinterModelEnum.D700);
            bar.PrinterStatus = PSM_STATUS.PSM_STATUS_ERROR;
            bar.InkStatusBlack = new InkJetStatus { Color = 4, Percent = 55, Status = (int)GInkState.Normal };
            bar.MaintTankStatus = new InkJetStatus { Percent = 30 };
            // The roll is edited in place, and renaming its surface later must reach ManageData
            // through the same bar.
            var roll = bar.GetMediaType(MediaSource.AutoSelect);
            roll.SurfaceName = "Glossy";
            roll.WidthMmx10 = 1520;
            roll.Status = 2;

            var first = await manager.ManageData(bar);

            Assert.True(first.isActive);
            Assert.NotNull(first.dateTime);
            var status = Assert.Single(server.Statuses);
            Assert.Equal("StatusTestPrinter", status.PrinterName);
            Assert.Equal((long)PrinterState.Error, status.PrinterState);
            Assert.Single(server.Settings);
            var paper = Assert.Single(server.Papers);
            // WidthMmx10 holds tenths of a millimetre, so 1520 / 10 gives 152.0.
            Assert.Equal(152.0, paper.PaperWidth);
            Assert.Equal(GPaperSource.Source1, paper.PaperSource);
            Assert.Equal(GPaperPrintState.Idle, paper.PaperState);
            var ink = Assert.Single(server.Inks);
            Assert.Equal(55, ink.Percent);
            Assert.Single(server.Maints);
            // no dispatcher is set here: the log still takes the message
            lock (MessageMonitor.Messages)
            {
                // ToString is read here as a string member of the message, not called as a method.
                Assert.Contains(MessageMonitor.Messages, m => m.ToString.Contains("Send data success True"));
            }

            // nothing changed: nothing is sent
            var second = await manager.ManageData(bar);
            Assert.True(second.isActive);
            // isActive stays true while dateTime is null, and that is how the result shows nothing
            // was sent.
            Assert.Null(second.dateTime);
            Assert.Single(server.Statuses);
            Assert.Single(server.Inks);

            // one ink level changed: only that ink goes out
            bar.InkStatusBlack = new InkJetStatus { Color = 4, Percent = 50, Status = (int)GInkState.Normal };
            await manager.ManageData(bar);
            Assert.Equal(2, server.Inks.Count);
            Assert.Single(server.Statuses);
            Assert.Single(server.Papers);

            // After Reset, every record type checked here is sent again, so each count goes to
            // two.
            manager.Reset();
            await manager.ManageData(bar);
            Assert.Equal(2, server.Settings.Count);
            Assert.Equal(2, server.Statuses.Count);
            Assert.Equal(2, server.Papers.Count);
            Assert.Equal(2, server.Maints.Count);

            // a paper status the server refuses is sent again on the next pass
            server.PapersToReject = 1;
            roll.SurfaceName = "Matte";
            await manager.ManageData(bar);
            // With PapersToReject at 1, the fake answers Success = false and records nothing,
            // leaving the count at 2 and the counter at 0. The next pass resends the unchanged
            // bar, the paper is stored this time, and the count becomes 3.
            Assert.Equal(2, server.Papers.Count);
            await manager.ManageData(bar);
            Assert.Equal(3, server.Papers.Count);
        }
        finally
        {
            // The singleton outlives this test, so its server is cleared even when an assertion
            // fails.
            manager.Server = null!;
        }
    }
}
