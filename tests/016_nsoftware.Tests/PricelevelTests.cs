using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// The Pricelevel control's engine (ibq42ee) with its per-item list (ibq42aq), against the stand-in.
	public class PricelevelTests {
		[Fact]
		public void AddsAPerItemPriceLevel() {
			string company = CustomerTests.Company();
			CustomerTests.Sink sink = new CustomerTests.Sink();
			ibq42ee add = new ibq42ee(sink, sink);
			add.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.SetPriceLevelName(ibq42d.a("Wholesale"));
			add.SetItemCount(1);
			add.SetItemName(0, ibq42d.a("Widget"));
			ibq42ez missing = Assert.ThrowsAny<ibq42ez>(() => add.dn());
			Assert.Equal(201, missing.a4());
			add.SetItemCustomPrice(0, 1999);
			Assert.Contains("<PriceLevelPerItem><ItemRef><FullName>Widget</FullName></ItemRef><CustomPrice>19.99</CustomPrice></PriceLevelPerItem>", ibq42d.a(add.bh()));
			add.dn();

			ibq42ee get = new ibq42ee(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.GetRefId());
			Assert.Equal("Wholesale", ibq42d.a(get.GetPriceLevelName()));
		}

		[Fact]
		public void TakesALaterRequestVersion() {
			CustomerTests.Sink sink = new CustomerTests.Sink();
			ibq42ee level = new ibq42ee(sink, sink);
			level.cu(ibq42d.a("5.0"));
			Assert.Equal("5.0", ibq42d.a(level.bz()));
		}
	}
}
