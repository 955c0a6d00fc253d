namespace CertificateTools {
	/// <summary>
	/// Plain, cipher and checksum bytes.
	/// </summary>
	internal class CryptoBlock {
		/// <summary>
		/// All three arrays start null until assigned.
		/// </summary>
		public byte[] Plain;
		public byte[] Cipher;
		public byte[] Checksum;
	}
}
