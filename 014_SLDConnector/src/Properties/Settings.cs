/*
 * Gives typed access to SLDConnector's user-scoped settings through ApplicationSettingsBase. Each
 * property reads and writes the indexer under its own name. When no user value is stored yet, the
 * DefaultSettingValue string is parsed into the property's type. Default is one synchronized
 * instance, so background code such as the order timer can read it while the window writes it.
 * Changed values live in memory and reach user.config only when Save is called.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace SLDConnector.Properties;

/// <summary>
/// The user settings of SLDConnector, kept in user.config. DisabledPrinters starts as an empty list.
/// </summary>
public sealed class Settings : ApplicationSettingsBase
{
    /// <summary>
    /// Synchronized marks this same instance as synchronized and returns it, which is why the cast
    /// back to Settings holds.
    /// </summary>
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string LastBackup
    {
        // The key must equal the property name, because ApplicationSettingsBase registers each
        // setting under its property's name; nameof keeps the two in step if the property is
        // renamed.
        get => (string)this[nameof(LastBackup)];
        set => this[nameof(LastBackup)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool EnableRalrenoKiosk
    {
        get => (bool)this[nameof(EnableRalrenoKiosk)];
        set => this[nameof(EnableRalrenoKiosk)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool AllowPrinterSelect
    {
        get => (bool)this[nameof(AllowPrinterSelect)];
        set => this[nameof(AllowPrinterSelect)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public int IndexPrint
    {
        // OrderTimerManage reads this and casts it to IndexIdPrint on every tick, so a change
        // takes effect with the next order it prints.
        get => (int)this[nameof(IndexPrint)];
        set => this[nameof(IndexPrint)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool StartServer
    {
        get => (bool)this[nameof(StartServer)];
        set => this[nameof(StartServer)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("9941")]
    public string ServerPort
    {
        // Ports are kept as strings, so a value that is not a number is stored exactly as written.
        get => (string)this[nameof(ServerPort)];
        set => this[nameof(ServerPort)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("50051")]
    public string ImageflowPort
    {
        get => (string)this[nameof(ImageflowPort)];
        set => this[nameof(ImageflowPort)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool EnableRemoteOrders
    {
        get => (bool)this[nameof(EnableRemoteOrders)];
        set => this[nameof(EnableRemoteOrders)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("localhost")]
    public string ImageflowServer
    {
        get => (string)this[nameof(ImageflowServer)];
        set => this[nameof(ImageflowServer)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string LogoFile
    {
        get => (string)this[nameof(LogoFile)];
        set => this[nameof(LogoFile)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool NozzleCheck
    {
        get => (bool)this[nameof(NozzleCheck)];
        set => this[nameof(NozzleCheck)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool IsMetric
    {
        get => (bool)this[nameof(IsMetric)];
        set => this[nameof(IsMetric)] = value;
    }

    /// <summary>
    /// BeltaLix.Enums.SLDPrintQuality; 2 is Standard.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("2")]
    public int SLDPrintQuality
    {
        get => (int)this[nameof(SLDPrintQuality)];
        set => this[nameof(SLDPrintQuality)] = value;
    }

    /// <summary>
    /// The default is an XML-serialized empty string array, which the settings provider
    /// deserializes into an empty StringCollection rather than null on first run.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
    public StringCollection DisabledPrinters
    {
        get => (StringCollection)this[nameof(DisabledPrinters)];
        set => this[nameof(DisabledPrinters)] = value;
    }

    /// <summary>
    /// The main window's placement as XML (WindowPlacement); empty until the window first closes.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string MainWindowPlacement
    {
        get => (string)this[nameof(MainWindowPlacement)];
        set => this[nameof(MainWindowPlacement)] = value;
    }
}
