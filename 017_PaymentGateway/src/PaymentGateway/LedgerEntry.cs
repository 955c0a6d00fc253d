using System;
namespace PaymentGateway
{
	/// <summary>
	/// Ledger line: text fields plus an integer amount and sequence number.
	/// </summary>
	internal sealed class LedgerEntry : StringHelper, ICloneable
	{
		private int amount;

		private int sequence;

		public object Clone()
		{
			LedgerEntry copy = (LedgerEntry)this.MemberwiseClone();
			copy.payee = new TextBuffer();
			copy.payee.P(this.payee.K());
			copy.memo = new TextBuffer();
			copy.memo.P(this.memo.K());
			copy.category = new TextBuffer();
			copy.category.P(this.category.K());
			copy.tag = new TextBuffer();
			copy.tag.P(this.tag.K());
			copy.reference = new TextBuffer();
			copy.reference.P(this.reference.K());
			copy.note = new TextBuffer();
			copy.note.P(this.note.K());
			copy.writer = new ValueEncoder();
			return copy;
		}

		private TextBuffer payee = new TextBuffer();

		private TextBuffer memo = new TextBuffer();

		private TextBuffer category = new TextBuffer();

		private TextBuffer tag = new TextBuffer();

		private TextBuffer reference = new TextBuffer();

		private TextBuffer note = new TextBuffer();

		internal ValueEncoder writer = new ValueEncoder();

		public LedgerEntry()
			: base(new object())
		{
			this.Reset();
		}

		public int SetPayee(string value)
		{
			return this.payee.P(value);
		}

		public int SetMemo(string value)
		{
			return this.memo.P(value);
		}

		public int SetCategory(string value)
		{
			return this.category.P(value);
		}

		public int SetTag(string value)
		{
			return this.tag.P(value);
		}

		public int SetReference(string value)
		{
			return this.reference.P(value);
		}

		public int SetNote(string value)
		{
			return this.note.P(value);
		}

		/// <summary>
		/// No range check, so any int is kept, including negative amounts.
		/// </summary>
		public int SetAmount(int value)
		{
			amount = value;
			return 0;
		}

		public int SetSequence(int value)
		{
			sequence = value;
			return 0;
		}

		public string GetPayee()
		{
			return this.payee.K();
		}

		public string GetMemo()
		{
			return this.memo.K();
		}

		public string GetCategory()
		{
			return this.category.K();
		}

		public string GetTag()
		{
			return this.tag.K();
		}

		public string GetReference()
		{
			return this.reference.K();
		}

		public string GetNote()
		{
			return this.note.K();
		}

		public int GetAmount()
		{
			return amount;
		}

		public int GetSequence()
		{
			return sequence;
		}

		/// <summary>
		/// Clears everything. The order has no effect because every step is independent.
		/// </summary>
		public int Reset()
		{
			int result = 0;
			this.payee.a();
			this.memo.a();
			this.category.a();
			this.reference.a();
			this.note.a();
			this.SetAmount(0);
			this.tag.a();
			this.SetSequence(0);
			return result;
		}
	}
}
