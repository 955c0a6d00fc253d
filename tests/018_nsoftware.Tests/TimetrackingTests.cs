using System;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	public class TimetrackingTests {
		private const string Connection = "CompanyFile=\"{0}\" ApplicationName=\"Tests\"";

		// The engine the Timetracking component creates, wired the same way.
		private static TimeTrackingTransaction NewEntry(string company) {
			TimeTrackingTransaction entry = new TimeTrackingTransaction(new Sink(), new object());
			entry.SetConnectionString(string.Format(Connection, company));
			return entry;
		}

		[Fact]
		public void TracksTimeForAVendorAndReadsItBack() {
			string company = "time-" + Guid.NewGuid().ToString("N") + ".qbw";
			Vendor vendor = new Vendor(new Sink(), new object());
			vendor.SetConnectionString(string.Format(Connection, company));
			vendor.SetVendorName("Eve Hart");
			vendor.SendAdd();

			TimeTrackingTransaction entry = NewEntry(company);
			entry.SetTransactionDate("2026-12-13");
			entry.SetEmployeeName("Eve Hart");
			entry.SetDuration("150");
			entry.SetNotes("Site visit");
			entry.SendAdd();

			TimeTrackingTransaction reader = NewEntry(company);
			reader.SendGet(entry.GetTxnId());
			Assert.Equal("Eve Hart", reader.GetEmployeeName());
			Assert.Equal(vendor.GetListId(), reader.GetEmployeeId());
			Assert.Equal("2:30", reader.GetDuration());
			Assert.Equal("Site visit", reader.GetNotes());
		}

		[Fact]
		public void MalformedDurationIsRefused() {
			Assert.Equal(110, Assert.ThrowsAny<NativeException>(() => NewEntry("time.qbw").SetDuration("PTxH")).GetCode());
		}
	}
}
