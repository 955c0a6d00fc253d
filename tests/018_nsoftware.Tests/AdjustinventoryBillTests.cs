using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class AdjustinventoryBillTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		[Fact]
		public void AdjustsTheQuantityOfAnItem() {
			string company = "adjust-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Adjustinventory component creates, set as its AccountName, TransactionDate and Adjustments do.
			InventoryAdjustment adjustment = new InventoryAdjustment(new Sink(), new object());
			adjustment.SetConnectionString(string.Format(Connection, company));
			adjustment.SetAccountFullName("Inventory Adjustments");
			adjustment.SetTxnDate("2024-07-01");
			new AdjustmentList(adjustment.GetLines(), false).Add(new Adjustment { ItemName = "Widget", NewQuantity = "8" });
			adjustment.SendAdd();
			Assert.Contains("<InventoryAdjustmentLineAdd><ItemRef><FullName>Widget</FullName></ItemRef><QuantityAdjustment><NewQuantity>8</NewQuantity></QuantityAdjustment></InventoryAdjustmentLineAdd>", adjustment.RequestXml);

			InventoryAdjustment reader = new InventoryAdjustment(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(adjustment.GetTxnId());
			Assert.Equal("Inventory Adjustments", reader.GetAccountFullName());
			Assert.Equal("2024-07-01", reader.GetTransactionDate());
			Assert.Equal("Widget", new AdjustmentList(reader.GetLines(), false)[0].ItemName);
		}

		[Fact]
		public void AdjustmentNeedsVersion20() {
			InventoryAdjustment adjustment = new InventoryAdjustment(new Sink(), new object());
			NativeException error = Assert.ThrowsAny<NativeException>(() => adjustment.SetQbxmlVersion("1.1"));
			Assert.Equal(752, error.GetCode());
		}

		[Fact]
		public void AddsABillWithAnExpenseLine() {
			string company = "bills-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Bill component creates, set as its VendorName, DueDate and Expenses do.
			BillTransaction bill = new BillTransaction(new Sink(), new object());
			bill.SetConnectionString(string.Format(Connection, company));
			((VendorTransaction)bill).SetVendorFullName("Bolt Hardware");
			bill.SetTxnDate("2024-08-01");
			bill.SetDueDate("2024-08-15");
			new ExpenseLineList(((ExpenseTransactionBase)bill).GetExpenseLines(), false).Add(new nsoftware.ZenviRio.ExpenseLine { AccountName = "Supplies", Amount = "40.00" });
			bill.SendAdd();

			BillTransaction reader = new BillTransaction(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(bill.GetTxnId());
			Assert.Equal("Bolt Hardware", reader.GetVendorFullName());
			Assert.Equal("2024-08-15", reader.GetDueDate());
			Assert.False(reader.GetIsPaid());
			Assert.Equal("Supplies", new ExpenseLineList(((ExpenseTransactionBase)reader).GetExpenseLines(), false)[0].AccountName);
		}
	}
}
