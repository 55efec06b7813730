namespace BeltaLix.Message;

/// <summary>
/// One line of the message list: a printer's or an order's message.
/// </summary>
public class MessageItem
{
    public string? Message { get; set; }
    public string? Order { get; set; }
    public string? PrinterCode { get; set; }
    public string? PrinterName { get; set; }
}
