using System.IO;
using System.Threading;
using BeltaLix.Enums;
using SldControl.RalrenoKiosk;
using SLDOutput;
using XmlLibrary;

namespace SLDConnector.RalrenoKioskPoller;

/// <summary>
/// Polls the kiosk folders, one timer per folder. Each poll carries out the folder's command.xml
/// (stop, wake up, get status, restart), then hands its order files (DX100 and D700) to the kiosk
/// order import, which queues them and reports through OrderMessageNotify. A poll runs to its end
/// before the next poll of that folder is due. Failures go to the message log.
/// </summary>
public class XmlManage
{
    private const int PollMilliseconds = 2000;
    private static readonly object InstanceLock = new();
    private static XmlManage? _xmlManage;

    public readonly IXmlOrderProcessing _xmlOrderProcessing = new ProcessXmlOrder();

    /// <summary>
    /// Keyed by kiosk folder. Also the lock for _enabled and _missingFolders.
    /// </summary>
    private readonly Dictionary<string, KioskFolder> _folders = new();
    private readonly HashSet<string> _missingFolders = new();
    private bool _enabled;

    private XmlManage() { }

    public static XmlManage XmlManageInstance()
    {
        lock (InstanceLock)
        {
            return _xmlManage ??= new XmlManage();
        }
    }

    /// <summary>
    /// Index print and quality copied onto the kiosk orders queued from now on (the kiosk store's
    /// values; null when it has none).
    /// </summary>
    public void SetIndexQuality(IndexIdPrint? indexIdPrint, SLDPrintQuality? quality)
    {
        _xmlOrderProcessing.IdPrint = indexIdPrint;
        _xmlOrderProcessing.Quality = quality;
    }

    /// <summary>
    /// Polls exactly these folders: timers of folders no longer listed are dropped, new folders
    /// get one.
    /// </summary>
    public void StartTimers(List<string> folders)
    {
        lock (_folders)
        {
            foreach (var folder in _folders.Keys.Except(folders).ToList())
            {
                _folders[folder].Timer.Dispose();
                _folders.Remove(folder);
            }
            foreach (var folder in folders.Distinct().Where(p => !_folders.ContainsKey(p)))
            {
                var kioskFolder = new KioskFolder(folder);
                kioskFolder.Timer = new System.Threading.Timer(_ => Poll(kioskFolder));
                _folders.Add(folder, kioskFolder);
            }
            _enabled = true;
            foreach (var kioskFolder in _folders.Values)
            {
                kioskFolder.Timer.Change(PollMilliseconds, Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// Stops polling; a poll in progress ends on its own. With dispose the timers are released
    /// and the folders forgotten, otherwise the next StartTimers reuses them.
    /// </summary>
    public void StopTimers(bool dispose)
    {
        lock (_folders)
        {
            _enabled = false;
            foreach (var kioskFolder in _folders.Values)
            {
                kioskFolder.Timer.Change(Timeout.Infinite, Timeout.Infinite);
                if (dispose)
                    kioskFolder.Timer.Dispose();
            }
            if (dispose)
                _folders.Clear();
        }
    }

    private void Poll(KioskFolder kioskFolder)
    {
        // A restarted timer can fire while the last poll of the folder still runs (a status
        // request waits up to 45 s for the printers); that tick is skipped.
        if (Interlocked.Exchange(ref kioskFolder.Busy, 1) == 1)
            return;
        try
        {
            PollFolder(kioskFolder.Folder);
        }
        catch (Exception ex)
        {
            Report(kioskFolder.Folder, ex.Message);
        }
        finally
        {
            Interlocked.Exchange(ref kioskFolder.Busy, 0);
        }
        lock (_folders)
        {
            if (_enabled && _folders.TryGetValue(kioskFolder.Folder, out var current) && current == kioskFolder)
                kioskFolder.Timer.Change(PollMilliseconds, Timeout.Infinite);
        }
    }

    private void PollFolder(string folder)
    {
        // A missing folder (e.g. a share that is offline) is reported once until it is back.
        if (!Directory.Exists(folder))
        {
            bool first;
            lock (_folders)
            {
                first = _missingFolders.Add(folder);
            }
            if (first)
                Report(folder, "Missing or inaccessible folder");
            return;
        }
        lock (_folders)
        {
            _missingFolders.Remove(folder);
        }

        var commandFile = RalrenoSettings.CommandXmlFile(folder);
        if (File.Exists(commandFile))
        {
            RunCommand(folder, commandFile);
        }

        // After a stop command the kiosk's orders wait in its folder until a restart command.
        if (SendXmlStatus.CancellationTokenSource.IsCancellationRequested)
            return;

        TakeOrder(folder, Path.Combine(folder, RalrenoSettings._orderXmlFile), _xmlOrderProcessing.ProcessDx100Order);
        TakeOrder(folder, Path.Combine(folder, RalrenoSettings._orderD700XmlFile), _xmlOrderProcessing.ProcessD700Order);
    }

    /// <summary>
    /// The command file is read and renamed to command.xml.processed.&lt;ms&gt; before the command
    /// runs, so each command runs once.
    /// </summary>
    private void RunCommand(string folder, string commandFile)
    {
        var command = XmlCommands.ReadResetCommand(commandFile);
        switch (command)
        {
            case CommandInstruction.Stop:
                // Printing orders are cancelled by the print engine, waiting orders of this kiosk
                // by the kiosk import (they were queued with the folder of command.xml).
                SendXmlStatus.ProcessStop();
                _xmlOrderProcessing.Cancel(Path.GetDirectoryName(commandFile) ?? folder);
                SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Mivolix, $"Kiosk {folder}: stopped, orders cancelled");
                break;
            case CommandInstruction.WakeUp:
                XmlCommands.WakeUp();
                break;
            case CommandInstruction.GetStatus:
                foreach (var messageItem in SendXmlStatus.SavePrinterStatus(folder))
                {
                    SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Mivolix,
                        $"{messageItem.PrinterCode} {messageItem.PrinterName} {messageItem.Message}".Trim());
                }
                break;
            case CommandInstruction.Restart:
                // Stop cancels the shared kiosk token for good; restart gives a new one, so orders
                // are taken again.
                if (SendXmlStatus.CancellationTokenSource.IsCancellationRequested)
                    SendXmlStatus.CancellationTokenSource = new CancellationTokenSource();
                break;
            default:
                Report(folder, $"Unknown or unreadable command in {commandFile}");
                break;
        }
    }

    /// <summary>
    /// An order file still in place after the import (unreadable order, missing image, or a D700
    /// order, which the import does not rename) is renamed, so it is not read again at the next
    /// poll: &lt;file&gt;.done.processed once queued, &lt;file&gt;.error.processed on failure.
    /// </summary>
    private void TakeOrder(string folder, string orderFile, Action<string, string> process)
    {
        if (!File.Exists(orderFile))
            return;
        var result = "done";
        try
        {
            process(folder, orderFile);
        }
        catch (Exception ex)
        {
            result = "error";
            Report(folder, $"{Path.GetFileName(orderFile)}: {ex.Message}");
        }
        if (File.Exists(orderFile) && XmlCommands.ResetOrder(orderFile, result) == null)
        {
            Report(folder, $"Cannot rename {orderFile}");
        }
    }

    private static void Report(string folder, string message)
    {
        SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Error, $"Kiosk {folder}: {message}");
    }

    private sealed class KioskFolder(string folder)
    {
        public string Folder { get; } = folder;
        public System.Threading.Timer Timer { get; set; } = null!;
        public int Busy;
    }
}
