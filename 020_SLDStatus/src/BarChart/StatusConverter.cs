using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace SLDStatus.BarChart;

public static class StatusConverter
{
    /// <summary>
    /// The printer status as the text sent with the paper status of a printer.
    /// </summary>
    public static string PrinterStatusConversion(PSM_STATUS printerStatus)
    {
        return printerStatus switch
        {
            PSM_STATUS.PSM_STATUS_STANDBY => "Standby",
            PSM_STATUS.PSM_STATUS_PRINTING => "Printing",
            PSM_STATUS.PSM_STATUS_ERROR => "Error",
            PSM_STATUS.PSM_STATUS_OPERATING => "Operating",
            PSM_STATUS.PSM_STATUS_SLEEP => "Sleeping",
            PSM_STATUS.PSM_STATUS_OFFLINE => "Offline",
            PSM_STATUS.PSM_STATUS_BUSY => "Busy",
            PSM_STATUS.PSM_STATUS_FIRMUPDATE => "Firmware update",
            _ => "Unknown"
        };
    }
}
