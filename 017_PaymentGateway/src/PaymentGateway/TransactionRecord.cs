using System;

namespace PaymentGateway
{
	/// <summary>
	/// Holds the result of a transaction. Status is a plain int that is stored without any check.
	/// </summary>
	internal sealed class TransactionRecord : ICloneable
	{
		// private data
		private TextBuffer authCode = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer orderId = new TextBuffer();
		private TextBuffer invoiceNumber = new TextBuffer();
		private TextBuffer note = new TextBuffer();
		/// <summary>
		/// The status starts at 0 unless the four-argument constructor or SetStatus assigns a
		/// different value.
		/// </summary>
		private int status = 0;
		private TextBuffer reference = new TextBuffer();

		public TransactionRecord()	{}

		/// <summary>
		/// Each overload fills the same fields as the shorter one and adds one more. Fields that
		/// are not given keep their new empty buffers.
		/// </summary>
		public TransactionRecord(string inOrderId) 
		{
			orderId.P(inOrderId);
		}

		public TransactionRecord(string inOrderId, string inInvoiceNumber)
		{
			orderId.P(inOrderId);
			invoiceNumber.P(inInvoiceNumber);
		}

		public TransactionRecord(string inOrderId, string inInvoiceNumber, string inAuthCode)
		{
			orderId.P(inOrderId);
			invoiceNumber.P(inInvoiceNumber);
			authCode.P(inAuthCode);
		}

		public TransactionRecord(string inOrderId, string inInvoiceNumber, string inAuthCode, int inStatus)
		{
			orderId.P(inOrderId);
			invoiceNumber.P(inInvoiceNumber);
			authCode.P(inAuthCode);
			status = inStatus;
		}

		public string GetAuthCode()
		{
			return authCode.K();
		}

		public string GetMemo()
		{
			return memo.K();
		}

		public string GetOrderId()
		{
			return orderId.K();
		}

		public string GetInvoiceNumber()
		{
			return invoiceNumber.K();
		}

		public string GetNote()
		{
			return note.K();
		}

		public int GetStatus()
		{
			return status;
		}

		public string GetReference()
		{
			return reference.K();
		}
		
		public int SetAuthCode(string inAuthCode)
		{
			return authCode.P(inAuthCode);
		}

		public int SetMemo(string inMemo)
		{
			return memo.P(inMemo);
		}

		public int SetOrderId(string inOrderId)
		{
			return orderId.P(inOrderId);
		}

		public int SetInvoiceNumber(string inInvoiceNumber)
		{
			return invoiceNumber.P(inInvoiceNumber);
		}

		public int SetNote(string inNote)
		{
			return note.P(inNote);
		}

		/// <summary>
		/// Any int is accepted here, and the call always returns 0.
		/// </summary>
		public int SetStatus(int inStatus)
		{
			status = inStatus;

			return 0;
		}

		public int SetReference(string inReference)
		{
			return reference.P(inReference);
		}

		/// <summary>
		/// Each buffer is copied into a new buffer, so a clone does not share buffers with the original.
		/// </summary>
		public object Clone()
		{
			TransactionRecord copy = (TransactionRecord)this.MemberwiseClone();
			copy.authCode = CopyOf(authCode);
			copy.memo = CopyOf(memo);
			copy.orderId = CopyOf(orderId);
			copy.invoiceNumber = CopyOf(invoiceNumber);
			copy.note = CopyOf(note);
			copy.reference = CopyOf(reference);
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
