using Poller;

namespace HotFolderSettings;

/// <summary>
/// What the hot folder's job folders are sorted by before they are handed over.
/// </summary>
public enum HotfolderSortMode
{
    ModifiedDateTime
}

public enum HotfolderSortOrder
{
    Ascending
}

public class HotfolderSort
{
    public HotfolderSortMode SortMode { get; set; }
    public HotfolderSortOrder SortOrder { get; set; }
}

/// <summary>
/// Job folders of the hot folder that are ready (their size settled and no file locked), in the
/// sort order asked for. DeleteFolder says whether their files are deleted once processed.
/// </summary>
public class HotFolderJobs : EventArgs
{
    public HotFolderJobs(Guid sourceId, string folder, IList<string> jobFolders, bool deleteFolder)
    {
        SourceId = sourceId;
        Folder = folder;
        JobFolders = jobFolders;
        DeleteFolder = deleteFolder;
    }

    public Guid SourceId { get; }
    public string Folder { get; }
    public IList<string> JobFolders { get; }
    public bool DeleteFolder { get; }
}

/// <summary>
/// Polls one hot folder with a FilePoller: each subfolder holding files is a job folder. AlertOrders
/// is raised with null while files are still arriving and with the ready job folders once they
/// settle.
/// </summary>
public class HotFolder
{
    private readonly HotfolderSort _hotfolderSort;
    private FilePoller? _filePoller;

    public HotFolder(HotfolderSort hotfolderSort, bool deleteFolder)
    {
        _hotfolderSort = hotfolderSort;
        DeleteFolder = deleteFolder;
    }

    public event EventHandler<HotFolderJobs?>? AlertOrders;

    /// <summary>
    /// Read at each hand-over, so a change applies to the next jobs.
    /// </summary>
    public bool DeleteFolder { get; set; }

    /// <summary>
    /// Starts polling folder every seconds (at least 5). A poller already running is stopped first,
    /// so starting again only moves the poll to the new folder.
    /// </summary>
    public void StartPoller(Guid id, string folder, int seconds)
    {
        StopPoller();

        // Top-level subfolders only: each is one job folder, its own subfolders count with it.
        _filePoller = new FilePoller(id, folder, "*", false, false, false, seconds);
        _filePoller.fileNotify += FilePoller_fileNotify;
        _filePoller.fileRequest += FilePoller_fileRequest;
        _filePoller.StartWatch(true);
    }

    public void StopPoller()
    {
        if (_filePoller == null)
            return;

        _filePoller.fileNotify -= FilePoller_fileNotify;
        _filePoller.fileRequest -= FilePoller_fileRequest;
        _filePoller.Dispose();
        _filePoller = null;
    }

    private void FilePoller_fileNotify(object sender, PollerSettings.FileEventArgs fileArgs)
    {
        AlertOrders?.Invoke(this, null);
    }

    private void FilePoller_fileRequest(object sender, PollerSettings.FileEventArgs printJob)
    {
        AlertOrders?.Invoke(this,
            new HotFolderJobs(printJob.SourceMinilabId, printJob.Folder, Sort(printJob.FolderNames), DeleteFolder));
    }

    private IList<string> Sort(IEnumerable<string> folderNames)
    {
        // ModifiedDateTime is the only sort mode: the folder whose content changed first comes first.
        var sorted = folderNames.OrderBy(Directory.GetLastWriteTime).ToList();
        if (_hotfolderSort.SortOrder != HotfolderSortOrder.Ascending)
            sorted.Reverse();
        return sorted;
    }
}
