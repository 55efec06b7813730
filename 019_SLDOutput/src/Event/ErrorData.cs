/*
 * Holds one error dialog's content and exposes it to a WPF view. ErrorData is a plain record that
 * ErrorCode.GetErrorMessageIni fills. ErrorViewData wraps the current event, loads that event's
 * ErrorData on first read and keeps it. It also derives button and auto-recovery visibility and
 * the reset flag from it. Setting NotifyEvent clears the loaded data and raises change
 * notification, so bound properties read the new event.
 */
using System;
using System.Resources;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using BeltaLix.Data;

namespace SLDOutput.Event
{
  public class ErrorData
  {
    public string? ErrorID { get; set; }
    public string? Message1 { get; set; }
    public string? Message2 { get; set; }
    public string? Message3 { get; set; }
    /// <summary>
    /// Read as a count: Button2Visible shows the second button only when this is above 1.
    /// </summary>
    public int NumberOfButton { get; set; }
    public string? ButtonString1 { get; set; }
    public string? ButtonString2 { get; set; }
    public string? ButtonString3 { get; set; }
    public string? ButtonString4 { get; set; }
    /// <summary>
    /// If this value is 1, UI should automatically close after a clicking button ( Button1/2/3/4 )
    /// </summary>
    public int AutoRecovery { get; set; }

    /// <summary>
    /// If this value is 1, UI should be shown as usual, but printer driver should execute auto recovery
    /// </summary>
    public int AutoRecoveryForDriver { get; set; }
    
    public string Comment { get; set; }
  }
  
    public sealed class ErrorViewData : ObservableObject
    {
        private EventArg _notifyEvent;
        private string _printerName;
        private ErrorData _errorData;
        private PrinterModelEnum _modelEnum;

        public EventArg NotifyEvent
        {
            get => _notifyEvent;
            set
            {
                if (Equals(value, _notifyEvent))
                {
                    return;
                }
                _notifyEvent = value;
                // The printer name comes from each new event, so value must not be null here.
                PrinterName = value.PrinterName;
                // The text of the previous event is dropped, so the new event's text is loaded.
                _errorData = null;
                OnPropertyChanged(nameof(ErrorData));
            }
        }

        public ErrorData ErrorData
        {
            get
            {
                // With no event yet, an empty ErrorData is returned and not kept, so the real
                // lookup runs once an event arrives.
                if (NotifyEvent == null)
                {
                    return new ErrorData();
                }

                if (_errorData == null)
                {
                    try
                    {
                        // The lookup parses the error table from disk, which is why its result is
                        // kept until NotifyEvent changes.
                        _errorData = ErrorCode.GetErrorMessageIni(NotifyEvent.Eventinfo.ModelEnum, NotifyEvent.Eventinfo.EventCode, NotifyEvent.Eventinfo.EventParameter);
                    }
                    catch (Exception)
                    {
                        // A failed lookup is not kept, so the next read tries again; the fallback
                        // shows "Unknown error" on the first button.
                        return new ErrorData{ButtonString1=$"Unknown error", ErrorID = "unknown" };
                    }
                    // The empty property name refreshes every binding, so values read before
                    // loading, such as Button2Visible, are read again; ErrorData is now kept, so
                    // this runs once per event.
                    OnPropertyChanged(string.Empty);
                }
                return _errorData;
            }
        }

        public Visibility AutoRecoverVisible
        {
            get
            {
                // Any positive AutoRecovery shows the element; Hidden keeps its layout space,
                // unlike Collapsed.
                if (ErrorData.AutoRecovery > 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public EventFlag ResetRequired
        {
            get
            {
                if (NotifyEvent == null)
                {
                    // With no event, a reset is reported as required.
                    return EventFlag.Yes;
                }
                return NotifyEvent.Eventinfo.IsResetRequired;
            }
        }

        public PrinterModelEnum ModelEnum
        {
            get => _modelEnum;
            set
            {
                if(value == _modelEnum) return;
                _modelEnum = value;
                OnPropertyChanged();
            }
        }

        public string PrinterName
        {
            get => _printerName;
            set
            {
                if (value == _printerName)
                {
                    return;
                }
                _printerName = value; 
                OnPropertyChanged();
            }
        }

        public Visibility Button2Visible
        {
            get
            {
                if (ErrorData.NumberOfButton > 1)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }
  }
}
