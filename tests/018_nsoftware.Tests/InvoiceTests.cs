using System;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	public class InvoiceTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		// The customer list belongs to the host: the customer is put into the stand-in's company directly.
		internal static void AddCustomer(string company, string name) {
			QuickBooks.RequestProcessor host = new QuickBooks.RequestProcessor();
			host.OpenConnection("", "Tests");
			string ticket = host.BeginSession(company, 0);
			host.ProcessRequest(ticket, "<?xml version=\"1.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><CustomerAddRq><CustomerAdd><Name>" +
				name + "</Name></CustomerAdd></CustomerAddRq></QBXMLMsgsRq></QBXML>");
			host.EndSession(ticket);
		}

		// The engine the Invoice component creates, wired the same way.
		private static Invoice NewInvoice(string company) {
			Invoice invoice = new Invoice(new Sink(), new object());
			invoice.SetConnectionString(string.Format(Connection, company));
			return invoice;
		}

		[Fact]
		public void AddsAndQueriesAnInvoice() {
			string company = "invoices-" + Guid.NewGuid().ToString("N") + ".qbw";
			AddCustomer(company, "Dana Cole");
			Invoice invoice = NewInvoice(company);
			invoice.SetCustomerName("Dana Cole");
			invoice.SetPONumber("PO-7");
			// A line as the component's InvoiceItem sets it: ItemName, Quantity, Rate.
			InvoiceLineLink line = new InvoiceLineLink();
			((ItemLine2)line).SetItemName("Consulting");
			((ItemLine2)line).SetQuantity("3");
			line.SetRateByAmount("40.00");
			invoice.GetLineItems().Add(line);
			invoice.SendAdd();
			string id = invoice.GetTxnId();
			Assert.NotEqual("", id);

			Invoice reader = NewInvoice(company);
			reader.SendGet(id);
			Assert.Equal("Dana Cole", ((SalesDocument)reader).GetCustomerName());
			Assert.Equal("PO-7", ((CustomerSalesDocument)reader).GetPONumber());
			Assert.Equal("120.00", reader.GetBalanceRemaining());
			Assert.False(reader.GetIsPaid());
			Assert.Equal(1, reader.GetLineItems().Count());
			Assert.Equal("Consulting", ((ItemLine2)reader.GetLineItems().GetAt(0)).GetItemName());
		}

		[Fact]
		public void AddsASalesOrderWithAComponentLine() {
			string company = "orders-" + Guid.NewGuid().ToString("N") + ".qbw";
			AddCustomer(company, "Dana Cole");
			// The engine the Salesorder component creates, wired the same way; the line goes through its LineItems list.
			SalesOrder order = new SalesOrder(new Sink(), new object());
			order.SetConnectionString(string.Format(Connection, company));
			((SalesDocument)order).SetCustomerName("Dana Cole");
			new nsoftware.ZenviRio.SalesOrderItemList(order.GetLineItems(), false).Add(new nsoftware.ZenviRio.SalesOrderItem { ItemName = "Consulting", Quantity = "2", Rate = "50.00" });
			order.SendAdd();

			SalesOrder reader = new SalesOrder(new Sink(), new object());
			reader.SetConnectionString(string.Format(Connection, company));
			reader.SendGet(order.GetTxnId());
			Assert.Equal("Dana Cole", ((SalesDocument)reader).GetCustomerName());
			nsoftware.ZenviRio.SalesOrderItem line = new nsoftware.ZenviRio.SalesOrderItemList(reader.GetLineItems(), false)[0];
			Assert.Equal("Consulting", line.ItemName);
			Assert.Equal("100.00", line.Amount);
		}

		[Fact]
		public void ACloneOfTheLineItemsFindsAndRemovesItsOwnLines() {
			// The Invoice component's LineItems list over the engine's lines, as its property builds it.
			nsoftware.ZenviRio.InvoiceItemList items = new nsoftware.ZenviRio.InvoiceItemList(NewInvoice("invoices-clone.qbw").GetLineItems(), false);
			items.Add(new nsoftware.ZenviRio.InvoiceItem());
			nsoftware.ZenviRio.InvoiceItemList copy = (nsoftware.ZenviRio.InvoiceItemList) items.Clone();
			Assert.Equal(0, copy.IndexOf(copy[0]));
			Assert.True(copy.Remove(copy[0]));
			Assert.Equal(0, copy.Count);
			Assert.Equal(1, items.Count);
		}

		[Fact]
		public void UnknownCustomerIsRejected() {
			Invoice invoice = NewInvoice("invoices-" + Guid.NewGuid().ToString("N") + ".qbw");
			invoice.SetCustomerId("80000099-1111111111");
			// QuickBooks status 3140 (invalid reference) is reported as error 808.
			NativeException error = Assert.ThrowsAny<NativeException>(() => invoice.SendAdd());
			Assert.Equal(808, error.GetCode());
		}
	}
}
