using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Qbobject: the engine the control creates (ibq42ag), on the Customer tests' sink and stand-in.
	public class QbobjectTests {
		internal class Sink : CustomerTests.Sink, ibq42fy {
		}

		static ibq42ag Engine(string company) {
			Sink sink = new Sink();
			ibq42ag engine = new ibq42ag(sink, sink);
			engine.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			engine.g(ibq42d.a("Customer"));
			return engine;
		}

		[Fact]
		public void AddsAnObjectByFieldsAndReadsQueuedQueries() {
			string company = CustomerTests.Company();
			ibq42ag add = Engine(company);
			add.a(ibq42d.a("Name"), ibq42d.a("Konrad Zuse"));
			add.a(ibq42d.a("Phone"), ibq42d.a("555-0199"));
			add.dn();
			string id = ibq42d.a(add.f(ibq42d.a("ListID")));

			ibq42ag get = Engine(company);
			get.cv(ibq42d.a(id));
			Assert.Equal("555-0199", ibq42d.a(get.f(ibq42d.a("Phone"))));

			ibq42ag queue = Engine(company);
			queue.d(ibq42d.a("<CustomerQueryRq><ListID>" + id + "</ListID></CustomerQueryRq>"));
			queue.d(ibq42d.a("<VendorQueryRq><FullName>Nobody</FullName></VendorQueryRq>"));
			queue.i();
			Assert.Equal(2, queue.d());
			Assert.Equal("Customer", ibq42d.a(queue.b(0)));
			Assert.Contains("Konrad Zuse", ibq42d.a(queue.a(0)));
			Assert.Equal(702, Assert.ThrowsAny<ibq42ez>(() => queue.a(1)).a4());
		}
	}
}
