using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class ItemTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		[Fact]
		public void AddsAnInventoryItemWithPurchaseInfo() {
			string company = "items-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Item component creates, set as its properties and its Purchase object do.
			ItemEngine item = new ItemEngine(new Sink(), new object());
			item.SetConnectionString(string.Format(Connection, company));
			item.SetItemType((int) ItemItemTypes.itInventory);
			item.SetItemName("Widget");
			item.SetDescription("Blue widget");
			item.SetPrice("12.50");
			item.SetAccountName("Sales");
			item.SetQuantityOnHand("10");
			item.SetPurchase(new ItemPurchaseInfo { Cost = "7.00", COGSAccountName = "Cost of Goods Sold", AssetAccountName = "Inventory Asset" }.Unwrap());
			item.SendAdd();
			Assert.StartsWith("<ItemInventoryAddRq><ItemInventoryAdd><Name>Widget</Name><SalesDesc>Blue widget</SalesDesc><SalesPrice>12.50</SalesPrice>", StripHeader(item.RequestXml));

			ItemEngine reader = new ItemEngine(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SetItemType((int) ItemItemTypes.itInventory);
			reader.BuildGetByName("Widget");
			Assert.Equal(item.GetRefId(), reader.GetRefId());
			Assert.Equal("Blue widget", reader.GetDescription());
			Assert.Equal("12.50", reader.GetPrice());
			Assert.Equal("Sales", reader.GetAccountName());
			Assert.Equal("10", reader.GetQuantityOnHand());
			ItemPurchaseInfo purchase = new ItemPurchaseInfo(reader.GetPurchase());
			Assert.Equal("7.00", purchase.Cost);
			Assert.Equal("Cost of Goods Sold", purchase.COGSAccountName);
		}

		[Fact]
		public void ReadsBackTheTaxItemsOfASalesTaxGroup() {
			string company = "items-" + Guid.NewGuid().ToString("N") + ".qbw";
			ItemEngine tax = new ItemEngine(new Sink(), new object());
			tax.SetConnectionString(string.Format(Connection, company));
			tax.SetItemType((int) ItemItemTypes.itSalesTax);
			tax.SetItemName("State Tax");
			tax.SendAdd();
			// The engine the Item component creates; the tax item goes through its SalesTaxItems list.
			ItemEngine item = new ItemEngine(new Sink(), new object());
			item.SetConnectionString(string.Format(Connection, company));
			item.SetItemType((int) ItemItemTypes.itSalesTaxGroup);
			item.SetItemName("County Taxes");
			new SalesTaxItemList(item.GetSalesTaxItems(), false).Add(new SalesTaxItem { ItemName = "State Tax" });
			item.SendAdd();

			ItemEngine reader = new ItemEngine(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SetItemType((int) ItemItemTypes.itSalesTaxGroup);
			reader.BuildGetByName("County Taxes");
			SalesTaxItem line = new SalesTaxItemList(reader.GetSalesTaxItems(), false)[0];
			Assert.Equal(tax.GetRefId(), line.ItemId);
			Assert.Equal("State Tax", line.ItemName);
		}

		private static string StripHeader(string request) {
			return request.Substring(request.IndexOf("<ItemInventoryAddRq>"));
		}

		[Fact]
		public void ItemWithoutTypeIsRejected() {
			ItemEngine item = new ItemEngine(new Sink(), new object());
			item.SetConnectionString(string.Format(Connection, "items-none.qbw"));
			item.SetItemName("Mystery");
			// An item of unknown type has no element to be added as.
			NativeException error = Assert.ThrowsAny<NativeException>(() => item.SendAdd());
			Assert.Equal(201, error.GetCode());
		}
	}
}
