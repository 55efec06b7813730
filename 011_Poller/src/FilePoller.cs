/*
 * Polls one folder on a timer and reports when its matching content has stopped changing and its
 * files can be opened exclusively. Each tick stops the timer, runs GetFiles and restarts it, so
 * polls do not overlap and each interval counts from the end of the previous poll. GetFiles can
 * first move top-level JPEG files into per-image subfolders. It then sums the byte size of
 * matching folders through GetTopFolders, AddFolder and GetFileLength, and compares that sum with
 * the one kept from the previous poll. A changed sum raises fileNotify, while an equal sum with no
 * locked files raises fileRequest with the collected folder names.
 */
using System.Timers;

namespace Poller
{
    public class FilePoller : IDisposable
    {
        private readonly Guid _minilabId;
        private readonly string _folder, _filter;

        private readonly System.Timers.Timer timer;
        private readonly bool _moveImages;
        private readonly System.IO.SearchOption _includeSubDirs;
        private readonly bool _isFile;
        /// <summary>
        /// Full paths of folders that had content in the current poll, each held once. The list is
        /// cleared at the start of each poll and again after a request is raised.
        /// </summary>
        private readonly List<string> _folders = new();
        /// <summary>
        /// Byte total from the previous poll. Zero means no total is waiting to settle, so after a
        /// request the content must be seen twice more before another request.
        /// </summary>
        private long _lastFileLength = 0;
        /// <summary>
        /// Interval in milliseconds, as converted by PollTime.
        /// </summary>
        private double _pollTime = 0;

        public FilePoller(Guid minilabId, string folder, string filter, bool includeSubDirs, bool isFile, bool moveImages, double seconds2Wait)
        {
            // The timer does not exist yet here, so this only stores the value; the assignment
            // after the timer is created is the one that sets its interval.
            this.PollTime = seconds2Wait;

            _minilabId = minilabId;
            _moveImages = moveImages;
            if (includeSubDirs)
            {
                _includeSubDirs = SearchOption.AllDirectories;
            }
            else
            {
                _includeSubDirs = SearchOption.TopDirectoryOnly;
            }

            _isFile = isFile;
            _folder = folder;
            _filter = filter;

            timer = new System.Timers.Timer();

            PollTime = seconds2Wait;
            timer.AutoReset = true;

            // Hook up the Elapsed event for the timer. 

            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }

        private double PollTime
        {
            get { return _pollTime; }
            set
            {
                // Seconds are clamped to at least five and converted to milliseconds: 2 becomes
                // 5000 and 12 becomes 12000.
                if (value < 5.0) { value = 5.0; }
                _pollTime = value * 1000;
                if (timer != null)
                {
                    timer.Interval = _pollTime;
                }
            }
        }

