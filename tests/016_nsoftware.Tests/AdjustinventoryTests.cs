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
			add.SetAccountName(ibq42d.a("Inventory Adjustments"));
			add.SetAdjustmentCount(1);
			add.SetAdjustmentItemName(0, ibq42d.a("Widget"));
			add.by(ibq42d.a("Adjustments.QuantityDifference[0]=-3"));
			add.dn();

			ibq42dj get = new ibq42dj(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.GetRefId());
			Assert.Equal(1, get.GetAdjustmentCount());
			Assert.Equal("Widget", ibq42d.a(get.GetAdjustmentItemName(0)));
			Assert.Equal(-3, get.GetAdjustmentQuantityDifference(0));
			Assert.Equal("-3", ibq42d.a(get.by(ibq42d.a("Adjustments.QuantityDifference[0]"))));
		}
	}
}
