namespace BeltaLix.Order;

/// <summary>
/// Identifies where an order came from.
/// </summary>
public enum SenderType
{
    Hotfolder, Remote, RalrenoKiosk,
    // Kiosk (XML) orders go by these names too; they must stay the one value.
    Kiosk = RalrenoKiosk, Sld = RalrenoKiosk
}
