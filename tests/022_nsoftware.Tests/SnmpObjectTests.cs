using nsoftware.IPWorksSSNMP;
using Xunit;

public class SnmpObjectTests
{
    [Fact]
    public void ObjectHoldsOidTypeAndValueAndClonesDeeply()
    {
        var o = new SNMPObject("1.3.6.1.2.1.1.5.0", new byte[] { 65, 66 }, SNMPObjectTypes.otOctetString);
        var list = new SNMPObjectList(new MibParsing.NodeList(), false) { o };
        var copy = (SNMPObject)list[0].Clone();
        copy.Value = "xyz";
        Assert.Equal("AB", list[0].Value);
        Assert.Equal("OctetString", list[0].TypeString);
        Assert.Equal("xyz", copy.Value);
        Assert.Throws<IPWorksSSNMPException>(() => { o.ObjectType = (SNMPObjectTypes)0x33; });
    }
}
