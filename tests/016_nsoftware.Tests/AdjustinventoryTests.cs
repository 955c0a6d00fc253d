using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Adjustinventory: the engine the control creates (ibq42dj), on the Customer tests' sink and stand-in.
	public class AdjustinventoryTests {
		internal class Sink : CustomerTests.Sink, ibq42d9 {
		}

		[Fact]
		public void AdjustsAQuantitySetThroughConfigAndReadsItBack() {
			string company = CustomerTests.Company();
			Sink sink = new Sink();
			ibq42dj add = new ibq42dj(sink, sink);
			add.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.a(ibq42d.a("Inventory Adjustments"));
			add.f(1);
			add.a(0, ibq42d.a("Widget"));
			add.by(ibq42d.a("Adjustments.QuantityDifference[0]=-3"));
			add.dn();

			ibq42dj get = new ibq42dj(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.c());
			Assert.Equal(1, get.d());
			Assert.Equal("Widget", ibq42d.a(get.b(0)));
			Assert.Equal(-3, get.g(0));
			Assert.Equal("-3", ibq42d.a(get.by(ibq42d.a("Adjustments.QuantityDifference[0]"))));
		}
	}
}
