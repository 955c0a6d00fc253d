using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  public class LevelTests {
    [Fact]
    public void Level3AggregatesLineItemsAndSpecialFields() {
      var level3 = new Level3();
      var core = Engines.Of<Level3Transaction>(level3);
      level3.LineItems.Add(new EPLineItem { Name = "Widget", ProductCode = "W-1", Quantity = 2, Taxable = true, UnitCost = "5.00", Total = "10.00" });
      level3.LineItems.Add(new EPLineItem { Name = "Bolt & nut", Quantity = 10, Total = "1.50" });
      core.SetSpecialField("1:color", "red");
      level3.SpecialFields.Add(new EPSpecialField("PO", "77"));
      string xml = core.ToXml();
      Assert.Equal("<Level3Aggregate>"
        + "<LineItem><Name>Widget</Name><ProductCode>W-1</ProductCode><Quantity>2</Quantity><Taxable>True</Taxable><Total>10.00</Total><UnitCost>5.00</UnitCost></LineItem>"
        + "<LineItem><Name>Bolt &amp; nut</Name><Quantity>10</Quantity><Taxable>False</Taxable><Total>1.50</Total></LineItem>"
        + "<SpecialFields><_1:color>red</_1:color><_PO>77</_PO></SpecialFields></Level3Aggregate>", xml);
      // The aggregate reads back into the same items.
      core.LoadFromXml(xml);
      Assert.Equal("Bolt & nut", level3.LineItems[1].Name);
      Assert.Equal(xml, core.ToXml());
    }

    [Fact]
    public void Level3KeepsLoadedSpecialFields() {
      var level3 = new Level3();
      var core = Engines.Of<Level3Transaction>(level3);
      string xml = "<Level3Aggregate><LineItem><Name>Widget</Name><Quantity>1</Quantity><Taxable>False</Taxable></LineItem>"
        + "<SpecialFields><_PO>77</_PO></SpecialFields></Level3Aggregate>";
      core.LoadFromXml(xml);
      Assert.Equal(xml, core.ToXml());
    }

    [Fact]
    public void Level3RefusesBadItemIndexAndTooManyItems() {
      var level3 = new Level3();
      var core = Engines.Of<Level3Transaction>(level3);
      level3.LineItems.Add(new EPLineItem { Name = "A" });
      level3.LineItems.Add(new EPLineItem { Name = "B" });
      Assert.Equal(593, Assert.Throws<GatewayException>(() => core.SetSpecialField("2:x", "y")).GetCode());
      core.Config("MaxLineItems=1");
      Assert.Equal(503, Assert.Throws<GatewayException>(() => core.ToXml()).GetCode());
    }
  
    [Fact]
    public void Level2AggregatesPurchaseData() {
      var level2 = new Level2();
      level2.PONumber = "PO-9"; level2.ShipToZip = "27709"; level2.TaxAmount = "1.25"; level2.TaxExempt = Level2TaxExempts.teFalse;
      level2.SpecialFields.Add(new EPSpecialField("Dept", "R&D"));
      Assert.Equal("<Level2Aggregate><PONumber>PO-9</PONumber><ShipToZip>27709</ShipToZip><TaxAmount>1.25</TaxAmount><TaxExempt>False</TaxExempt>"
        + "<SpecialFields><_Dept>R&amp;D</_Dept></SpecialFields></Level2Aggregate>", Engines.Of<CustomerProfile>(level2).ToXml());
      Assert.ThrowsAny<System.Exception>(() => level2.GetAggregate());
    }
  }
}
