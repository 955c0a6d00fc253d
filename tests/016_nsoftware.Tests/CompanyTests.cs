using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Company: the engine the control creates (QBCompany0 over CompanyQuery), on a Company sink.
	public class CompanyTests {
		internal class Sink : CustomerTests.Sink, ibq42dh {
		}

		[Fact]
		public void ReadsACompanyAggregate() {
			Sink sink = new Sink();
			QBCompany0 company = new QBCompany0(sink, sink);
			company.setQBResponseAggregate(ibq42d.a("<CompanyRet><CompanyName>Analytical Engines</CompanyName><LegalCompanyName>AE Ltd</LegalCompanyName>"
				+ "<Address><City>London</City></Address><CompanyAddressForCustomer><City>Leeds</City></CompanyAddressForCustomer></CompanyRet>"));
			Assert.Equal("Analytical Engines", ibq42d.a(company.getCompanyName()));
			Assert.Equal("AE Ltd", ibq42d.a(company.getLegalName()));
			Assert.Contains("London", ibq42d.a(company.getAddress()));
			Assert.Contains("Leeds", ibq42d.a(company.getShipToAddress()));
		}
	}
}
