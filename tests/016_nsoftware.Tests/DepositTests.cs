using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Deposit: the engine the control creates (ibq42ej), on the Customer tests' sink and stand-in.
	public class DepositTests {
		internal class Sink : CustomerTests.Sink, ibq42bw {
		}

		[Fact]
		public void DepositsTwoLinesAndReadsThemBack() {
			string company = CustomerTests.Company();
			Sink sink = new Sink();
			ibq42ej add = new ibq42ej(sink, sink);
			add.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.h(ibq42d.a("Checking"));
			add.j(2);
			add.b(0, ibq42d.a("Sales"));
			add.a(0, 10000);
			add.b(1, ibq42d.a("Interest Income"));
			add.j(1, ibq42d.a("March"));
			add.a(1, 275);
			add.dn();

			ibq42ej get = new ibq42ej(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.n());
			Assert.Equal("Checking", ibq42d.a(get.h()));
			Assert.Equal(2, get.j());
			Assert.Equal(275, get.o(1));
		}
	}
}
