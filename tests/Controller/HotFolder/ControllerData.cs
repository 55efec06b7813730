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

