namespace CertificateTools {
	/// <summary>
	/// A single entry read from a credential cache.
	/// </summary>
	internal class CredentialEntry {
		/// <summary>The total length of the entry.</summary>
		public int TotalLength;

		/// <summary>The number of name components.</summary>
		public int ComponentCount;

		/// <summary>Create a new empty entry.</summary>
		public CredentialEntry() {
			TotalLength = 0;
			ComponentCount = 0;
			NameType = 0;
			StartTime = 0;
			EndTime = 0;
			RenewTill = 0;
			EncryptionType = 0;
		}

		/// <summary>The realm.</summary>
		public TextBuffer Realm = new TextBuffer();

		/// <summary>The name components.</summary>
		public StringList Components = new StringList();

		/// <summary>The name type (not read for version 1).</summary>
		public int NameType;

		public int StartTime;

		public int EndTime;

		/// <summary>The key.</summary>
		public ByteBuffer Key = new ByteBuffer();

		public int RenewTill;

		public int EncryptionType;

		/// <summary>
		/// Read the entry from the buffer.
		/// </summary>
		public void Read(int version, FrameBuffer buffer) {
			// The length is read before the start position is taken, so the position marks the
			// first byte counted by that length.
			int length = buffer.ReadInt();
			TotalLength = length;
			int position = buffer.GetPosition();
			ComponentCount = buffer.ReadLength();
			Realm.SetBytes(buffer.ReadBytes(buffer.ReadLength()));
			int keyLength;
			for (int st = 0; st < ComponentCount; st++) {
				Components.Add(StringUtil.FromBytes(buffer.ReadBytes(buffer.ReadLength())));
			}
			// Version 1 entries carry no name type, so NameType stays 0 for them.
			if (version != 1) {
				NameType = buffer.ReadInt();
			}
			StartTime = buffer.ReadInt();
			EndTime = buffer.ReadShort();
			EncryptionType = buffer.ReadLength();
			keyLength = buffer.ReadLength();
			Key.Set(buffer.ReadBytes(keyLength), keyLength);
			// Bytes left in this entry are length minus bytes consumed since position. RenewTill
			// is read only when at least 4 remain. Example: length 60 with 56 consumed leaves 4,
			// so it is read.
			if (length - buffer.GetPosition() + position >= 4) {
				RenewTill = buffer.ReadInt();
			}
		}
	}
}
