using System;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	public class CompanyTests {
		// The company record belongs to the host: it is put into the stand-in's company directly.
		private static void Host(string company, string request) {
			QuickBooks.RequestProcessor host = new QuickBooks.RequestProcessor();
			host.OpenConnection("", "Tests");
			string ticket = host.BeginSession(company, 0);
			host.ProcessRequest(ticket, "<?xml version=\"1.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\">" + request + "</QBXMLMsgsRq></QBXML>");
			host.EndSession(ticket);
		}

		// The engine the Company component creates, wired the same way; the component's Get() calls its Get.
		private static CompanyInfo NewCompany(string company) {
			CompanyInfo info = new CompanyInfo(new Sink(), new object());
			info.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			return info;
		}

		[Fact]
		public void ReadsTheCompanyInformation() {
			string company = "company-" + Guid.NewGuid().ToString("N") + ".qbw";
			Host(company, "<CompanyAddRq><CompanyAdd><Name>Harbor Works</Name><CompanyName>Harbor Works</CompanyName><LegalCompanyName>Harbor Works LLC</LegalCompanyName>" +
				"<Address><Addr1>1 Pier Rd</Addr1><City>Akron</City></Address><EIN>12-3456789</EIN></CompanyAdd></CompanyAddRq>");
			CompanyInfo info = NewCompany(company);
			info.Get();
			Assert.Equal("Harbor Works", info.GetCompanyName());
			Assert.Equal("Harbor Works LLC", info.GetLegalName());
			Assert.Equal("12-3456789", info.EinValue());
			Assert.Contains("<Addr1>1 Pier Rd</Addr1>", info.AddressText());
		}
	}
}
