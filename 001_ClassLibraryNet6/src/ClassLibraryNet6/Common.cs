/*
 * Holds the printer, paper and order status models, plus one process-wide store of printer status.
 * PrinterStatusx and OrderStatusX raise property-change notifications so bound views can refresh.
 * CommonPrinterStatus keeps a single concurrent dictionary: ResetStatuses marks every entry stale,
 * reports then overwrite or flag entries, and GetPrinterStatusesCurrent reads back one flagged
 * entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ProtoLibrary.ImageflowServices;

namespace ClassLibraryNet6;

public class Common {
}

public class PrinterStatusCurrent {
  public bool IsUpdated { get; set; }
  /// <summary>
  /// Starts with an empty status object, so UpdatePrinterStatuses can set PrinterState without a
  /// null check; PaperStatusCurrent has no such default.
  /// </summary>
  public GPrinterStatus  PrinterStatus  { get; set; } = new GPrinterStatus();
}

public class PaperStatusCurrent {
  public GPaperStatus PaperStatus { get; set; }
  public bool IsUpdated { get; set; }
}
public class PrinterStatusx : CommunityToolkit.Mvvm.ComponentModel.ObservableObject {
  public int handle { get; set; }
  public string name { get; set; }

  public string code { get; set; }

  private string _width;
  private string _surface;
  private string _status;

  public string width
  {
    get { return _width; }
    // Assigning text equal to the current value leaves the field alone and raises no notification;
    // surface and status work the same way.
    set { 
      if (value == _width) {
        return;
      }
      _width = value;
      OnPropertyChanged(nameof(width));
    }
  }

  public string surface
  {
    get { return _surface; }
    set {
      if (value == _surface) {
        return;
      }
      _surface = value;
      OnPropertyChanged(nameof(surface));
    }
  }

  public string status
  {
    get { return _status; }
    set {
      if (value == _status) {
        return;
      }
      _status = value;
      OnPropertyChanged(nameof(status));
    }
  }
}

public class RemoteOrderX {
  public string id { get; set; }
  public string orderNumber { get; set; }
  public bool border { get; set; }
  public GPaperSurfaceType surface { get; set; }
  public int indexPrint { get; set; }
  public double widthIn { get; set; }
  public int sorted { get; set; }
  public string sender { get; set; }
  public IList<RemotePrintX> remoteprints = new List<RemotePrintX>();
  public OrderStatusX orderStatus { get; set; } = new OrderStatusX();
}

public class RemotePrintX {
  public string imageFileName;
  public byte[] imageFileBytes;
  public int quantity;
  public double heightIn;
}

public partial class OrderStatusX : CommunityToolkit.Mvvm.ComponentModel.ObservableObject {
  public string orderId { get; set; }

  /// <summary>
  /// The toolkit's source generator turns each marked field into a notifying property, for example
  /// _progress into Progress, which is why the class is partial.
  /// </summary>
  [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
  private string _progress;

  [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
  private int _printed;

  [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
  private bool _isfinished;

  [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
  private SuccessStatus _finishcode;

  [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
  private int _total;

  [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
  private Exception _exceptionError;

}

public static class CommonPrinterStatus
{ 
  /// <summary>
  /// Returns the first entry whose IsUpdated is set, or null when none is; if several are set,
  /// which one wins depends on the dictionary's enumeration order, which is not fixed.
  /// </summary>
  public static PrinterStatusCurrent GetPrinterStatusesCurrent() {
    return PrinterStatuses
        .Where(p => p.Value.IsUpdated)
        .Select(p => p.Value)
        .FirstOrDefault();
  }

  public static void AddOrUpdatePrinterStatus(string pcName, PrinterStatusCurrent printerStatusCurrent) {
    // Replaces any existing entry outright; the key here is a PC name, while UpdatePrinterStatuses
    // keys the same dictionary by printer name.
    PrinterStatuses.AddOrUpdate(pcName, printerStatusCurrent, (k, v) => printerStatusCurrent);
  }

  public static void UpdatePrinterStatuses(string printerName, long status) {
    if (!PrinterStatuses.ContainsKey(printerName)) {
      var printerStatusCurrent = new PrinterStatusCurrent() { 
        PrinterStatus = new GPrinterStatus() {
			    PrinterId = new GPrinterId() {
			      PcName = Environment.MachineName,
				    PcType = GPcType.WindowsWorkstation,
			    },
			    PrinterName = printerName
        } };
      // If another thread added the same name first, its entry is kept and this report is set on it.
      PrinterStatuses.TryAdd(printerName, printerStatusCurrent);
    }
    // The indexer cannot miss here, because the entry was just added and nothing in this class
    // removes entries.
    PrinterStatuses[printerName].IsUpdated = true;
    PrinterStatuses[printerName].PrinterStatus.PrinterState = status;
  }

  public static void ResetStatuses() {
    // Only clears flags, so GetPrinterStatusesCurrent returns null until a later report sets
    // IsUpdated again.
    foreach (var pair in PrinterStatuses) {
      pair.Value.IsUpdated = false;
    }
  }

  private static readonly ConcurrentDictionary<string, PrinterStatusCurrent> PrinterStatuses = new();
}
