using System;

namespace PaymentGateway
{
	/// <summary>
	/// Shipment record. Unlike the other records, it has no base class.
	/// </summary>
	internal sealed class Shipment : ICloneable
	{
		private int quantity;

		private bool isSigned;

		public object Clone()
		{
			Shipment copy = (Shipment)this.MemberwiseClone();
			copy.carrier = CopyBuffer(this.carrier);
			copy.trackingNumber = CopyBuffer(this.trackingNumber);
			copy.serviceCode = CopyBuffer(this.serviceCode);
			copy.origin = CopyBuffer(this.origin);
			copy.destination = CopyBuffer(this.destination);
			copy.notes = CopyBuffer(this.notes);
			copy.label = CopyBuffer(this.label);
			copy.reference = CopyBuffer(this.reference);
			copy.memo = CopyBuffer(this.memo);
			copy.status = CopyBuffer(this.status);
			copy.comment = CopyBuffer(this.comment);
			copy.sender = CopyBuffer(this.sender);
			return copy;
		}

		private static TextBuffer CopyBuffer(TextBuffer source)
		{
			TextBuffer copy = new TextBuffer();
			copy.P(source.K());
			return copy;
		}

		private TextBuffer carrier = new TextBuffer();

		private TextBuffer trackingNumber = new TextBuffer();

		private TextBuffer serviceCode = new TextBuffer();

		private TextBuffer origin = new TextBuffer();

		private TextBuffer destination = new TextBuffer();

		private TextBuffer notes = new TextBuffer();

		private TextBuffer label = new TextBuffer();

		private TextBuffer reference = new TextBuffer();

		private TextBuffer memo = new TextBuffer();

		private TextBuffer status = new TextBuffer();

		private TextBuffer comment = new TextBuffer();

		private TextBuffer sender = new TextBuffer();

		public Shipment()
		{
			this.Reset();
		}

		public string GetCarrier()
		{
			return this.carrier.K();
		}

		public string GetTrackingNumber()
		{
			return this.trackingNumber.K();
		}

		public string GetServiceCode()
		{
			return this.serviceCode.K();
		}

		public string GetOrigin()
		{
			return this.origin.K();
		}

		public string GetDestination()
		{
			return this.destination.K();
		}

		public string GetNotes()
		{
			return this.notes.K();
		}

		public int GetQuantity()
		{
			return quantity;
		}

		public bool GetIsSigned()
		{
			return isSigned;
		}

		public string GetLabel()
		{
			return this.label.K();
		}

		public string GetReference()
		{
			return this.reference.K();
		}

		public string GetMemo()
		{
			return this.memo.K();
		}

		public string GetStatus()
		{
			return this.status.K();
		}

		public string GetComment()
		{
			return this.comment.K();
		}

		public string GetSender()
		{
			return this.sender.K();
		}

		public int SetCarrier(string value)
		{
			return this.carrier.P(value);
		}

		public int SetTrackingNumber(string value)
		{
			return this.trackingNumber.P(value);
		}

		public int SetServiceCode(string value)
		{
			return this.serviceCode.P(value);
		}

		public int SetOrigin(string value)
		{
			return this.origin.P(value);
		}

		public int SetDestination(string value)
		{
			return this.destination.P(value);
		}

		public int SetNotes(string value)
		{
			return this.notes.P(value);
		}

		/// <summary>
		/// Stored without checks, so zero and negative quantities are accepted.
		/// </summary>
		public int SetQuantity(int value)
		{
			quantity = value;
			return 0;
		}

		public int SetIsSigned(bool value)
		{
			isSigned = value;
			return 0;
		}

		public int SetLabel(string value)
		{
			return this.label.P(value);
		}

		public int SetReference(string value)
		{
			return this.reference.P(value);
		}

		public int SetMemo(string value)
		{
			return this.memo.P(value);
		}

		public int SetStatus(string value)
		{
			return this.status.P(value);
		}

		public int SetComment(string value)
		{
			return this.comment.P(value);
		}

		public int SetSender(string value)
		{
			return this.sender.P(value);
		}

		/// <summary>
		/// Clears the text fields directly instead of going through the setters. Quantity returns
		/// to 0 and the signed flag to false.
		/// </summary>
		public int Reset()
		{
			int result = 0;
			this.carrier.a();
			this.trackingNumber.a();
			this.serviceCode.a();
			this.origin.a();
			this.destination.a();
			this.notes.a();
			this.label.a();
			this.reference.a();
			this.memo.a();
			this.status.a();
			this.comment.a();
			this.sender.a();
			quantity = 0;
			isSigned = false;
			return result;
		}
	}
}
