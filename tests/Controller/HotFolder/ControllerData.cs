namespace Tests;

/// <summary>
/// Points 017's database (DataDirectory) and hot-folder setting at a test folder, and back again.
/// </summary>
public sealed class ControllerData : IDisposable
{
    private readonly object? _dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory");
    private readonly string _hotFolder = SLDController.Properties.Settings.Default.HotFolderFolder;

    public ControllerData(string folder)
    {
        AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        SLDController.Properties.Settings.Default.HotFolderFolder = folder;
    }

    public void Dispose()
    {
        AppDomain.CurrentDomain.SetData("DataDirectory", _dataDirectory);
        SLDController.Properties.Settings.Default.HotFolderFolder = _hotFolder;
    }
}

/// <summary>
/// Runs an async void command handler to its end and returns the exceptions it raised.
/// </summary>
public sealed class AsyncVoidContext : SynchronizationContext
{
    private readonly List<Exception> _errors = new();
    private readonly TaskCompletionSource _done = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private int _operations;

    public static async Task<List<Exception>> RunAsync(Action action)
    {
        var context = new AsyncVoidContext();
        var previous = Current;
        SetSynchronizationContext(context);
        try { action(); }
        finally { SetSynchronizationContext(previous); }
        await context._done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        return context._errors;
    }

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted()
    {
        if (Interlocked.Decrement(ref _operations) == 0) _done.TrySetResult();
    }

    // Continuations and the handler's own exception run here at once, before it reports completion.
    public override void Post(SendOrPostCallback callback, object? state)
    {
        var previous = Current;
        SetSynchronizationContext(this);
        try { callback(state); }
        catch (Exception ex) { lock (_errors) _errors.Add(ex); }
        finally { SetSynchronizationContext(previous); }
    }
}
