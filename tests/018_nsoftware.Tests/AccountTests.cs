using System;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	public class AccountTests {
		// The engine the Account component creates, wired the same way.
		private static AccountRecord NewAccount(string company) {
			AccountRecord account = new AccountRecord(new Sink(), new object());
			account.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			return account;
		}

		[Fact]
		public void AddsABankAccountAndFindsItByName() {
			string company = "accounts-" + Guid.NewGuid().ToString("N") + ".qbw";
			AccountRecord account = NewAccount(company);
			account.SetAccountName("Operating");
			account.SetAccountType((int) nsoftware.ZenviRio.AccountTypeTypes.atBank);
			account.SetAccountNumber("1010");
			account.SendAdd();
			Assert.NotEqual("", account.GetListId());

			AccountRecord reader = NewAccount(company);
			reader.BuildGetByName("Operating");
			Assert.Equal(account.GetListId(), reader.GetListId());
			Assert.Equal(nsoftware.ZenviRio.AccountTypeTypes.atBank, (nsoftware.ZenviRio.AccountTypeTypes) reader.GetAccountType());
			Assert.Equal("1010", reader.GetAccountNumber());
		}

		[Fact]
		public void OnlineRequestLeavesOutFieldsTheOnlineEditionLacks() {
			// A session ticket puts the engine on the online-edition path; offline mode only builds the request.
			AccountRecord account = new AccountRecord(new Sink(), new object());
			account.SetConnectionString("QBOESessionTicket=\"T-1\" ApplicationName=\"Tests\"");
			account.SetRequestMode(1);
			account.SetAccountName("Operating");
			account.SetAccountType((int) nsoftware.ZenviRio.AccountTypeTypes.atBank);
			account.SetBankNumber("12-34");
			account.SendAdd();
			Assert.Contains("<Name>Operating</Name>", account.RequestXml);
			Assert.DoesNotContain("BankNumber", account.RequestXml);
		}

		[Fact]
		public void AddsAClassListEntryAndFindsItByName() {
			string company = "lists-" + Guid.NewGuid().ToString("N") + ".qbw";
			// The engine the Qblists component creates, wired the same way.
			ListRecord entry = new ListRecord(new Sink(), new object());
			entry.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			entry.SetListType((int) nsoftware.ZenviRio.QblistsListTypes.ltClass);
			entry.SetDisplayName("Retail");
			entry.SendAdd();

			ListRecord reader = new ListRecord(new Sink(), new object());
			reader.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			reader.SetListType((int) nsoftware.ZenviRio.QblistsListTypes.ltClass);
			reader.BuildGetByName("Retail");
			Assert.NotEqual("", entry.GetListId());
			Assert.Equal(entry.GetListId(), reader.GetListId());
			Assert.Equal("Retail", reader.GetDisplayName());
		}
	}
}
