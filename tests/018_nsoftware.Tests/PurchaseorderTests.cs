using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class PurchaseorderTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		[Fact]
		public void AddsAPurchaseOrderWithALine() {
			string company = "orders-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Purchaseorder component creates, wired the same way; the line goes through its LineItems list.
			RequestEngine2 order = new RequestEngine2(new Sink(), new object());
			order.SetConnectionString(string.Format(Connection, company));
			order.SetVendorName("Acme Supplies");
			order.SetExpectedDate("2024-06-10");
			new PurchaseOrderItemList(order.GetLineItems(), false).Add(new PurchaseOrderItem { ItemName = "Paper", Quantity = "4", Rate = "2.50" });
			order.SendAdd();

			RequestEngine2 reader = new RequestEngine2(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(order.GetRefId());
			Assert.Equal("Acme Supplies", reader.GetVendorName());
			Assert.Equal("2024-06-10", reader.GetExpectedDate());
			PurchaseOrderItem line = new PurchaseOrderItemList(reader.GetLineItems(), false)[0];
			Assert.Equal("Paper", line.ItemName);
			Assert.Equal("10.00", line.Amount);
		}

		[Fact]
		public void UpdateNeedsVersion21() {
			RequestEngine2 order = new RequestEngine2(new Sink(), new object());
			order.SetConnectionString(string.Format(Connection, "orders-none.qbw"));
			order.SetQbxmlVersion("2.0");
			NativeException error = Assert.ThrowsAny<NativeException>(() => order.SendMod());
			Assert.Equal(752, error.GetCode());
		}
	}
}
