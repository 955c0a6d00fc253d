using System;
using System.Collections.Generic;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	/// <summary>Receives the engine's events, as a component does.</summary>
	internal sealed class Sink : IDataReceiver {
		internal readonly List<string> Events = new List<string>();
		public void FireError(int code, string message) { Events.Add("error " + code); }
		public void FireWarning(int code, string message) { Events.Add("warning " + code); }
		public void FireStatus(string message) { Events.Add(message); }
		public void FireSSLStatus(string message) { }
		public void FireSSLServerAuthentication(byte[] certificate, string statusCode, string statusDescription, string subject, bool[] accept) { }
	}

	public class VendorTests {
		// The engine the Vendor component creates in its constructor, wired the same way.
		private static Vendor NewVendor(Sink sink, string company) {
			Vendor vendor = new Vendor(sink, new object());
			vendor.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			return vendor;
		}

		[Fact]
		public void AddsAndQueriesTwoVendors() {
			Sink sink = new Sink();
			string company = "vendors-" + Guid.NewGuid().ToString("N") + ".qbw";
			Vendor first = NewVendor(sink, company);
			first.SetVendorName("Acme Supplies");
			first.SetCompanyName("Acme Supplies Ltd");
			first.SendAdd();
			string firstId = first.GetListId();
			Assert.NotEqual("", firstId);

			Vendor second = NewVendor(sink, company);
			second.SetVendorName("Bolt Hardware");
			second.SetAccountNumber("B-42");
			second.SendAdd();
			Assert.NotEqual(firstId, second.GetListId());

			Vendor reader = NewVendor(sink, company);
			reader.SendGet(firstId);
			Assert.Equal("Acme Supplies", reader.GetVendorName());
			Assert.Equal("Acme Supplies Ltd", reader.GetCompanyName());
			reader.BuildGetByName("Bolt Hardware");
			Assert.Equal("B-42", reader.GetAccountNumber());
			Assert.Contains("Session with company file opened.", sink.Events);
		}

		[Fact]
		public void AcceptsASingleQuotedValueHoldingADoubleQuote() {
			string company = "quotes-" + Guid.NewGuid().ToString("N") + ".qbw";
			Vendor vendor = new Vendor(new Sink(), new object());
			// Single quotes around a value that holds a double quote, as the connection string's own error message advises.
			vendor.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName='The \"Best\" Tools'");
			vendor.SetVendorName("Delta Metals");
			vendor.SendAdd();
			Assert.NotEqual("", vendor.GetListId());
		}

		[Fact]
		public void DuplicateNameIsRejected() {
			string company = "dup-" + Guid.NewGuid().ToString("N") + ".qbw";
			Vendor first = NewVendor(new Sink(), company);
			first.SetVendorName("Cobalt Paper");
			first.SendAdd();
			Vendor again = NewVendor(new Sink(), company);
			again.SetVendorName("Cobalt Paper");
			// QuickBooks status 3100 (name in use) is reported as error 805.
			NativeException error = Assert.ThrowsAny<NativeException>(() => again.SendAdd());
			Assert.Equal(805, error.GetCode());
			Assert.Equal("", again.GetListId());
		}
	}
}
