/*
 * Writes XML and text files that hand printer, order, error and report status to another program
 * through folders whose paths come from the settings class. Most files get a unique name by
 * appending a millisecond count. Each is followed by a marker file of the same name plus ".done"
 * holding "1", written only after the data file. Report files use a fixed name instead and wait
 * for the previous one to go away. Locks keep order-status writes and report writes within this
 * process one at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using XmlLibrary;
using SLDStatus;
using BeltaLix.Message;
using BeltaLix.Status;

namespace SLDOutput
{
  /// <summary>
  /// Argument bundle for SendXmlStatus.SaveOrderStatus; Message, or an empty string when it is
  /// null, is what gets written as the order's status text.
  /// </summary>
  public class SaveOrderStatus
  {
    public string Machine;

    public string OrderNumber;

    public int Total;

    public int Printed;

    public string Status;

    public string Message;
  }
    
  public static class SendXmlStatus
  {
    /// <summary>
    /// Longest time TimeOutStatus keeps polling for a printer that is not offline.
    /// </summary>
    private const int timeoutSecs = 45;
    private static readonly object FileLock = new object();
    private static readonly object ReprtLock = new object();
    /// <summary>
    /// Cancelled by ProcessStop; nothing in this class creates a new source, so once cancelled it
    /// stays cancelled.
    /// </summary>
    public static System.Threading.CancellationTokenSource CancellationTokenSource = new System.Threading.CancellationTokenSource();

    /// <summary>
    /// Update the printer status file for ralreno
    /// </summary>
    /// <param name="path"></param>
    public static IList<MessageItem> SavePrinterStatus(string? path, string code = "1")
    {
      // Waits up to 45 seconds for a printer that is not Offline; after that, the last list is
      // written even if every printer in it is offline.
      var printerStatusList = TimeOutStatus();
      if (!printerStatusList.Printers.Any())
      {
        return new List<MessageItem>{new MessageItem {Message = "No printers"}};
      }
      var filename = TimeFileName(RalrenoSettings.PrinterStatusXmlFile(path));
      SaveStatus(filename, printerStatusList);
      // The ".done" marker is written only after the XML file.
      SaveStatus(filename + ".done", "1");
      var messageItems = new List<MessageItem>();
      foreach (var p in printerStatusList.Printers)
      {
        ConnectPrintStatic.AddJobCode(p.ID, p.PrinterName);
        messageItems.Add(new MessageItem { PrinterName = p.PrinterName, PrinterCode = p.ID, Message = p.Status });
      }
      return messageItems;
    }

    private static PrinterStatusList TimeOutStatus()
    {
      var to = DateTime.Now.AddSeconds(timeoutSecs);
      PrinterStatusList printerStatusList;
      do
      {
        printerStatusList = ConnectPrintStatic.PrintersStatus();
        // One printer not reporting Offline ends the wait. Polls run every 2 seconds, so a fully
        // offline list is polled about 23 times before the 45 seconds run out.
        if (printerStatusList.Printers.Any(p => p.Status != "Offline"))
        {
          break;
        }
        System.Threading.Thread.Sleep(2000);
      } while (DateTime.Now < to);
      return printerStatusList;
    }

    public static void ProcessStop()
    {
      ConnectPrintStatic.Cancel();
      // A source's own token always reports CanBeCanceled, so this cancels the shared source.
      if (CancellationTokenSource.Token.CanBeCanceled)
      {
        CancellationTokenSource.Cancel();
      }
    }

    public static void SaveOrderStatus(string? path, SaveOrderStatus orderStatus)
    {
      SaveOrderStatus(path, orderStatus.Machine, orderStatus.OrderNumber, orderStatus.Total, orderStatus.Printed,
        orderStatus.Message??"");
    }

    public static void SaveReport(string? folder, FinishType type, string? taskId, string? text, string errorCode)
    {
      lock (ReprtLock)
      {
        // The report file has a fixed name, so a new report waits for the previous file to be
        // removed.
        string filename = RalrenoSettings.ReportXmlFile(folder) ?? "";
        var to = DateTime.Now.AddSeconds(10);
        // Waits in 1-second steps for up to about 10 seconds; a file still there after that is
        // deleted and overwritten.
        while (System.IO.File.Exists(filename))
        {
          System.Threading.Thread.Sleep(1000);
          if (DateTime.Now > to)
          {
            break;
          }
        }
        if (System.IO.File.Exists(filename))
        {
          System.IO.File.Delete(filename);
        }
        SaveStatus(filename, GetLogMessage(type, taskId, text, errorCode), false);
      }
    }

    public static void SaveReportText(string folder, string text)
    {
      var filename = RalrenoSettings.ReportXmlFile(folder) ?? "";
      var sw = new System.Diagnostics.Stopwatch();
      sw.Start();
      // Same hand-off as SaveReport but without the lock, with a 15-second wait, and writing plain
      // text instead of XML.
      while (System.IO.File.Exists(filename))
      {
        System.Threading.Thread.Sleep(1000);
        if (sw.ElapsedMilliseconds > 15000)
        {
          if (!System.IO.File.Exists(filename))
          {
            break;
          }
          System.IO.File.Delete(filename);
          break;
        }
      }
      sw.Stop();
      SaveStatus(filename, text);
    }

    public static void SaveError(string? path, Error error)
    {
      try
      {
        var filename = TimeFileName(RalrenoSettings.ErrorXmlFile(path));
        // Any failure, including a bad path, is swallowed, and the caller gets no sign of it.
        SaveStatus(filename, error);
        SaveStatus(filename + ".done", "1");
      }
      catch (Exception)
      {
        //ignore
      }
    }

    /// <summary>
    /// Save the order status file for ralreno 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="machine"></param>
    /// <param name="orderNumber"></param>
    /// <param name="total"></param>
    /// <param name="printed"></param>
    /// <param name="status"></param>
    private static void SaveOrderStatus(string? path, string machine, string orderNumber, int total, int printed,
      string status)
    {
      // The lock keeps two order updates in this process from picking the same timestamped name
      // before either file exists.
      lock (FileLock)
      {
        var filename = TimeFileName(RalrenoSettings.StatusXmlFile(path));
        SaveStatus(filename, GetOrderStatus(machine, orderNumber, total, printed, status));
        SaveStatus(filename + ".done", "1");
      }
    }

    /// <summary>
    /// Appends the current millisecond count, as in "status.xml.&lt;ms&gt;", and loops while that
    /// name exists, so a clash within one millisecond waits for the clock to move on.
    /// </summary>
    private static string TimeFileName(string? statusFileName)
    {
      string filename;
      do
      {
        var time = GetTimeString();
        filename = statusFileName + "." + time;
      } while (System.IO.File.Exists(filename));
      return filename;
    }

    public static string GetTimeString()
    {
      // Milliseconds elapsed in local time since the fixed epoch in the code, as a decimal string;
      // also used to name processed command files.
      long ts = (long)(DateTime.Now - new DateTime(2000, 1, 1)).TotalMilliseconds;
      return $"{ts}";
    }

    private static string GetDateTimeString() 
    {
      var time = DateTime.Now;
      return $"{time:yyyy-MM-dd}_{time:HH}h{time:mm}m{time:ss}s";
    }

    /// <summary>
    /// Save the command xml from Ralreno3D
    /// </summary>
    /// <param name="path"></param>
    /// <param name="commandInstruction"></param>
    public static void SaveCommand(string? path, XmlLibrary.CommandInstruction commandInstruction)
    {
      var command = new Command();
      command.Instruction = (int)commandInstruction;
      SaveStatus(RalrenoSettings.CommandXmlFile(path) ?? "", command);
    }

    /// <summary>
    /// Order Status xml for Ralreno 3D
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="orderNumber"></param>
    /// <param name="total"></param>
    /// <param name="printed"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    private static OrderStatus GetOrderStatus(string? machine, string orderNumber, int total, int printed, string status = "Printing")
    {
      var order = new OrderStatus();
      order.OrderNo = orderNumber;
      order.Status = status;
      order.machineID = machine;
      // A total of 0 or less leaves orderNum and printedNum at their defaults.
      if (total > 0)
      {
        order.orderNum = total;
        order.printedNum = printed;
      }
      return order;
    }

    private static ErrorStatus GetErrorStatus()
    {
      return new ErrorStatus()
      {
        ErrorLevel = "Error", ErrorNo = 2, MachineID = "A", ErrorString1 = "There is an error",
        ErrorString2 = "There is an error", ErrorString3 = "There is an error", WarningCode = "Warning", Recovery = 1
      };
    }

    private static LogMessages GetLogMessage(FinishType type, string taskId, string text, string errorCode)
    {
      var logMessages = new LogMessages { TaskID = taskId }; 
      var logMessage = new LogMessage {Type = type.ToString(), FujiErrorCode=errorCode, Text = text};
      logMessages.LogMessage = logMessage;

      return logMessages;
    }

    private static void SaveStatus(string fileName, object status, bool noheader = false)
    {
      if (noheader)
      {
        XmlData.XmlFile.SaveNoHeader(status, fileName);
      }
      else
      {
        XmlData.XmlFile.Save(status, fileName);
      }
    }

    private static bool SaveStatus(string fileName, string txt)
    {
      try
      {
        // Returns false on any write failure instead of throwing.
        System.IO.File.WriteAllText(fileName, txt);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    private static Error GetError()
    {
      return new Error{ErrorLevel = "1", ErrorNo = "1", MachineID = "A", Recovery = "Help", WarningCode = "warning"};
    }
  }
}
