using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Vendor: the engine the control creates (ibq42ds), on the Customer tests' sink and stand-in.
	public class VendorTests {
		internal class Sink : CustomerTests.Sink, ibq42e2 {
		}

		static ibq42ds Engine(string company) {
			Sink sink = new Sink();
			ibq42ds engine = new ibq42ds(sink, sink);
			engine.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			return engine;
		}

		[Fact]
		public void Vendor1099NeedsAFullAddressThenAddsWithItsTaxId() {
			string company = CustomerTests.Company();
			ibq42ds add = Engine(company);
			add.a(ibq42d.a("Acme Supplies"));
			add.a(true);
			add.o(ibq42d.a("12-3456789"));
			add.d(ibq42d.a("<Addr1>1 Main St</Addr1><City>Springfield</City>"));
			Assert.Equal(109, Assert.ThrowsAny<ibq42ez>(() => add.dn()).a4());

			add.d(ibq42d.a("<Addr1>1 Main St</Addr1><City>Springfield</City><State>IL</State><PostalCode>62701</PostalCode>"));
			add.dn();
			ibq42ds get = Engine(company);
			get.cv(add.ad());
			Assert.Equal("Acme Supplies", ibq42d.a(get.f()));
			Assert.True(get.d());
			Assert.Equal("12-3456789", ibq42d.a(get.c()));
			Assert.Contains("<PostalCode>62701</PostalCode>", ibq42d.a(get.n()));
		}
	}
}
