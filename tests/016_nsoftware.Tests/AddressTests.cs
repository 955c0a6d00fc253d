using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Address: the engine the control creates (ibq42er), its parts and aggregate either way round.
	public class AddressTests {
		[Fact]
		public void PartsAndAggregateGoEitherWay() {
			nsoftware.IBizQB.ibq42er address = new nsoftware.IBizQB.Address().obj;
			address.SetAggregate(ibq42d.a("<Addr1>1 Main St</Addr1><City>Leeds</City><Country>UK</Country>"));
			Assert.Equal("1 Main St", ibq42d.a(address.GetLine1()));
			Assert.Equal("UK", ibq42d.a(address.GetCountry()));
			address.SetState(ibq42d.a("W & Y"));
			Assert.Equal("<Addr1>1 Main St</Addr1><City>Leeds</City><State>W &amp; Y</State><Country>UK</Country>", ibq42d.a(address.GetAggregate()));
		}
	}
}
