using SLDStatus.Info;
using System;
using System.Linq;
using GarveVex;
using System.IO;
using System.Threading;
using D700D800Wrapper;
using BeltaLix.PrinterMedia;
using XmlLibrary;
using XmlData;

namespace SLDOutput
{
  public static class XmlCommands
  {
    /// <summary>
    /// Update the status file move the completed file to *.done
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static bool ResetError(string? fileName, int count = 5)
    {
      if (string.IsNullOrWhiteSpace(fileName))
      {
        throw new Exception("File is not valid");
      }
      if (!File.Exists(fileName))
      {
        throw new Exception("File does not exist");
      }
      var newFile = fileName + ".done";
      if (File.Exists(newFile))
      {
        return false;
      }
      try
      {
        File.Move(fileName, newFile);
        return true;
      }
      catch (Exception ex)
      {
        // count reaches -1 before giving up, so the default of 5 allows 7 attempts about one
        // second apart.
        if (count < 0)
        {
          throw new Exception("File write error", ex);
        }
        System.Threading.Thread.Sleep(1000);
        return ResetError(fileName, --count);
      }
    }

    /// <summary>
    /// Read the command xml file and move the command to done file
    /// </summary>
    /// <returns></returns>
    public static CommandInstruction? ReadResetCommand(string commandFile)
    {
      // The file is read before it is renamed, and the rename is attempted even when reading
      // yielded no command.
      var command = ReadCommand(commandFile);
      ResetCommand(commandFile);
      return command;
    }

    public static string? ResetOrder(string? file, string orderId)
    {
      if (!File.Exists(file))
      {
        return null;
      }
      // An older processed copy for the same order is deleted first, because File.Move without
      // overwrite fails if the target exists.
      var newFile = file + "." + orderId + ".processed";
      if (File.Exists(newFile))
      {
        File.Delete(newFile);
      }

      try
      {
        File.Move(file, newFile);
        return newFile;
      }
      catch (Exception)
      {
        //do nothing
      }

      return null;
    }

    /// <summary>
    /// Wake up the printer by sending a command to the printer
    /// </summary>
    public static void WakeUp()
    {
      // A printer that fails or is cancelled is passed over, so the printers after it are still
      // woken.
      foreach (var printer in SldPrintController.OpenPrinterList)
      {
        var printername = printer.Value.Name;
        var handle = printer.Value.Handle;
        var modelEnum = printer.Value.PrinterModelEnum;
        var sldprint = PrinterManager.GetPrintController(printername);
        var prepare = new PrepareForPrint(new PrinterDetail(printername, printer.Value.RalrenoCode, handle, modelEnum));
        try
        {
          var cancelTokenSource = new System.Threading.CancellationTokenSource();
          // PreparePrint may change the controller's nozzle-check setting, so it is saved here and
          // restored afterwards.
          var nozzleCheck = sldprint.NozzleCheck; //save the nozzlecheck
          prepare.PreparePrint(nozzleCheck, cancelTokenSource.Token);
          sldprint.NozzleCheck = nozzleCheck;
        }
        catch (OperationCanceledException)
        {
          continue;
        }
        catch (Exception)
        {
         continue;
        }
      }
    }

    /// <summary>
    /// Send the command complete back to Ralreno
    /// </summary>
    /// <param name="path"></param>
    /// <param name="retry"></param>
    private static void ResetCommand(string path, int retry = 3)
    {
      try 
      {
        // The timestamp suffix keeps every processed command under its own name.
        File.Move(path, path + ".processed." + SendXmlStatus.GetTimeString());
      }
      catch (Exception)
      {
        if (retry<0)
        {
          return;
        }
        // With the default retry of 3 this gives 5 attempts only 1 ms apart.
        System.Threading.Thread.Sleep(1);
        ResetCommand(path, --retry);
      }
    }

    /// <summary>
    /// Get the command from the command xml file
    /// </summary>
    /// <param name="commandFile"></param>
    /// <returns></returns>
    private static CommandInstruction? ReadCommand(string commandFile)
    {
      // A short pause lets the writer finish the command file before it is parsed.
      Thread.Sleep(500);
      var tuple = XmlFile.ReadCommand(commandFile);
      if (tuple.Item1 != null)
      {
        return (CommandInstruction)tuple.Item1.Instruction;
      }
      return null;
    }

  }
}
