using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	public class LineitemgroupsTests {
		// An estimate's line group as QuickBooks returns it, with one line inside.
		private const string GroupRet = "<EstimateLineGroupRet><TxnLineID>41-1</TxnLineID><ItemGroupRef><ListID>80-1</ListID><FullName>Kit</FullName></ItemGroupRef>" +
			"<Desc>Starter kit</Desc><Quantity>1</Quantity><TotalAmount>30.00</TotalAmount>" +
			"<EstimateLineRet><TxnLineID>42-1</TxnLineID><ItemRef><FullName>Cable</FullName></ItemRef><Quantity>2</Quantity><Rate>15.00</Rate><Amount>30.00</Amount></EstimateLineRet>" +
			"</EstimateLineGroupRet>";

		[Fact]
		public void ReadsAGroupAndWritesItsModification() {
			// The engine the Lineitemgroups component creates, loaded and changed as its Aggregate and Quantity do.
			ItemLineGroup group = new ItemLineGroup(new Sink(), new object());
			group.ParseAggregate(GroupRet);
			Assert.Equal(2, group.GetGroupType());
			Assert.Equal("Kit", group.GetItemGroupRefFullName());
			Assert.Equal("30.00", group.GetTotalAmount());
			Assert.Equal(1, group.GetLineItems().Count());
			group.SetQuantity("3");
			string mod = group.GetGroupUpdateAggregate();
			Assert.StartsWith("<EstimateLineGroupMod><TxnLineID>41-1</TxnLineID>", mod);
			Assert.Contains("<Quantity>3</Quantity>", mod);
			Assert.Contains("<EstimateLineMod><TxnLineID>42-1</TxnLineID>", mod);
			Assert.Contains("<Rate>15.00</Rate>", mod);
			Assert.EndsWith("</EstimateLineGroupMod>", mod);
		}

		[Fact]
		public void UnknownGroupTypeIsRejected() {
			ItemLineGroup group = new ItemLineGroup(new Sink(), new object());
			NativeException error = Assert.ThrowsAny<NativeException>(() => group.SetGroupType(7));
			Assert.Equal(104, error.GetCode());
		}
	}
}
