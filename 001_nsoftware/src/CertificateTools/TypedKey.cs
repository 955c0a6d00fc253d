namespace CertificateTools {
	/// <summary>
	/// A key container with type and version.
	/// </summary>
	internal class TypedKey {
		/// <summary>The key type, or -1.</summary>
		public int KeyType = -1;
		/// <summary>The version of the key, or -1.</summary>
		public int KeyVersion = -1;
		/// <summary>
		/// The data constructor fills Data, not Key. Key stays empty and KeyVersion stays -1.
		/// </summary>
		public TextBuffer Data = new TextBuffer();
		/// <summary>The key bytes.</summary>
		public byte[] Key = ByteConstants.Empty;

		/// <summary>Create a new empty key.</summary>
		public TypedKey() {
		}

		/// <summary>Create a new key.</summary>
		/// <param name="type">key type, or -1</param>
		/// <param name="data">data bytes</param>
		public TypedKey(int type, byte[] data) {
			KeyType = type;
			Data.SetBytes(data);
		}
	}
}
