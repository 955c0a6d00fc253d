using System;
namespace PaymentGateway
{
	/// <summary>
	/// Submission record. The payload can be set from text or from raw bytes.
	/// </summary>
	internal sealed partial class Submission : ICloneable
	{
		protected internal bool isQueued;

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		protected internal TextBuffer sourceSystem = new TextBuffer();

		protected internal TextBuffer documentId = new TextBuffer();

		protected internal TextBuffer batchId = new TextBuffer();

		protected internal TextBuffer customerCode = new TextBuffer();

		protected internal TextBuffer channel = new TextBuffer();

		protected internal TextBuffer payload = new TextBuffer();

		protected internal TextBuffer reference = new TextBuffer();

		protected internal TextBuffer comment = new TextBuffer();

		protected internal TextBuffer priority = new TextBuffer();

		protected internal TextBuffer owner = new TextBuffer();

		protected internal TextBuffer status = new TextBuffer();

		protected internal TextBuffer signature = new TextBuffer();

		public Submission()
		{
			this.Reset();
		}

		public int SetApproved(bool value)
		{
			isQueued = value;
			return 0;
		}

		/// <summary>
		/// Every setter here returns 0 whatever the buffer call returns.
		/// </summary>
		public int SetApprovalCode(string value)
		{
			this.sourceSystem.P(value);
			return 0;
		}

		public int SetDocumentId(string value)
		{
			this.documentId.P(value);
			return 0;
		}

		public int SetAVSResult(string value)
		{
			this.batchId.P(value);
			return 0;
		}

		public int SetCode(string value)
		{
			this.customerCode.P(value);
			return 0;
		}

		public int SetCVVResult(string value)
		{
			this.channel.P(value);
			return 0;
		}

		public int SetPayload(string value)
		{
			this.payload.P(value);
			return 0;
		}

		/// <summary>
		/// Fills the payload from bytes. The value is then read back as text through GetPayload.
		/// </summary>
		public int SetPayloadBytes(byte[] value)
		{
			this.payload.a(value);
			return 0;
		}

		public int SetErrorCode(string value)
		{
			this.reference.P(value);
			return 0;
		}

		public int SetErrorText(string value)
		{
			this.comment.P(value);
			return 0;
		}

		public int SetInvoiceNumber(string value)
		{
			this.priority.P(value);
			return 0;
		}

		public int SetProcessorCode(string value)
		{
			this.owner.P(value);
			return 0;
		}

		public int SetText(string value)
		{
			this.status.P(value);
			return 0;
		}

		public int SetTransactionId(string value)
		{
			this.signature.P(value);
			return 0;
		}

		public bool IsApproved()
		{
			return isQueued;
		}

		public string GetApprovalCode()
		{
			return this.sourceSystem.K();
		}

		public string GetDocumentId()
		{
			return this.documentId.K();
		}

		public string GetAVSResult()
		{
			return this.batchId.K();
		}

		public string GetCode()
		{
			return this.customerCode.K();
		}

		public string GetCVVResult()
		{
			return this.channel.K();
		}

		public string GetPayload()
		{
			return this.payload.K();
		}

		public string GetErrorCode()
		{
			return this.reference.K();
		}

		public string GetErrorText()
		{
			return this.comment.K();
		}

		public string GetInvoiceNumber()
		{
			return this.priority.K();
		}

		public string GetProcessorCode()
		{
			return this.owner.K();
		}

		public string GetText()
		{
			return this.status.K();
		}

		public string GetTransactionId()
		{
			return this.signature.K();
		}

		/// <summary>
		/// Clears all twelve text buffers and the queued flag.
		/// </summary>
		protected internal int Reset()
		{
			isQueued = false;
			this.sourceSystem.a();
			this.documentId.a();
			this.batchId.a();
			this.customerCode.a();
			this.channel.a();
			this.payload.a();
			this.reference.a();
			this.comment.a();
			this.priority.a();
			this.owner.a();
			this.status.a();
			this.signature.a();
			return 0;
		}

		/// <summary>
		/// Passes every text field except the payload to a new encoder. The result is always 0.
		/// </summary>
		protected internal int RegisterFields()
		{
			int result = 0;
			ValueEncoder encoder = new ValueEncoder();
			encoder.u(this.sourceSystem);
			encoder.u(this.documentId);
			encoder.u(this.batchId);
			encoder.u(this.customerCode);
			encoder.u(this.channel);
			encoder.u(this.reference);
			encoder.u(this.comment);
			encoder.u(this.priority);
			encoder.u(this.owner);
			encoder.u(this.status);
			encoder.u(this.signature);
			return result;
		}
	}
}
