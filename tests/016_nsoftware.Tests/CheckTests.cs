using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Check: the engine the control creates (ibq42b8), on the Customer tests' sink and stand-in.
	public class CheckTests {
		internal class Sink : CustomerTests.Sink, ibq42dg, ibq42e2 {
		}

		static void Connect(ibq42ci engine, string company) {
			engine.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
		}

		[Fact]
		public void WritesACheckToAVendorWithTwoExpenseLines() {
			string company = CustomerTests.Company();
			Sink sink = new Sink();
			ibq42ds vendor = new ibq42ds(sink, sink);
			Connect(vendor, company);
			vendor.SetVendorName(ibq42d.a("Paper Mill"));
			vendor.dn();

			ibq42b8 check = new ibq42b8(sink, sink);
			Connect(check, company);
			check.SetPayeeName(ibq42d.a("Paper Mill"));
			check.SetAccountName(ibq42d.a("Checking"));
			check.SetTransactionDate(ibq42d.a("2026-12-01"));
			check.SetExpenseCount(2);
			check.SetExpenseAccountName(0, ibq42d.a("Office Supplies"));
			check.SetExpenseAmount(0, 1250);
			check.SetExpenseMemo(0, ibq42d.a("paper"));
			check.SetExpenseAccountName(1, ibq42d.a("Postage"));
			check.SetExpenseAmount(1, 500);
			check.dn();

			ibq42b8 get = new ibq42b8(sink, sink);
			Connect(get, company);
			get.cv(check.GetRefId());
			Assert.Equal(ibq42d.a(vendor.GetRefId()), ibq42d.a(get.GetPayeeId()));
			Assert.Equal(2, get.GetExpenseCount());
			Assert.Equal("paper", ibq42d.a(get.GetExpenseMemo(0)));
			Assert.Equal("Postage", ibq42d.a(get.GetExpenseAccountName(1)));
			Assert.Equal(500, get.GetExpenseAmount(1));
		}
	}
}
