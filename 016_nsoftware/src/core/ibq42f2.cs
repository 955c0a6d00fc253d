// Absent runtime classes, written from the Journalentry control's calls: the journal entry engine
// (ibq42f2) and its debit/credit line lists (ibq42f3). qbXML writes and returns the lines as
// JournalDebitLine / JournalCreditLine (a modify as JournalLineMod).
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42f3 : ibq42fx {
		internal ibq42f3(object owner, ibq42d name, int addRule, int defaultRule, int option)
			: base(owner, name, name, addRule, defaultRule, option) {
			abm = name;
			AddColumn(ibq42br.aa, ibq42d.a("LineId"), ibq42d.a("TxnLineID"), 2, 2, 0, 0);
			AddColumn(ibq42br.y, ibq42d.a("Account"), ibq42d.a("AccountRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("Memo"), ibq42d.a("Memo"), 1, 1, 2, 4095);
			AddColumn(ibq42br.y, ibq42d.a("Entity"), ibq42d.a("EntityRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("BillableStatus"), ibq42d.a("BillableStatus"), 1, 1, 2, 0);
		}

		internal override ibq42d c8(int index, int mode) {
			ibq42d line = mode == 1 ? ibq42d.a("JournalLineMod") : abm;
			return ibq42d.a(ibq42d.a(ibq42d.a("<"), ibq42d.a(line, ibq42d.a(">"))), ibq42d.a(Cells(index, mode),
				ibq42d.a(ibq42d.a("</"), ibq42d.a(line, ibq42d.a(">")))));
		}

		internal override bool IsRow(XmlElement element) {
			return element.Name == ibq42d.a(abm);
		}
	}

	internal class ibq42f2 : ibq42b {
		private ibq42q idField, timeCreatedField, timeModifiedField, editSequenceField, refNumberField;
		private ibq42dn txnNumberField;
		private ibq42co txnDateField;
		private ibq42f3 debitLines, creditLines;
		private int lastFieldIndex;

		internal override ibq42d dz() {
			return ibq42d.a("JournalEntry");
		}

		public ibq42f2(object A_0, object A_1) : base(A_1) {
			if (A_0 is ibq42e7) {
				((ibq42ci)this).bo = (ibq42e7)A_0;
			}
			d0();
		}

		protected internal override void d0() {
			base.k = new ibq42do[9];
			idField = new ibq42q(this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a(""), 2, 2, 0);
			timeCreatedField = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeCreated"), ibq42d.a("TimeCreated"), 2, 2, 0);
			timeModifiedField = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeModified"), ibq42d.a("TimeModified"), 2, 2, 0);
			editSequenceField = new ibq42q(this, ibq42d.a(""), ibq42d.a("EditSequence"), ibq42d.a("EditSequence"), 2, 2, 2, 16);
			txnNumberField = new ibq42dn(this, 0, ibq42d.a("TransactionNumber"), ibq42d.a("TxnNumber"), 2, 2, 0);
			txnDateField = new ibq42co(this, ibq42d.a(""), ibq42d.a("TransactionDate"), ibq42d.a("TxnDate"), 1, 2, 2);
			refNumberField = new ibq42q(this, ibq42d.a(""), ibq42d.a("RefNumber"), ibq42d.a("RefNumber"), 1, 2, 2, 11);
			debitLines = new ibq42f3(this, ibq42d.a("JournalDebitLine"), 1, 2, 2);
			creditLines = new ibq42f3(this, ibq42d.a("JournalCreditLine"), 1, 2, 2);
			base.l = 0;
			base.k[base.l++] = idField;
			base.k[base.l++] = timeCreatedField;
			base.k[base.l++] = timeModifiedField;
			base.k[base.l++] = editSequenceField;
			base.k[base.l++] = txnNumberField;
			base.k[base.l++] = txnDateField;
			base.k[base.l++] = refNumberField;
			base.k[base.l++] = debitLines;
			base.k[base.l++] = creditLines;
			lastFieldIndex = base.l - 1;
		}

		internal override int dc() {
			return -1;
		}

		internal override int dd() {
			return lastFieldIndex;
		}

		public ibq42d GetRefId() { return idField.GetText(); }
		public ibq42d GetTransactionDate() { return txnDateField.GetText(); }
		public void SetTransactionDate(ibq42d A_0) { txnDateField.SetText(A_0); }
		public ibq42d GetRefNumber() { return refNumberField.GetText(); }
		public void SetRefNumber(ibq42d A_0) { refNumberField.SetText(A_0); }

		// Credit lines.
		public int GetCreditLineCount() { return creditLines.GetRowCount(); }
		public void SetCreditLineCount(int A_0) { creditLines.SetRowCount(A_0); }
		public ibq42d GetCreditLineAccountId(int A_0) { return creditLines.GetListId(A_0, ibq42d.a("AccountRef")); }
		public void SetCreditLineAccountId(int A_0, ibq42d A_1) { creditLines.SetListId(A_0, ibq42d.a("AccountRef"), A_1); }
		public ibq42d GetCreditLineAccountName(int A_0) { return creditLines.GetFullName(A_0, ibq42d.a("AccountRef")); }
		public void SetCreditLineAccountName(int A_0, ibq42d A_1) { creditLines.SetFullName(A_0, ibq42d.a("AccountRef"), A_1); }
		public int GetCreditLineAmount(int A_0) { return creditLines.GetCents(A_0, ibq42d.a("Amount")); }
		public void SetCreditLineAmount(int A_0, int A_1) { creditLines.SetCents(A_0, ibq42d.a("Amount"), A_1); }
		public ibq42d GetCreditLineBillableStatus(int A_0) { return creditLines.GetText(A_0, ibq42d.a("BillableStatus")); }
		public void SetCreditLineBillableStatus(int A_0, ibq42d A_1) { creditLines.SetText(A_0, ibq42d.a("BillableStatus"), A_1); }
		public ibq42d GetCreditLineClassName(int A_0) { return creditLines.GetFullName(A_0, ibq42d.a("ClassRef")); }
		public void SetCreditLineClassName(int A_0, ibq42d A_1) { creditLines.SetFullName(A_0, ibq42d.a("ClassRef"), A_1); }
		public ibq42d GetCreditLineClassId(int A_0) { return creditLines.GetListId(A_0, ibq42d.a("ClassRef")); }
		public void SetCreditLineClassId(int A_0, ibq42d A_1) { creditLines.SetListId(A_0, ibq42d.a("ClassRef"), A_1); }
		public ibq42d GetCreditLineEntityName(int A_0) { return creditLines.GetFullName(A_0, ibq42d.a("EntityRef")); }
		public void SetCreditLineEntityName(int A_0, ibq42d A_1) { creditLines.SetFullName(A_0, ibq42d.a("EntityRef"), A_1); }
		public ibq42d GetCreditLineEntityId(int A_0) { return creditLines.GetListId(A_0, ibq42d.a("EntityRef")); }
		public void SetCreditLineEntityId(int A_0, ibq42d A_1) { creditLines.SetListId(A_0, ibq42d.a("EntityRef"), A_1); }
		public ibq42d GetCreditLineMemo(int A_0) { return creditLines.GetText(A_0, ibq42d.a("Memo")); }
		public void SetCreditLineMemo(int A_0, ibq42d A_1) { creditLines.SetText(A_0, ibq42d.a("Memo"), A_1); }

		// Debit lines.
		public int GetDebitLineCount() { return debitLines.GetRowCount(); }
		public void SetDebitLineCount(int A_0) { debitLines.SetRowCount(A_0); }
		public ibq42d GetDebitLineAccountId(int A_0) { return debitLines.GetListId(A_0, ibq42d.a("AccountRef")); }
		public void SetDebitLineAccountId(int A_0, ibq42d A_1) { debitLines.SetListId(A_0, ibq42d.a("AccountRef"), A_1); }
		public ibq42d GetDebitLineAccountName(int A_0) { return debitLines.GetFullName(A_0, ibq42d.a("AccountRef")); }
		public void SetDebitLineAccountName(int A_0, ibq42d A_1) { debitLines.SetFullName(A_0, ibq42d.a("AccountRef"), A_1); }
		public int GetDebitLineAmount(int A_0) { return debitLines.GetCents(A_0, ibq42d.a("Amount")); }
		public void SetDebitLineAmount(int A_0, int A_1) { debitLines.SetCents(A_0, ibq42d.a("Amount"), A_1); }
		public ibq42d GetDebitLineBillableStatus(int A_0) { return debitLines.GetText(A_0, ibq42d.a("BillableStatus")); }
		public void SetDebitLineBillableStatus(int A_0, ibq42d A_1) { debitLines.SetText(A_0, ibq42d.a("BillableStatus"), A_1); }
		public ibq42d GetDebitLineClassName(int A_0) { return debitLines.GetFullName(A_0, ibq42d.a("ClassRef")); }
		public void SetDebitLineClassName(int A_0, ibq42d A_1) { debitLines.SetFullName(A_0, ibq42d.a("ClassRef"), A_1); }
		public ibq42d GetDebitLineClassId(int A_0) { return debitLines.GetListId(A_0, ibq42d.a("ClassRef")); }
		public void SetDebitLineClassId(int A_0, ibq42d A_1) { debitLines.SetListId(A_0, ibq42d.a("ClassRef"), A_1); }
		public ibq42d GetDebitLineEntityName(int A_0) { return debitLines.GetFullName(A_0, ibq42d.a("EntityRef")); }
		public void SetDebitLineEntityName(int A_0, ibq42d A_1) { debitLines.SetFullName(A_0, ibq42d.a("EntityRef"), A_1); }
		public ibq42d GetDebitLineEntityId(int A_0) { return debitLines.GetListId(A_0, ibq42d.a("EntityRef")); }
		public void SetDebitLineEntityId(int A_0, ibq42d A_1) { debitLines.SetListId(A_0, ibq42d.a("EntityRef"), A_1); }
		public ibq42d GetDebitLineMemo(int A_0) { return debitLines.GetText(A_0, ibq42d.a("Memo")); }
		public void SetDebitLineMemo(int A_0, ibq42d A_1) { debitLines.SetText(A_0, ibq42d.a("Memo"), A_1); }
	}
}
