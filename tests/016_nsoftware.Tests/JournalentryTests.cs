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
			add.SetRefNumber(ibq42d.a("JE-1"));
			add.SetDebitLineCount(1);
			add.SetDebitLineAccountName(0, ibq42d.a("Rent"));
			add.SetDebitLineAmount(0, 120000);
			add.SetCreditLineCount(1);
			add.SetCreditLineAccountName(0, ibq42d.a("Checking"));
			add.SetCreditLineAmount(0, 120000);
			add.SetCreditLineMemo(0, ibq42d.a("March rent"));
			add.dn();

			ibq42f2 get = new ibq42f2(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.GetRefId());
			Assert.Equal("JE-1", ibq42d.a(get.GetRefNumber()));
			Assert.Equal("Rent", ibq42d.a(get.GetDebitLineAccountName(0)));
			Assert.Equal("Checking", ibq42d.a(get.GetCreditLineAccountName(0)));
			Assert.Equal(120000, get.GetCreditLineAmount(0));
			Assert.Equal("March rent", ibq42d.a(get.GetCreditLineMemo(0)));
		}
	}
}
