using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class CheckTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		// The engine the Check component creates, wired the same way.
		private static CheckTransaction NewCheck(string company) {
			CheckTransaction check = new CheckTransaction(new Sink(), new object());
			check.SetConnectionString(string.Format(Connection, company));
			// TransactionDate, as the component's property sets it.
			((ItemExpenseTransaction)check).SetTxnDate("2026-12-13");
			return check;
		}

		[Fact]
		public void WritesACheckToAVendorAndReadsItBack() {
			string company = "checks-" + Guid.NewGuid().ToString("N") + ".qbw";
			App.Transactions.Vendor vendor = new App.Transactions.Vendor(new Sink(), new object());
			vendor.SetConnectionString(string.Format(Connection, company));
			vendor.SetVendorName("Acme Supplies");
			vendor.SendAdd();

			CheckTransaction check = NewCheck(company);
			check.SetPayeeEntityFullName("Acme Supplies");
			check.SetAccountFullName("Checking");
			// An expense line as the component's Expenses list adds it.
			new ExpenseLineList(check.GetExpenseLines(), false).Add(new nsoftware.ZenviRio.ExpenseLine { AccountName = "Office Supplies", Amount = "25.50", Memo = "Paper" });
			check.SendAdd();
			string id = check.GetTxnId();
			Assert.NotEqual("", id);

			CheckTransaction reader = NewCheck(company);
			reader.SendGet(id);
			Assert.Equal("Acme Supplies", reader.GetPayeeEntityFullName());
			Assert.Equal(vendor.GetListId(), reader.GetPayeeEntityListId());
			Assert.Equal("Checking", reader.GetAccountFullName());
			Assert.Equal("2026-12-13", reader.GetTxnDate());
			nsoftware.ZenviRio.ExpenseLine line = new ExpenseLineList(reader.GetExpenseLines(), false)[0];
			Assert.Equal("Office Supplies", line.AccountName);
			Assert.Equal("25.50", line.Amount);
			Assert.Equal("Paper", line.Memo);
		}

		// The engines the Cccharge and Cccredit components create, wired the same way.
		private static CreditCardTransaction NewCard(bool charge, string company) {
			CreditCardTransaction card = charge ? (CreditCardTransaction) new CreditCardChargeTransaction(new Sink(), new object()) : new CreditCardCreditTransaction(new Sink(), new object());
			card.SetConnectionString(string.Format(Connection, company));
			return card;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void RecordsACardTransactionWithAVendor(bool charge) {
			string company = "cards-" + Guid.NewGuid().ToString("N") + ".qbw";
			App.Transactions.Vendor vendor = new App.Transactions.Vendor(new Sink(), new object());
			vendor.SetConnectionString(string.Format(Connection, company));
			vendor.SetVendorName("Acme Supplies");
			vendor.SendAdd();
			CreditCardTransaction card = NewCard(charge, company);
			card.SetPayeeName("Acme Supplies");
			card.SetAccountName("Visa");
			new ExpenseLineList(card.GetExpenseLines(), false).Add(new nsoftware.ZenviRio.ExpenseLine { AccountName = "Supplies", Amount = "12.00" });
			card.SendAdd();

			CreditCardTransaction reader = NewCard(charge, company);
			reader.SendGet(card.GetTxnId());
			Assert.Equal(vendor.GetListId(), reader.GetPayeeId());
			Assert.Equal("Visa", reader.GetAccountName());
			Assert.Equal("12.00", new ExpenseLineList(reader.GetExpenseLines(), false)[0].Amount);
		}

		[Fact]
		public void ReceivesItemsFromAVendor() {
			string company = "receipts-" + Guid.NewGuid().ToString("N") + ".qbw";
			App.Transactions.Vendor vendor = new App.Transactions.Vendor(new Sink(), new object());
			vendor.SetConnectionString(string.Format(Connection, company));
			vendor.SetVendorName("Bolt Hardware");
			vendor.SendAdd();
			// The engine the Itemreceipt component creates, wired the same way; the line goes through its LineItems list.
			ItemReceiptTxn receipt = new ItemReceiptTxn(new Sink(), new object());
			receipt.SetConnectionString(string.Format(Connection, company));
			receipt.SetVendorFullName("Bolt Hardware");
			new StandardItemList(receipt.GetLineItems(), false).Add(new StandardItem { ItemName = "Hinge", Quantity = "10", Cost = "1.50" });
			receipt.SendAdd();

			ItemReceiptTxn reader = new ItemReceiptTxn(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(receipt.GetTxnId());
			Assert.Equal("Bolt Hardware", reader.GetVendorFullName());
			Assert.Equal(vendor.GetListId(), reader.GetVendorListId());
			Assert.Equal("Hinge", new StandardItemList(reader.GetLineItems(), false)[0].ItemName);
		}

		[Fact]
		public void PaysABillByCheck() {
			string company = "payments-" + Guid.NewGuid().ToString("N") + ".qbw";
			App.Transactions.Vendor vendor = new App.Transactions.Vendor(new Sink(), new object());
			vendor.SetConnectionString(string.Format(Connection, company));
			vendor.SetVendorName("Bolt Hardware");
			vendor.SendAdd();
			// The bill, through the engine the Bill component creates.
			BillTransaction bill = new BillTransaction(new Sink(), new object());
			bill.SetConnectionString(string.Format(Connection, company));
			((VendorTransaction)bill).SetVendorFullName("Bolt Hardware");
			bill.SetTxnDate("2024-08-01");
			new ExpenseLineList(((ExpenseTransactionBase)bill).GetExpenseLines(), false).Add(new nsoftware.ZenviRio.ExpenseLine { AccountName = "Supplies", Amount = "40.00" });
			bill.SendAdd();
			string billId = bill.GetTxnId();

			// The engine the Billpayment component creates, wired the same way; the bill goes through its AppliedTo list.
			BillPaymentTransaction payment = new BillPaymentTransaction(new Sink(), new object());
			payment.SetConnectionString(string.Format(Connection, company));
			payment.SetPayeeEntityFullName("Bolt Hardware");
			payment.SetBankAccountFullName("Checking");
			payment.SetRefNumber("1001");
			new AppliedToList(payment.AppliedToTxnList(), false).Add(new AppliedTo { RefId = billId, PaymentAmount = "40.00" });
			payment.SendAdd();

			BillPaymentTransaction reader = new BillPaymentTransaction(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(payment.GetTxnId());
			Assert.Equal(vendor.GetListId(), reader.GetPayeeEntityListId());
			Assert.Equal("Checking", reader.GetBankAccountFullName());
			Assert.Equal("1001", reader.GetRefNumber());
			// The stand-in keeps no AppliedToTxnRet, so the applied bill is checked in the request sent.
			Assert.Contains("<AppliedToTxnAdd><TxnID>" + billId + "</TxnID><PaymentAmount>40.00</PaymentAmount>", payment.GetRequestXml2());
		}

		[Fact]
		public void RecordsACreditFromAVendor() {
			string company = "credits-" + Guid.NewGuid().ToString("N") + ".qbw";
			App.Transactions.Vendor vendor = new App.Transactions.Vendor(new Sink(), new object());
			vendor.SetConnectionString(string.Format(Connection, company));
			vendor.SetVendorName("Bolt Hardware");
			vendor.SendAdd();
			// The engine the Vendorcredit component creates, wired the same way.
			VendorCredit credit = new VendorCredit(new Sink(), new object());
			credit.SetConnectionString(string.Format(Connection, company));
			credit.SetVendorFullName("Bolt Hardware");
			credit.SetTxnDate("2026-12-13");
			new ExpenseLineList(((ExpenseTransactionBase) credit).GetExpenseLines(), false).Add(new nsoftware.ZenviRio.ExpenseLine { AccountName = "Returns", Amount = "8.00" });
			credit.SendAdd();

			VendorCredit reader = new VendorCredit(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(credit.GetTxnId());
			Assert.Equal(vendor.GetListId(), reader.GetVendorListId());
			Assert.Equal("8.00", new ExpenseLineList(((ExpenseTransactionBase) reader).GetExpenseLines(), false)[0].Amount);
		}

		[Fact]
		public void UnknownPayeeIsRejected() {
			CheckTransaction check = NewCheck("checks-" + Guid.NewGuid().ToString("N") + ".qbw");
			check.SetPayeeEntityListId("80000042-1111111111");
			check.SetAccountFullName("Checking");
			Assert.Equal(808, Assert.ThrowsAny<NativeException>(() => check.SendAdd()).GetCode());
		}
	}
}
