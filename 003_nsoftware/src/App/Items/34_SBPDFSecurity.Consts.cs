namespace App.Items
{
	/// <summary>Widely used PDF encryption types.</summary>
	[FormatDescriptor("PDFEncryptionType")]
	public class PdfEncryptionType
	{
		/// <summary>No encryption is used.</summary>
		public const int None = 0;
		/// <summary>RC4 encryption is used.</summary>
		public const int Rc4 = 1;
		/// <summary>AES is used for encryption.</summary>
		public const int Aes = 2;
	}
}
