/*
 * Carries the results of one gateway request: an approved flag and twelve text fields such as
 * approval, AVS, CVV and error codes, and invoice, transaction and subscription ids. The
 * constructor runs Reset, so a new instance starts with approved false and a called on every
 * buffer. Setters hand the value to each buffer's P and always return 0, and getters return the
 * buffer's K. Clone copies each buffer into a new one, so the copy and the original hold separate
 * buffer objects.
 */
using System;
namespace PaymentGateway
{
	/// <summary>
	/// The reply of a recurring billing request. The fields are protected internal so that other
	/// types in the assembly can read the buffers directly.
	/// </summary>
	internal sealed class ContactDetails : ICloneable
	{
		/// <summary>
		/// Kept apart from the buffers; MemberwiseClone in Clone copies it by value, and Reset sets
		/// it back to false.
		/// </summary>
		protected internal bool approved;

		public object Clone()
		{
			// MemberwiseClone first copies approved and all buffer references; each buffer is then
			// replaced with a fresh copy, so every one of the twelve must appear here or that
			// field stays shared with the original.
			ContactDetails copy = (ContactDetails)this.MemberwiseClone();
			copy.approvalCode = CopyBuffer(this.approvalCode);
			copy.avsResult = CopyBuffer(this.avsResult);
			copy.code = CopyBuffer(this.code);
			copy.cvvResult = CopyBuffer(this.cvvResult);
			copy.data = CopyBuffer(this.data);
			copy.errorCode = CopyBuffer(this.errorCode);
			copy.errorText = CopyBuffer(this.errorText);
			copy.invoiceNumber = CopyBuffer(this.invoiceNumber);
			copy.processorCode = CopyBuffer(this.processorCode);
			copy.text = CopyBuffer(this.text);
			copy.transactionId = CopyBuffer(this.transactionId);
			copy.subscriptionId = CopyBuffer(this.subscriptionId);
			return copy;
		}

		private static TextBuffer CopyBuffer(TextBuffer source)
		{
			TextBuffer copy = new TextBuffer();
			copy.P(source.K());
			return copy;
		}

		protected internal TextBuffer approvalCode = new TextBuffer();

		protected internal TextBuffer avsResult = new TextBuffer();

		protected internal TextBuffer code = new TextBuffer();

		protected internal TextBuffer cvvResult = new TextBuffer();

		protected internal TextBuffer data = new TextBuffer();

		protected internal TextBuffer errorCode = new TextBuffer();

		protected internal TextBuffer errorText = new TextBuffer();

		protected internal TextBuffer invoiceNumber = new TextBuffer();

		protected internal TextBuffer processorCode = new TextBuffer();

		protected internal TextBuffer text = new TextBuffer();

		protected internal TextBuffer transactionId = new TextBuffer();

		protected internal TextBuffer subscriptionId = new TextBuffer();

		public ContactDetails()
		{
			this.Reset();
		}

		public int SetApproved(bool value)
		{
			approved = value;
			return 0;
		}

		/// <summary>
		/// Like every setter here, returns 0 whatever P returns, unlike the Account and Customer
		/// setters that pass P's result on.
		/// </summary>
		public int SetApprovalCode(string value)
		{
			this.approvalCode.P(value);
			return 0;
		}

		public int SetAVSResult(string value)
		{
			this.avsResult.P(value);
			return 0;
		}

		public int SetCode(string value)
		{
			this.code.P(value);
			return 0;
		}

		public int SetCVVResult(string value)
		{
			this.cvvResult.P(value);
			return 0;
		}

		public int SetData(string value)
		{
			this.data.P(value);
			return 0;
		}

		public int SetErrorCode(string value)
		{
			this.errorCode.P(value);
			return 0;
		}

		public int SetErrorText(string value)
		{
			this.errorText.P(value);
			return 0;
		}

		public int SetInvoiceNumber(string value)
		{
			this.invoiceNumber.P(value);
			return 0;
		}

		public int SetProcessorCode(string value)
		{
			this.processorCode.P(value);
			return 0;
		}

		public int SetText(string value)
		{
			this.text.P(value);
			return 0;
		}

		public int SetTransactionId(string value)
		{
			this.transactionId.P(value);
			return 0;
		}

		public int SetSubscriptionId(string value)
		{
			this.subscriptionId.P(value);
			return 0;
		}

		public bool IsApproved()
		{
			return approved;
		}

		public string GetApprovalCode()
		{
			return this.approvalCode.K();
		}

		public string GetAVSResult()
		{
			return this.avsResult.K();
		}

		public string GetCode()
		{
			return this.code.K();
		}

		public string GetCVVResult()
		{
			return this.cvvResult.K();
		}

		public string GetData()
		{
			return this.data.K();
		}

		public string GetErrorCode()
		{
			return this.errorCode.K();
		}

		public string GetErrorText()
		{
			return this.errorText.K();
		}

		public string GetInvoiceNumber()
		{
			return this.invoiceNumber.K();
		}

		public string GetProcessorCode()
		{
			return this.processorCode.K();
		}

		public string GetText()
		{
			return this.text.K();
		}

		public string GetTransactionId()
		{
			return this.transactionId.K();
		}

		public string GetSubscriptionId()
		{
			return this.subscriptionId.K();
		}

		/// <summary>
		/// Runs on construction; covers every buffer, data and subscriptionId included, and always
		/// returns 0.
		/// </summary>
		protected internal int Reset()
		{
			approved = false;
			this.approvalCode.a();
			this.avsResult.a();
			this.code.a();
			this.cvvResult.a();
			this.data.a();
			this.errorCode.a();
			this.errorText.a();
			this.invoiceNumber.a();
			this.processorCode.a();
			this.text.a();
			this.transactionId.a();
			this.subscriptionId.a();
			return 0;
		}

		/// <summary>
		/// Passes eleven of the buffers, all but data, to u on a new ValueEncoder local to this
		/// call; the method always returns 0.
		/// </summary>
		protected internal int RegisterFields()
		{
			int result = 0;
			ValueEncoder encoder = new ValueEncoder();
			encoder.u(this.approvalCode);
			encoder.u(this.avsResult);
			encoder.u(this.code);
			encoder.u(this.cvvResult);
			encoder.u(this.errorCode);
			encoder.u(this.errorText);
			encoder.u(this.invoiceNumber);
			encoder.u(this.processorCode);
			encoder.u(this.text);
			encoder.u(this.transactionId);
			encoder.u(this.subscriptionId);
			return result;
		}
	}
}
