using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// The Invoice control's engine (ibq42es) on the sales-transaction layer, against the stand-in.
	public class InvoiceTests {
		[Fact]
		public void AddsAnInvoiceForOneCustomerAndReadsItsTotals() {
			string company = CustomerTests.Company();
			ibq42gw customer = CustomerTests.Engine(company);
			customer.SetCustomerName(ibq42d.a("Grace Hopper"));
			customer.dn();

			CustomerTests.Sink sink = new CustomerTests.Sink();
			ibq42es add = new ibq42es(sink, sink);
			add.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.j(ibq42d.a("Grace Hopper"));
			add.p(ibq42d.a("INV-1"));
			add.n(2);
			add.t(0, ibq42d.a("Consulting"));
			add.b(0, 3);
			add.c(0, 12550);
			add.t(1, ibq42d.a("Travel"));
			add.e(1, 4000);
			add.dn();
			string id = ibq42d.a(add.aj());
			Assert.NotEqual("", id);

			ibq42es get = new ibq42es(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(ibq42d.a(id));
			Assert.Equal(ibq42d.a(customer.GetRefId()), ibq42d.a(get.@as()));
			Assert.Equal("INV-1", ibq42d.a(get.l()));
			Assert.Equal(2, get.ax());
			Assert.Equal(37650, get.ao(0));
			Assert.Equal("Travel", ibq42d.a(get.x(1)));
			Assert.Equal(41650, get.m());
			Assert.Equal(41650, get.GetBalanceRemaining());
			Assert.False(get.GetIsPaid());
		}
	}
}
