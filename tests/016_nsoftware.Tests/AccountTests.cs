using System.Collections.Generic;
using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Account: the engine the control creates (AccountEngine over ibq42a9), its events through the
	// control's readable sink, against the QuickBooks stand-in.
	public class AccountTests {
		internal class Host : IControlHost {
			internal readonly List<string> messages = new List<string>();
			public void fireError(int errorCode, ibq42d description) { }
			public void fireMessage(ibq42d message) { messages.Add(ibq42d.a(message)); }
			public void fireWarning(int code, ibq42d description) { }
		}

		[Fact]
		public void AddsABankAccountAndGetsItByName() {
			string company = CustomerTests.Company();
			Host host = new Host();
			AccountEngine add = new AccountEngine(host, host);
			add.SetQBConnectionString(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			add.SetAccountName(ibq42d.a("Operating"));
			add.SetAccountType(3);
			add.SetAccountNumber(ibq42d.a("1010"));
			add.DoAdd();
			Assert.NotEmpty(host.messages);

			AccountEngine get = new AccountEngine(host, host);
			get.SetQBConnectionString(ibq42d.a("ApplicationName='Tests' CompanyFile='" + company + "'"));
			get.DoGetByName(ibq42d.a("Operating"));
			Assert.Equal(ibq42d.a(add.GetRefId()), ibq42d.a(get.GetRefId()));
			Assert.Equal(3, get.GetAccountType());
			Assert.Equal("1010", ibq42d.a(get.GetAccountNumber()));
		}
	}
}
