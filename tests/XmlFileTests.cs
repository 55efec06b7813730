/*
 * Checks the XmlFile readers and writer against files written to a temp folder. It covers kiosk
 * orders in both root formats, malformed and wrong-root inputs, and a saved status that must read
 * back through a plain XmlSerializer.
 */
using XmlData;
using XmlLibrary;

namespace Tests;

public class XmlFileTests
{
    private const string Prints = "<TaskID>T42</TaskID><Prints><Print><File>a-b-c.jpg</File><Width>6</Width><Height>4</Height><Qty>2</Qty><Border>1</Border><Surface>3</Surface></Print></Prints>";

    [Fact]
    public void ReadsKioskOrderInBothFormats()
    {
        using var temp = new TempFolder();
        var dx = XmlFile.ReadOrderDX100(temp.File("dx.xml", $"<DX100>{Prints}</DX100>"));
        // ReadOrderD700 returns an error message alongside the order, while ReadOrderDX100 returns
        // only a nullable order, hence dx! below.
        var (d7, message) = XmlFile.ReadOrderD700(temp.File("d7.xml", $"<D700>{Prints}</D700>"));

        Assert.Equal("", message);
        foreach (var order in new PrintOrder[] { dx!, d7 })
        {
            Assert.Equal("T42", order.TaskID);
            var print = Assert.Single(order.Prints);
            // Width and height read back as doubles in inches.
            Assert.Equal(("a-b-c.jpg", 6d, 4d, 2, 1, 3), (print.File, print.WidthIn, print.HeightIn, print.Qty, print.Border, print.Surface));
        }
    }

    [Fact]
    public void MalformedOrderIsReportedAsInvalid()
    {
        using var temp = new TempFolder();
        var file = temp.File("bad.xml", "<DX100><TaskID>");
        // Assert.Throws matches the exact type, so both readers must throw a base Exception on
        // truncated XML.
        Assert.Equal("Invalid file", Assert.Throws<Exception>(() => XmlFile.ReadOrderDX100(file)).Message);
        Assert.Equal("Invalid file", Assert.Throws<Exception>(() => XmlFile.ReadOrderD700(file)).Message);
    }

    [Fact]
    public void ReadsCommandAndReportsBadOne()
    {
        using var temp = new TempFolder();
        var (command, message) = XmlFile.ReadCommand(temp.File("command.xml", "<Command><Instruction>101</Instruction></Command>"));
        Assert.Equal(101, command.Instruction);
        Assert.Equal("", message);

        // Unlike the order readers, a wrong root here yields a null command and a message instead
        // of an exception.
        var (bad, error) = XmlFile.ReadCommand(temp.File("bad.xml", "<Other/>"));
        Assert.Null(bad);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void SavedStatusFileReadsBack()
    {
        using var temp = new TempFolder();
        var file = temp.File("order_status.xml");
        XmlFile.Save(new OrderStatus { OrderNo = "T42", Status = "Finished", machineID = "A", orderNum = 3, printedNum = 3 }, file);

        var read = (OrderStatus)new System.Xml.Serialization.XmlSerializer(typeof(OrderStatus)).Deserialize(File.OpenRead(file))!;
        Assert.Equal(("T42", "Finished", "A", 3, 3), (read.OrderNo, read.Status, read.machineID, read.orderNum, read.printedNum));
        // Save must write the file without the xsi namespace declaration.
        Assert.DoesNotContain("xmlns:xsi", File.ReadAllText(file));
    }
}
