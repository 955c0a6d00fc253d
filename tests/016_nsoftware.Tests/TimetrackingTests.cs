using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Timetracking: the engine the control creates (ibq42d8), on the Customer tests' sink and stand-in.
	public class TimetrackingTests {
		internal class Sink : CustomerTests.Sink, ibq42u {
		}

		[Fact]
		public void BillableTimeNeedsACustomerThenIsRecorded() {
			string company = CustomerTests.Company();
			ibq42gw customer = CustomerTests.Engine(company);
			customer.SetCustomerName(ibq42d.a("Ada Lovelace"));
			customer.dn();

			Sink sink = new Sink();
			ibq42d8 add = new ibq42d8(sink, sink);
			add.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.SetTransactionDate(ibq42d.a("2026-12-01"));
			add.SetEmployeeName(ibq42d.a("Charles Babbage"));
			add.SetDuration(ibq42d.a("PT2H30M"));
			add.SetServiceItemName(ibq42d.a("Consulting"));
			Assert.Equal(201, Assert.ThrowsAny<ibq42ez>(() => add.dn()).a4());

			add.SetCustomerName(ibq42d.a("Ada Lovelace"));
			add.dn();
			ibq42d8 get = new ibq42d8(sink, sink);
			get.aw(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.cv(add.GetRefId());
			Assert.Equal("PT2H30M", ibq42d.a(get.GetDuration()));
			Assert.Equal("Ada Lovelace", ibq42d.a(get.GetCustomerName()));
		}
	}
}
