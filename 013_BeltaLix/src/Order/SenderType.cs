namespace BeltaLix.Order;

/// <summary>
/// Identifies where an order came from.
/// </summary>
public enum SenderType
{
    Hotfolder, Remote, RalrenoKiosk
}
