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
			add.SetVendorName(ibq42d.a("Acme Supplies"));
			add.SetEligibleFor1099(true);
			add.SetTaxIdentity(ibq42d.a("12-3456789"));
			add.SetAddress(ibq42d.a("<Addr1>1 Main St</Addr1><City>Springfield</City>"));
			Assert.Equal(109, Assert.ThrowsAny<ibq42ez>(() => add.dn()).a4());

			add.SetAddress(ibq42d.a("<Addr1>1 Main St</Addr1><City>Springfield</City><State>IL</State><PostalCode>62701</PostalCode>"));
			add.dn();
			ibq42ds get = Engine(company);
			get.cv(add.GetRefId());
			Assert.Equal("Acme Supplies", ibq42d.a(get.GetVendorName()));
			Assert.True(get.GetEligibleFor1099());
			Assert.Equal("12-3456789", ibq42d.a(get.GetTaxIdentity()));
			Assert.Contains("<PostalCode>62701</PostalCode>", ibq42d.a(get.GetAddress()));
		}
	}
}