        public void StartWatch(bool isStart)
        {
            if (timer == null) return;
            if (isStart)
            {
                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// In file mode each matching file contributes its directory, so a directory holding three
        /// matching files adds its size three times to the total; in folder mode the matching
        /// directories are used. Hidden folders and those named in FolderNames are skipped.
        /// </summary>
        private long GetTopFolders(DirectoryInfo folder, string searchPattern)
        {
            long total = 0;
            var folders = _isFile ? folder.EnumerateFiles(searchPattern, _includeSubDirs).Select(p => p.Directory) : folder.EnumerateDirectories(searchPattern, _includeSubDirs);
            foreach (var dir in folders)
            {
                if (dir == null) { continue; }
                if (dir.Attributes.HasFlag(FileAttributes.Hidden)) { continue; }
                if (FolderNames.OrdersProcessed.Equals(dir.Name, StringComparison.OrdinalIgnoreCase)) { continue; }
                if (FolderNames.JobsPrinting.Equals(dir.Name, StringComparison.OrdinalIgnoreCase)) { continue; }
                total += AddFolder(dir, searchPattern);
            }            
            return total;
        }

        /// <summary>
        /// Returns the folder's size and records its path once. An empty folder adds nothing and is
        /// not recorded.
        /// </summary>
        private long AddFolder(DirectoryInfo dir, string searchPattern)
        {
            var length = GetFileLength(dir, searchPattern);
            if (length == 0) { return 0; }
            if (_folders.Contains(dir.FullName)) { return length; }

            _folders.Add(dir.FullName);
            return length;
        }

        private IList<string> SplitFolders(string folder) { return folder.Split(','); }

        /// <summary>
        /// Sums the files directly in dir plus the files directly in every descendant folder whose
        /// name matches searchPattern. For example, 100 and 200 bytes at the top and 50 in a
        /// matching child give 350, while files in non-matching children are not counted.
        /// </summary>
        private long GetFileLength(DirectoryInfo dir, string searchPattern)
        {
            var total = dir.EnumerateFiles("*.*").Sum(p => p.Length);
            foreach (var dir1 in dir.EnumerateDirectories(searchPattern, SearchOption.AllDirectories))
            {
                total += dir1.EnumerateFiles("*.*").Sum(p => p.Length);
            }
            return total;
        }

        /// <summary>
        /// Moves each top-level image to _folder\images_\&lt;name&gt;\&lt;name&gt;, so a.jpg ends
        /// up at images_\a.jpg\a.jpg. A file that fails to move is left in place for a later poll.
        /// </summary>
        private void MoveTopImages()
        {
            WaitForUnlockedFiles(_folder);
            var files = Directory.EnumerateFiles(_folder, ImageFiles, SearchOption.TopDirectoryOnly).ToList();
            if (!files.Any()) { return; }
            var subFolder = CreateImageFolder(_folder, "images_");
            foreach (var fileName in files)
            {
                var jpegFile = Path.GetFileName(fileName);
                var destFolder = Path.Combine(CreateImageFolder(subFolder, jpegFile), jpegFile);
                try
                {
                    File.Move(fileName, destFolder);
                }
                catch (Exception) { continue; }
            }
        }

        /// <summary>
        /// Creates the folder only when it is missing and returns its path in both cases.
        /// </summary>
        private string CreateImageFolder(string folder, string subFolder)
        {
            var folderName = Path.Combine(folder, subFolder);
            if (!Directory.Exists(folderName)) { Directory.CreateDirectory(folderName); }
            return folderName;
        }

        private string ImageFiles { get; set; } = "*.jpg";

        private void GetFiles()
        {
            var folder = new DirectoryInfo(_folder);
            if (!folder.Exists)
            {
                errorNotify?.Invoke(this, $"Missing or inaccessible folder: " + folder.Name);
                return;
            }
            // This runs outside the try below, so an IO error while moving images skips the error
            // event and propagates to timer_Elapsed.
            if (_moveImages) { MoveTopImages(); }
            // Reset each poll so a ready result or a folder gone since an earlier poll is never reused.
            _fileEventArgs = null;
            _folders.Clear();
            long total;
            try
            {
                total = GetTopFolders(new DirectoryInfo(_folder), _filter);
            }
            catch (Exception ex)
            {
                errorNotify?.Invoke(this, $"Folder access error: {ex.Message}");
                return;
            }
            // When nothing is found, the previous total stays untouched and no event is raised.
            if (total <= 0) { return; }
            //stop while _lastFileLength changes.
            if (total == _lastFileLength)
            {
                // Two polls in a row with the same total count as settled. The request still waits
                // until every file directly inside each recorded folder opens exclusively, and
                // otherwise the poll pauses a second and tries again on the next tick.
                if (WaitForUnlockedFiles(_folders))
                {
                    _fileEventArgs = new PollerSettings.FileEventArgs(_minilabId, _folder);
                    _fileEventArgs.Folder = _folder;
                    foreach (var folderName in _folders)
                    {
                        _fileEventArgs.FolderNames.Add(folderName);
                    }
                    AddFiles(_fileEventArgs);
                    // Resetting means the same content, if it is still present, is treated as a
                    // change on the next poll instead of being requested again at once.
                    _lastFileLength = 0;
                    _folders.Clear();
                }
                else
                {
                    //wait 1 second
                    Thread.Sleep(1000);
                }
                return;
            }
            // A changed total notifies listeners that content is still arriving, with no folder
            // names. The total is kept first, so a listener that throws cannot stop it settling.
            _lastFileLength = total;
            AddFiles(null);
        }

        /// <summary>
        /// Tries to open each file directly inside each folder for read-write with no sharing. The
        /// first file that fails to open, for any reason, ends the check with false.
        /// </summary>
        private bool WaitForUnlockedFiles(IList<string> folderNames)
        {
            foreach (var folderName in folderNames)
            {
                foreach (var fileName in Directory.EnumerateFiles(folderName))
                {
                    try
                    {
                        using var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                        continue;
                    }
                    catch (System.IO.IOException) { }
                    catch (System.Exception) { }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same exclusive-open check on one folder's top level, skipping .bat files.
        /// </summary>
        private bool WaitForUnlockedFiles(string folderName)
        {
            foreach (var fileName in Directory.EnumerateFiles(folderName, "*.*", SearchOption.TopDirectoryOnly))
            {
                if (Path.GetExtension(fileName).ToLower() == ".bat") { continue; } //allow bat copy file
                try
                {
                    using var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    continue;
                }
                catch (System.IO.IOException) { }
                catch (System.Exception) { }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Arguments of the latest request; reset at the start of every poll.
        /// </summary>
        private PollerSettings.FileEventArgs _fileEventArgs;

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow poll, including the one-second pause on locked files,
            // from overlapping the next tick.
            timer.Stop();
            try
            {
                GetFiles();
            }
            finally
            {
                // Restarted even when the poll or a listener threw, so one error does not end polling.
                timer.Start();
            }
        }

        /// <summary>
        /// Raised with the folder names once the total has settled and every file is unlocked.
        /// </summary>
        public event PollerSettings.FileRequest fileRequest;

        /// <summary>
        /// Raised with an empty FolderNames bag each time the total changes.
        /// </summary>
        public event PollerSettings.FileNotify fileNotify;

        /// <summary>
        /// Raised with a message when the folder is missing or the size scan throws.
        /// </summary>
        public event PollerSettings.ErrorNotify errorNotify;

        private void AddFiles(PollerSettings.FileEventArgs fileEventArgs)
        {
            // A null argument marks a change notification, so fresh arguments without folder names
            // are sent to fileNotify.
            if (fileEventArgs == null) { fileNotify?.Invoke(this, new PollerSettings.FileEventArgs(_minilabId, _folder)); return; }
            fileRequest?.Invoke(this, fileEventArgs);
        }

        /// <summary>
        /// Exceptions from stopping or releasing the timer are swallowed, so Dispose does not
        /// throw.
        /// </summary>
        public void Dispose()
        {
            try
            {
                timer.Stop();
                timer.Close();
                timer.Dispose();
            }
            catch (System.Exception) { }
        }
    }
}
