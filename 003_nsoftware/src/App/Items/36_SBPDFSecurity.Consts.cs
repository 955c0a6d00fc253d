namespace App.Items
{
	/// <summary>Describe the document permissions supplied with the PDF file (if any).</summary>
	[FormatDescriptor("PDFEncryptionPermissions")]
	public class PdfEncryptionPermissions
	{
		/// <summary>
		/// These are single bit flags that can be combined. For example, Print | Copy = 5.
		/// </summary>
		public const int Print = 1;
		public const int Modify = 2;
		public const int Copy = 4;
		public const int Annotate = 8;
		public const int Forms = 16;
		public const int Extract = 32;
		public const int Assemble = 64;
		public const int PrintHighQuality = 128;
	}
}
