using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Employee: the engine the control creates (ibq42ar), on the Customer tests' sink.
	public class EmployeeTests {
		internal class Sink : CustomerTests.Sink, ibq42bm {
		}

		[Fact]
		public void PayrollInfoAndRestrictedAddressAreWrittenAndReadBack() {
			Sink sink = new Sink();
			ibq42ar employee = new ibq42ar(sink, sink);
			Assert.Equal(201, Assert.ThrowsAny<ibq42ez>(() => employee.dn()).a4());

			employee.SetEmployeeName(ibq42d.a("Grace Hopper"));
			employee.SetAddress(ibq42d.a("<Addr1>1 Navy Way</Addr1><City>Arlington</City><Country>US</Country>"));
			employee.SetPayPeriod(2);
			employee.SetEarningsCount(1);
			employee.SetEarningsWageName(0, ibq42d.a("Hourly"));
			employee.SetEarningsRate(0, 2500);
			employee.SetSickTimeAvailable(ibq42d.a("40"));
			string add = ibq42d.a(employee.bh());
			Assert.Contains("<EmployeeAddress><Addr1>1 Navy Way</Addr1><City>Arlington</City></EmployeeAddress>", add);
			Assert.Contains("<EmployeePayrollInfo><PayPeriod>Weekly</PayPeriod><Earnings><PayrollItemWageRef><FullName>Hourly</FullName>"
				+ "</PayrollItemWageRef><Rate>25.00</Rate></Earnings><SickHours><HoursAvailable>40</HoursAvailable></SickHours></EmployeePayrollInfo>", add);

			ibq42ar read = new ibq42ar(sink, sink);
			read.cx(ibq42d.a(add.Replace("EmployeeAdd>", "EmployeeRet>")));
			Assert.Equal(2, read.GetPayPeriod());
			Assert.Equal(1, read.GetEarningsCount());
			Assert.Equal("Hourly", ibq42d.a(read.GetEarningsWageName(0)));
			Assert.Equal(2500, read.GetEarningsRate(0));
		}
	}
}
