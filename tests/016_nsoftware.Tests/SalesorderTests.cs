using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// The Salesorder control's engine (ibq42ai): an update of a transaction with lines.
	public class SalesorderTests {
		[Fact]
		public void UpdatesASalesOrderKeepingItsLines() {
			string company = CustomerTests.Company();
			ibq42gw customer = CustomerTests.Engine(company);
			customer.SetCustomerName(ibq42d.a("Edsger Dijkstra"));
			customer.dn();

			CustomerTests.Sink sink = new CustomerTests.Sink();
			ibq42ai order = new ibq42ai(sink, sink);
			order.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			order.j(ibq42d.a("Edsger Dijkstra"));
			order.n(1);
			order.t(0, ibq42d.a("Widget"));
			order.b(0, 4);
			order.c(0, 250);
			order.dn();
			order.r(ibq42d.a("Rush"));
			order.@do();
			Assert.Equal("2", ibq42d.a(((ibq42a5)order).e.GetText()));

			ibq42ai get = new ibq42ai(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(order.aj());
			Assert.Equal("Rush", ibq42d.a(get.z()));
			Assert.Equal(1, get.ax());
			Assert.Equal(1000, get.m());
		}

		[Fact]
		public void UpdatesUnderALaterRequestVersion() {
			string company = CustomerTests.Company();
			ibq42gw customer = CustomerTests.Engine(company);
			customer.SetCustomerName(ibq42d.a("Edsger Dijkstra"));
			customer.dn();

			CustomerTests.Sink sink = new CustomerTests.Sink();
			ibq42ai order = new ibq42ai(sink, sink);
			order.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			order.cu(ibq42d.a("12.0"));
			order.j(ibq42d.a("Edsger Dijkstra"));
			order.n(1);
			order.t(0, ibq42d.a("Widget"));
			order.dn();
			order.r(ibq42d.a("Rush"));
			order.@do();
			Assert.Equal("2", ibq42d.a(((ibq42a5)order).e.GetText()));
		}
	}
}
