using System;
using System.Linq;
using System.Xml.Linq;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	public class StatementchargeTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		// The engine the Statementcharge component creates, wired the same way.
		private static StatementCharge NewCharge(string company) {
			StatementCharge charge = new StatementCharge(new Sink(), new object());
			charge.SetConnectionString(string.Format(Connection, company));
			return charge;
		}

		[Fact]
		public void ChargesACustomerByListIdAndReadsItBack() {
			string company = "charges-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The customer list belongs to the host: the customer is put into the stand-in's company directly.
			QuickBooks.RequestProcessor host = new QuickBooks.RequestProcessor();
			host.OpenConnection("", "Tests");
			string ticket = host.BeginSession(company, 0);
			string rs = host.ProcessRequest(ticket, "<?xml version=\"1.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><CustomerAddRq><CustomerAdd><Name>Dana Cole</Name></CustomerAdd></CustomerAddRq></QBXMLMsgsRq></QBXML>");
			host.EndSession(ticket);
			string customerId = XElement.Parse(rs).Descendants("ListID").First().Value;

			StatementCharge charge = NewCharge(company);
			charge.SetCustomerId(customerId);
			charge.SetItemName("Consulting");
			charge.SetAmount("75.00");
			charge.SetTransactionDate("2026-12-13");
			charge.SendAdd();
			string id = charge.GetTxnId();
			Assert.NotEqual("", id);

			StatementCharge reader = NewCharge(company);
			reader.SendGet(id);
			Assert.Equal(customerId, reader.GetCustomerId());
			Assert.Equal("Dana Cole", reader.GetCustomerName());
			Assert.Equal("Consulting", reader.GetItemName());
			Assert.Equal("75.00", reader.GetAmount());
			Assert.Equal("2026-12-13", reader.GetTransactionDate());
		}
	}
}
