/*
 * Tests FilePoller on its own, once with a real folder holding one job subfolder and an
 * OrdersProcessed folder, and once with a path that does not exist. Results arrive through the
 * poller's events, so each test completes a TaskCompletionSource from the first event and waits on
 * it with a timeout.
 */
using Poller;

namespace Tests;

public class FilePollerTests
{
    [Fact]
    public void ReportsSettledJobFolderAndSkipsProcessedOnes()
    {
        using var temp = new TempFolder();
        temp.File("job1/a.jpg", "image");
        temp.File(FolderNames.OrdersProcessed + "/old.jpg", "old");
        var ready = new TaskCompletionSource<PollerSettings.FileEventArgs>();
        var minilab = Guid.NewGuid();
        using var poller = new FilePoller(minilab, temp.Path, "*", false, false, false, 1);
        poller.fileRequest += (_, job) => ready.TrySetResult(job);
        poller.StartWatch(true);

        // Only job1 is reported: the OrdersProcessed folder is skipped, and the event carries the
        // minilab id given to the constructor.
        Assert.True(ready.Task.Wait(TimeSpan.FromSeconds(30)));
        Assert.Equal(minilab, ready.Task.Result.SourceMinilabId);
        Assert.Equal(Path.Combine(temp.Path, "job1"), Assert.Single(ready.Task.Result.FolderNames));
    }

    [Fact]
    public void MissingFolderIsReported()
    {
        var error = new TaskCompletionSource<string>();
        // A new Guid in the path keeps the folder from existing.
        using var poller = new FilePoller(Guid.NewGuid(), "/nonexistent/" + Guid.NewGuid(), "*", false, false, false, 1);
        poller.errorNotify += (_, message) => error.TrySetResult(message);
        poller.StartWatch(true);

        Assert.True(error.Task.Wait(TimeSpan.FromSeconds(20)));
        Assert.StartsWith("Missing or inaccessible folder", error.Task.Result);
    }
}
