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
			engine.SetObjectName(ibq42d.a("Customer"));
			return engine;
		}

		[Fact]
		public void AddsAnObjectByFieldsAndReadsQueuedQueries() {
			string company = CustomerTests.Company();
			ibq42ag add = Engine(company);
			add.AddProperty(ibq42d.a("Name"), ibq42d.a("Konrad Zuse"));
			add.AddProperty(ibq42d.a("Phone"), ibq42d.a("555-0199"));
			add.dn();
			string id = ibq42d.a(add.GetProperty(ibq42d.a("ListID")));

			ibq42ag get = Engine(company);
			get.cv(ibq42d.a(id));
			Assert.Equal("555-0199", ibq42d.a(get.GetProperty(ibq42d.a("Phone"))));

			ibq42ag queue = Engine(company);
			queue.Queue(ibq42d.a("<CustomerQueryRq><ListID>" + id + "</ListID></CustomerQueryRq>"));
			queue.Queue(ibq42d.a("<VendorQueryRq><FullName>Nobody</FullName></VendorQueryRq>"));
			queue.ProcessQueue();
			Assert.Equal(2, queue.GetResultCount());
			Assert.Equal("Customer", ibq42d.a(queue.GetResultObjName(0)));
			Assert.Contains("Konrad Zuse", ibq42d.a(queue.GetResultAggregate(0)));
			Assert.Equal(702, Assert.ThrowsAny<ibq42ez>(() => queue.GetResultAggregate(1)).a4());
		}
	}
}
