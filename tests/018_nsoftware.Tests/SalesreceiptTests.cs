using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class SalesreceiptTests {
		[Fact]
		public void AddsASalesReceiptWithALine() {
			string company = "receipts-" + Guid.NewGuid().ToString("N") + ".qbw";
			string connection = "CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"";
			InvoiceTests.AddCustomer(company, "Dana Cole");
			// The engine the Salesreceipt component creates, set as its CustomerName, DepositToAccountName,
			// PaymentMethodName and LineItems do.
			SalesReceipt receipt = new SalesReceipt(new Sink(), new object());
			receipt.SetConnectionString(connection);
			receipt.SetCustomerName("Dana Cole");
			receipt.SetDepositToAccountName("Undeposited Funds");
			receipt.SetPaymentMethodName("Cash");
			new SalesReceiptItemList(receipt.GetLineItems(), false).Add(new SalesReceiptItem { ItemName = "Consulting", Quantity = "2", Rate = "30.00" });
			receipt.SendAdd();

			SalesReceipt reader = new SalesReceipt(new Sink(), new object());
			reader.SetConnectionString(connection);
			reader.SendGet(receipt.GetTxnId());
			Assert.Equal("Dana Cole", reader.GetCustomerName());
			// The component reads DepositToAccountName and PaymentMethodName through these two.
			Assert.Equal("Undeposited Funds", reader.GetDepositToAccountName());
			Assert.Equal("Cash", reader.GetPaymentMethodName());
			SalesReceiptItem line = new SalesReceiptItemList(reader.GetLineItems(), false)[0];
			Assert.Equal("Consulting", line.ItemName);
			Assert.Equal("60.00", line.Amount);
		}

		[Fact]
		public void UpdateNeedsVersion50() {
			SalesReceipt receipt = new SalesReceipt(new Sink(), new object());
			receipt.SetConnectionString("CompanyFile=\"receipts-none.qbw\" ApplicationName=\"Tests\"");
			NativeException error = Assert.ThrowsAny<NativeException>(() => receipt.SendMod());
			Assert.Equal(752, error.GetCode());
		}
	}
}
