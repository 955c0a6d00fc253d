using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Journalentry: the engine the control creates (ibq42f2), on the Customer tests' sink and stand-in.
	public class JournalentryTests {
		internal class Sink : CustomerTests.Sink, ibq42e7 {
		}

		[Fact]
		public void EntersDebitAndCreditLinesAndReadsThemBack() {
			string company = CustomerTests.Company();
			Sink sink = new Sink();
			ibq42f2 add = new ibq42f2(sink, sink);
			add.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.a(ibq42d.a("JE-1"));
			add.c(1);
			add.j(0, ibq42d.a("Rent"));
			add.a(0, 120000);
			add.f(1);
			add.c(0, ibq42d.a("Checking"));
			add.b(0, 120000);
			add.n(0, ibq42d.a("March rent"));
			add.dn();

			ibq42f2 get = new ibq42f2(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.f());
			Assert.Equal("JE-1", ibq42d.a(get.e()));
			Assert.Equal("Rent", ibq42d.a(get.u(0)));
			Assert.Equal("Checking", ibq42d.a(get.h(0)));
			Assert.Equal(120000, get.a(0));
			Assert.Equal("March rent", ibq42d.a(get.e(0)));
		}
	}
}
