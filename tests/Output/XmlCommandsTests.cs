/*
 * Checks the kiosk-folder file handling: a saved command is read back and its file is moved to a
 * processed name, an order file is renamed under its task id and replaces an older processed copy,
 * and an error file gets a done marker.
 */
using SLDOutput;
using XmlLibrary;

namespace Tests;

public class XmlCommandsTests
{
    [Fact]
    public void A_kiosk_command_is_read_and_renamed_and_order_and_error_files_are_marked_done()
    {
        using var kiosk = new TempFolder();
        var command = Path.Combine(kiosk.Path, "command.xml");
        SendXmlStatus.SaveCommand(kiosk.Path, CommandInstruction.WakeUp);

        // Reading the command also moves its file aside, so command.xml is gone and exactly one
        // command.xml.processed.* file is left.
        Assert.Equal(CommandInstruction.WakeUp, XmlCommands.ReadResetCommand(command));
        Assert.False(File.Exists(command));
        Assert.Single(Directory.GetFiles(kiosk.Path, "command.xml.processed.*"));

        // an order file is renamed after its order, replacing an older copy
        var order = kiosk.File("DX100-1.xml", "<order/>");
        kiosk.File("DX100-1.xml.T7.processed", "old");
        Assert.Equal(order + ".T7.processed", XmlCommands.ResetOrder(order, "T7"));
        Assert.Equal("<order/>", File.ReadAllText(order + ".T7.processed"));
        // The order file no longer exists after the first rename, so a second reset returns null.
        Assert.Null(XmlCommands.ResetOrder(order, "T7"));

        var error = kiosk.File("error.xml.1", "<Error/>");
        Assert.True(XmlCommands.ResetError(error));
        Assert.True(File.Exists(error + ".done"));
    }
}
