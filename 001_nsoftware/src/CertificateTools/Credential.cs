using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A container for a single credential.
	/// </summary>
	internal class Credential :CloneableBase {
		/// <summary>The authentication time.</summary>
		public long AuthTime;
		/// <summary>The start time.</summary>
		public long StartTime;
		/// <summary>The end time.</summary>
		public long EndTime;
		/// <summary>The renewal limit.</summary>
		public long RenewTill;
		public bool Forwardable;
		/// <summary>The flags.</summary>
		public int Flags;

		/// <summary>Clones this container.</summary>
		/// <returns>a copy of this container</returns>
		public override object Clone() {
			// MemberwiseClone is shallow. Client, Server, SessionKey, the lists and the byte
			// arrays are shared between the copy and the original.
			return this.MemberwiseClone();
		}

		/// <summary>The client principal container.</summary>
		public PrincipalName Client = new PrincipalName();

		/// <summary>The server principal container.</summary>
		public PrincipalName Server = new PrincipalName();

		/// <summary>The session key.</summary>
		public KeyBlock SessionKey = new KeyBlock();

		/// <summary>The address list.</summary>
		public ObjectList Addresses = new ObjectList();

		/// <summary>The authorization data list.</summary>
		public ObjectList AuthData = new ObjectList();

		/// <summary>The ticket bytes.</summary>
		public byte[] Ticket = BufferDefaults.EmptyBytes;

		/// <summary>
		/// Ticket and Authenticator start as the shared empty array from BufferDefaults, not null.
		/// </summary>
		public byte[] Authenticator = BufferDefaults.EmptyBytes;
	}
}
