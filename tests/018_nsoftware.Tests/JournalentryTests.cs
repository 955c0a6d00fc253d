using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class JournalentryTests {
		// The engine the Journalentry component creates, wired the same way.
		private static JournalEntryTxn NewEntry(string company) {
			JournalEntryTxn entry = new JournalEntryTxn(new Sink(), new object());
			entry.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			return entry;
		}

		[Fact]
		public void PostsABalancedEntryAndReadsItsLinesBack() {
			string company = "journal-" + Guid.NewGuid().ToString("N") + ".qbw";
			JournalEntryTxn entry = NewEntry(company);
			entry.SetTransactionDate("2026-12-13");
			// The lines as the component's JournalLines list adds them.
			JournalLineList lines = new JournalLineList(entry.GetJournalLines(), false);
			lines.Add(new JournalLine { LineType = JournalLineTypes.jltDebit, AccountName = "Checking", Amount = "100.00" });
			lines.Add(new JournalLine { LineType = JournalLineTypes.jltCredit, AccountName = "Owner Equity", Amount = "100.00", Memo = "Capital" });
			entry.SendAdd();

			JournalEntryTxn reader = NewEntry(company);
			reader.SendGet(entry.GetTxnId());
			JournalLineList read = new JournalLineList(reader.GetJournalLines(), false);
			Assert.Equal(2, read.Count);
			Assert.Equal(JournalLineTypes.jltCredit, read[1].LineType);
			Assert.Equal("Owner Equity", read[1].AccountName);
			Assert.Equal("Capital", read[1].Memo);
			Assert.Equal("2026-12-13", reader.GetTransactionDate());
		}
	}
}
