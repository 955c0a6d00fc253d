/*
 * Carries the result of a gateway submission: an approved flag and twelve text fields. These
 * include approval, AVS, CVV and error codes, a document id, invoice and transaction ids, and a
 * payload. The constructor runs Reset, every setter returns 0 whatever its buffer's P returns, and
 * getters return each buffer's K. The payload is the only field with two setters, one for a string
 * and one for a byte array. Clone is shallow, unlike the copy-per-buffer Clone of ContactDetails.
 */
using System;
namespace PaymentGateway
{
	internal sealed partial class Submission : ICloneable
	{
		protected internal bool approved;

		public object Clone()
		{
			// MemberwiseClone copies approved by value but keeps all twelve TextBuffer references
			// as they are, so the clone and the original point at the same buffers.
			return this.MemberwiseClone();
		}

		protected internal TextBuffer approvalCode = new TextBuffer();

		protected internal TextBuffer documentId = new TextBuffer();

		protected internal TextBuffer avsResult = new TextBuffer();

		protected internal TextBuffer code = new TextBuffer();

		protected internal TextBuffer cvvResult = new TextBuffer();

		protected internal TextBuffer payload = new TextBuffer();

		protected internal TextBuffer errorCode = new TextBuffer();

		protected internal TextBuffer errorText = new TextBuffer();

		protected internal TextBuffer invoiceNumber = new TextBuffer();

		protected internal TextBuffer processorCode = new TextBuffer();

		protected internal TextBuffer text = new TextBuffer();

		protected internal TextBuffer transactionId = new TextBuffer();

		public Submission()
		{
			this.Reset();
		}

		public int SetApproved(bool value)
		{
			approved = value;
			return 0;
		}

		public int SetApprovalCode(string value)
		{
			this.approvalCode.P(value);
			return 0;
		}

		public int SetDocumentId(string value)
		{
			this.documentId.P(value);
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

		public int SetPayload(string value)
		{
			this.payload.P(value);
			return 0;
		}

		public int SetPayloadBytes(byte[] value)
		{
			// Uses the byte-array overload of a on the payload buffer instead of P, while Reset
			// calls the parameterless a on the same buffer.
			this.payload.a(value);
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

		public bool IsApproved()
		{
			return approved;
		}

		public string GetApprovalCode()
		{
			return this.approvalCode.K();
		}

		public string GetDocumentId()
		{
			return this.documentId.K();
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

		/// <summary>
		/// Returns the buffer's K whether the payload came from SetPayload or SetPayloadBytes.
		/// </summary>
		public string GetPayload()
		{
			return this.payload.K();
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

		/// <summary>
		/// Covers all twelve buffers, payload included, sets approved to false and returns 0.
		/// </summary>
		protected internal int Reset()
		{
			approved = false;
			this.approvalCode.a();
			this.documentId.a();
			this.avsResult.a();
			this.code.a();
			this.cvvResult.a();
			this.payload.a();
			this.errorCode.a();
			this.errorText.a();
			this.invoiceNumber.a();
			this.processorCode.a();
			this.text.a();
			this.transactionId.a();
			return 0;
		}

		protected internal int RegisterFields()
		{
			// Passes eleven buffers, every one but payload, to u on a ValueEncoder created for
			// this call alone; always returns 0.
			int result = 0;
			ValueEncoder encoder = new ValueEncoder();
			encoder.u(this.approvalCode);
			encoder.u(this.documentId);
			encoder.u(this.avsResult);
			encoder.u(this.code);
			encoder.u(this.cvvResult);
			encoder.u(this.errorCode);
			encoder.u(this.errorText);
			encoder.u(this.invoiceNumber);
			encoder.u(this.processorCode);
			encoder.u(this.text);
			encoder.u(this.transactionId);
			return result;
		}
	}
}
