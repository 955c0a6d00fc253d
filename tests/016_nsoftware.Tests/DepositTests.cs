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
			add.SetDepositToAccountName(ibq42d.a("Checking"));
			add.SetDepositLineCount(2);
			add.SetDepositLineAccountName(0, ibq42d.a("Sales"));
			add.SetDepositLineAmount(0, 10000);
			add.SetDepositLineAccountName(1, ibq42d.a("Interest Income"));
			add.SetDepositLineMemo(1, ibq42d.a("March"));
			add.SetDepositLineAmount(1, 275);
			add.dn();

			ibq42ej get = new ibq42ej(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.GetRefId());
			Assert.Equal("Checking", ibq42d.a(get.GetDepositToAccountName()));
			Assert.Equal(2, get.GetDepositLineCount());
			Assert.Equal(275, get.GetDepositLineAmount(1));
		}
	}
}
