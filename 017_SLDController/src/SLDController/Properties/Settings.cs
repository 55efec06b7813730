using System.Configuration;

namespace SLDController.Properties;

/// <summary>
/// The user settings of SLDController, kept per user by the local settings provider. Settings
/// backup and restore go through Properties and the indexer, so every setting here round-trips.
/// </summary>
public sealed class Settings : ApplicationSettingsBase
{
    private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

    public static Settings Default => defaultInstance;

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool AllowPrinterSelect
    {
        get => (bool)this[nameof(AllowPrinterSelect)];
        set => this[nameof(AllowPrinterSelect)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool ArchiveOrders
    {
        get => (bool)this[nameof(ArchiveOrders)];
        set => this[nameof(ArchiveOrders)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public double Border
    {
        get => (double)this[nameof(Border)];
        set => this[nameof(Border)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public double NoBorder
    {
        get => (double)this[nameof(NoBorder)];
        set => this[nameof(NoBorder)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool EnableHotFolder
    {
        get => (bool)this[nameof(EnableHotFolder)];
        set => this[nameof(EnableHotFolder)] = value;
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
    public bool EnableRemoteOrders
    {
        get => (bool)this[nameof(EnableRemoteOrders)];
        set => this[nameof(EnableRemoteOrders)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool HotFolderDelete
    {
        get => (bool)this[nameof(HotFolderDelete)];
        set => this[nameof(HotFolderDelete)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string HotFolderFolder
    {
        get => (string)this[nameof(HotFolderFolder)];
        set => this[nameof(HotFolderFolder)] = value;
    }

    /// <summary>
    /// The port of the remote status server.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string ImageflowPort
    {
        get => (string)this[nameof(ImageflowPort)];
        set => this[nameof(ImageflowPort)] = value;
    }

    /// <summary>
    /// The name or address of the remote status server.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string ImageflowServer
    {
        get => (string)this[nameof(ImageflowServer)];
        set => this[nameof(ImageflowServer)] = value;
    }

    /// <summary>
    /// An IndexIdPrint value.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public int IndexPrint
    {
        get => (int)this[nameof(IndexPrint)];
        set => this[nameof(IndexPrint)] = value;
    }

    /// <summary>
    /// 0 sRGB, 1 AdobeRGB (ImageManage.ProfileSource).
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public int InputProfile
    {
        get => (int)this[nameof(InputProfile)];
        set => this[nameof(InputProfile)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string LastBackup
    {
        get => (string)this[nameof(LastBackup)];
        set => this[nameof(LastBackup)] = value;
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

    /// <summary>
    /// An SLDPrintQuality value (1 Speed, 2 Standard, 3 Quality).
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("2")]
    public int SLDPrintQuality
    {
        get => (int)this[nameof(SLDPrintQuality)];
        set => this[nameof(SLDPrintQuality)] = value;
    }

    /// <summary>
    /// Shown in Settings; the order server listens on 9941.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("9941")]
    public string ServerPort
    {
        get => (string)this[nameof(ServerPort)];
        set => this[nameof(ServerPort)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool StartServer
    {
        get => (bool)this[nameof(StartServer)];
        set => this[nameof(StartServer)] = value;
    }

    /// <summary>
    /// The address of the licence activation service; blank keeps the address in the code.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string ActivationUrl
    {
        get => (string)this[nameof(ActivationUrl)];
        set => this[nameof(ActivationUrl)] = value;
    }

    /// <summary>
    /// The main window's placement as written by BeltaLix.WindowPlacement.GetPlacement.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string MainWindowPlacement
    {
        get => (string)this[nameof(MainWindowPlacement)];
        set => this[nameof(MainWindowPlacement)] = value;
    }
}
