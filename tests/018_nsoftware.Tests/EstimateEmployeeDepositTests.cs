using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class EstimateEmployeeDepositTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		[Fact]
		public void AddsAnEstimateWithAMarkedUpLine() {
			string company = "estimates-" + Guid.NewGuid().ToString("N") + ".qbw";
			InvoiceTests.AddCustomer(company, "Dana Cole");
			// The engine the Estimate component creates, wired the same way; the line goes through its LineItems list.
			App.Transactions.Estimate estimate = new App.Transactions.Estimate(new Sink(), new object());
			estimate.SetConnectionString(string.Format(Connection, company));
			estimate.SetCustomerName("Dana Cole");
			estimate.SetPoNumber("PO-9");
			new EstimateItemList(estimate.GetLineItems(), false).Add(new EstimateItem { ItemName = "Consulting", Quantity = "2", Rate = "50.00", MarkupRatePercent = "10" });
			estimate.SendAdd();

			App.Transactions.Estimate reader = new App.Transactions.Estimate(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(estimate.GetTxnId());
			Assert.Equal("Dana Cole", reader.GetCustomerName());
			Assert.Equal("PO-9", reader.PoNumber());
			Assert.Equal("100.00", reader.Subtotal());
			Assert.True(reader.IsActive());
			EstimateItem line = new EstimateItemList(reader.GetLineItems(), false)[0];
			Assert.Equal("Consulting", line.ItemName);
			Assert.Equal("10", line.MarkupRatePercent);
			Assert.Equal("", line.MarkupRate);
		}

		[Fact]
		public void TakesADotRateWhereTheCultureUsesACommaDecimal() {
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			try {
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
				App.Transactions.Estimate estimate = new App.Transactions.Estimate(new Sink(), new object());
				new EstimateItemList(estimate.GetLineItems(), false).Add(new EstimateItem { ItemName = "Consulting", MarkupRatePercent = "12.5" });
				Assert.Equal("12.5", new EstimateItemList(estimate.GetLineItems(), false)[0].MarkupRatePercent);
			}
			finally {
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void AddsAnEmployeeAndGetsItByName() {
			string company = "employees-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Employee component creates, set as its EmployeeName, EmployeeType, HiredDate and PayPeriod do.
			App.Transactions.Employee employee = new App.Transactions.Employee(new Sink(), new object());
			employee.SetConnectionString(string.Format(Connection, company));
			employee.SetEmployeeName("Ann Lee");
			employee.SetEmployeeType((int) EmployeeEmployeeTypes.etOfficer);
			employee.SetHiredDate("2024-03-01");
			employee.SetPayPeriod((int) EmployeePayPeriods.ppBiweekly);
			employee.SendAdd();

			App.Transactions.Employee reader = new App.Transactions.Employee(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.BuildGetByName("Ann Lee");
			Assert.Equal(EmployeeEmployeeTypes.etOfficer, (EmployeeEmployeeTypes) reader.GetEmployeeType());
			Assert.Equal("2024-03-01", reader.GetHiredDate());
			Assert.Equal(EmployeePayPeriods.ppBiweekly, (EmployeePayPeriods) reader.GetPayPeriod());
		}

		[Fact]
		public void AddsAnEmployeeNamedSurnameCommaTitle() {
			string company = "employees-" + Guid.NewGuid().ToString("N") + ".qbw";
			App.Transactions.Employee employee = new App.Transactions.Employee(new Sink(), new object());
			employee.SetConnectionString(string.Format(Connection, company));
			// Surname, comma, space, then only a title: not split into parts, kept as the whole name.
			employee.SetEmployeeName("Lee, Dr");
			employee.SendAdd();

			App.Transactions.Employee reader = new App.Transactions.Employee(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.BuildGetByName("Lee, Dr");
			Assert.Equal("Lee, Dr", reader.GetEmployeeName());
		}

		[Fact]
		public void UnknownEmployeeTypeIsRejected() {
			App.Transactions.Employee employee = new App.Transactions.Employee(new Sink(), new object());
			// Only 0-4 name employee types; the engine raises 104 before anything is sent.
			NativeException error = Assert.ThrowsAny<NativeException>(() => employee.SetEmployeeType(5));
			Assert.Equal(104, error.GetCode());
		}

		[Fact]
		public void AddsADepositWithALine() {
			string company = "deposits-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Deposit component creates, wired the same way; the line goes through its DepositLineItems list.
			DepositRecord deposit = new DepositRecord(new Sink(), new object());
			deposit.SetConnectionString(string.Format(Connection, company));
			deposit.SetDepositToAccountFullName("Checking");
			deposit.SetTxnDate("2024-05-02");
			new DepositLineList(deposit.GetDepositLines(), false).Add(new DepositLine { AccountName = "Sales", Amount = "75.00", Memo = "Cash sale" });
			deposit.SendAdd();

			DepositRecord reader = new DepositRecord(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(deposit.GetTxnId());
			Assert.Equal("Checking", reader.GetDepositToAccountFullName());
			Assert.Equal("2024-05-02", reader.GetTxnDate());
			DepositLine line = new DepositLineList(reader.GetDepositLines(), false)[0];
			Assert.Equal("Sales", line.AccountName);
			Assert.Equal("75.00", line.Amount);
			Assert.Equal("Cash sale", line.Memo);
		}
	}
}
