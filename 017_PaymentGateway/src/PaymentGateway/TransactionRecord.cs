using System;

namespace PaymentGateway
{
	/// <summary>
	/// Holds one order line. Quantity is a plain int that is stored without any check.
	/// </summary>
	internal sealed class TransactionRecord : ICloneable
	{
		// private data
		private TextBuffer amount = new TextBuffer();
		private TextBuffer description = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		private TextBuffer number = new TextBuffer();
		private TextBuffer note = new TextBuffer();
		/// <summary>
		/// The quantity starts at 0 unless the four-argument constructor or SetQuantity assigns a
		/// different value.
		/// </summary>
		private int quantity = 0;
		private TextBuffer taxAmount = new TextBuffer();

		public TransactionRecord()	{}

		/// <summary>
		/// Each overload fills the same fields as the shorter one and adds one more. Fields that
		/// are not given keep their new empty buffers.
		/// </summary>
		public TransactionRecord(string inName) 
		{
			name.P(inName);
		}

		public TransactionRecord(string inName, string inNumber)
		{
			name.P(inName);
			number.P(inNumber);
		}

		public TransactionRecord(string inName, string inNumber, string inAmount)
		{
			name.P(inName);
			number.P(inNumber);
			amount.P(inAmount);
		}

		public TransactionRecord(string inName, string inNumber, string inAmount, int inQuantity)
		{
			name.P(inName);
			number.P(inNumber);
			amount.P(inAmount);
			quantity = inQuantity;
		}

		public string GetAmount()
		{
			return amount.K();
		}

		public string GetDescription()
		{
			return description.K();
		}

		public string GetName()
		{
			return name.K();
		}

		public string GetNumber()
		{
			return number.K();
		}

		public string GetNote()
		{
			return note.K();
		}

		public int GetQuantity()
		{
			return quantity;
		}

		public string GetTaxAmount()
		{
			return taxAmount.K();
		}
		
		public int SetAmount(string inAmount)
		{
			return amount.P(inAmount);
		}

		public int SetDescription(string inDescription)
		{
			return description.P(inDescription);
		}

		public int SetName(string inName)
		{
			return name.P(inName);
		}

		public int SetNumber(string inNumber)
		{
			return number.P(inNumber);
		}

		public int SetNote(string inNote)
		{
			return note.P(inNote);
		}

		/// <summary>
		/// Any int is accepted here, and the call always returns 0.
		/// </summary>
		public int SetQuantity(int inQuantity)
		{
			quantity = inQuantity;

			return 0;
		}

		public int SetTaxAmount(string inTaxAmount)
		{
			return taxAmount.P(inTaxAmount);
		}

		/// <summary>
		/// Each buffer is copied into a new buffer, so a clone does not share buffers with the original.
		/// </summary>
		public object Clone()
		{
			TransactionRecord copy = (TransactionRecord)this.MemberwiseClone();
			copy.amount = CopyOf(amount);
			copy.description = CopyOf(description);
			copy.name = CopyOf(name);
			copy.number = CopyOf(number);
			copy.note = CopyOf(note);
			copy.taxAmount = CopyOf(taxAmount);
			return copy;
		}

		private static TextBuffer CopyOf(TextBuffer source)
		{
			TextBuffer copy = new TextBuffer();
			copy.P(source.K());
			return copy;
		}
	}
}
