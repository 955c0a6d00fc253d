namespace CertificateTools {
	/// <summary>
	/// One SMPP destination, absent from the shipped files and written from its callers (SmppClient's
	/// recipient list and the public SMPPRecipient): an address and its recipient type (0 = a single
	/// address, else a distribution list name, as SmppClient writes it into submit_multi).
	/// </summary>
	internal class NativeSmppRecipient : CloneableBase {
		private string address = "";
		private int recipientType;

		public NativeSmppRecipient() { }

		public NativeSmppRecipient(string address) : this(address, 0) { }

		public NativeSmppRecipient(string address, int recipientType) {
			this.address = address ?? "";
			this.recipientType = recipientType;
		}

		public string GetAddress() { return address; }

		public void SetAddress(string value) { address = value ?? ""; }

		public int GetRecipientType() { return recipientType; }

		public void SetRecipientType(int value) { recipientType = value; }
	}
}
