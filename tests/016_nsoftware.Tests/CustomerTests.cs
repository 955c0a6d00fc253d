using System;
using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// The Customer control refuses without a runtime licence; the tests drive the engine it creates
	// (ibq42gw), wired to an event sink as the control wires itself, against the QuickBooks stand-in.
	public class CustomerTests {
		internal class Sink : ibq42gg {
			public void b(int errorCode, ibq42d description) { }
			public void a(ibq42d message) { }
			public void a(int code, ibq42d description) { }
		}

		internal static ibq42gw Engine(string company) {
			Sink sink = new Sink();
			ibq42gw engine = new ibq42gw(sink, sink);
			engine.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			return engine;
		}

		internal static string Company() {
			return "C:\\" + Guid.NewGuid().ToString("N") + ".qbw";
		}

		[Fact]
		public void AddsTwoCustomersAndQueriesThemBack() {
			string company = Company();
			string[] ids = new string[2];
			string[] names = { "Ada Lovelace", "Alan Turing" };
			for (int i = 0; i < 2; i++) {
				ibq42gw add = Engine(company);
				add.SetCustomerName(ibq42d.a(names[i]));
				add.SetPhone(ibq42d.a("555-010" + i));
				add.dn();
				ids[i] = ibq42d.a(add.GetRefId());
				Assert.NotEqual("", ids[i]);
			}
			for (int i = 0; i < 2; i++) {
				ibq42gw get = Engine(company);
				get.cv(ibq42d.a(ids[i]));
				Assert.Equal(names[i], ibq42d.a(get.GetCustomerName()));
				Assert.Equal("555-010" + i, ibq42d.a(get.GetPhone()));
			}
			ibq42gw byName = Engine(company);
			byName.cw(ibq42d.a("Alan Turing"));
			Assert.Equal(ids[1], ibq42d.a(byName.GetRefId()));
		}

		[Fact]
		public void UnknownListIdIsAStatusError() {
			ibq42gw get = Engine(Company());
			ibq42ez error = Assert.ThrowsAny<ibq42ez>(() => get.cv(ibq42d.a("80000099-1234567890")));
			Assert.Equal(702, error.a4());
		}
	}
}
