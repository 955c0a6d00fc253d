using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Objsearch: the engine the control creates (ibq42e8), on the Customer tests' sink and stand-in.
	public class ObjsearchTests {
		internal class Sink : CustomerTests.Sink, ibq42de {
		}

		[Fact]
		public void FindsCustomersAndARecordLoadsIntoACustomer() {
			string company = CustomerTests.Company();
			foreach (string name in new[] { "Grace Hopper", "Edsger Dijkstra" }) {
				ibq42gw add = CustomerTests.Engine(company);
				add.SetCustomerName(ibq42d.a(name));
				add.dn();
			}
			Sink sink = new Sink();
			ibq42e8 search = new ibq42e8(sink, sink);
			search.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			Assert.Equal(201, Assert.ThrowsAny<ibq42ez>(() => search.Search()).a4());

			search.SetQueryType(12);
			search.Search();
			Assert.Equal(2, search.GetResultCount());
			ibq42gw loaded = CustomerTests.Engine(company);
			loaded.cx(search.GetResultAggregate(1));
			Assert.Equal("Edsger Dijkstra", ibq42d.a(loaded.GetCustomerName()));
			Assert.Equal(ibq42d.a(search.GetResultId(1)), ibq42d.a(loaded.GetRefId()));
		}
	}
}
