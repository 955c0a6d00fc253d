namespace App.Items
{
	/// <summary>Specifies text object encoding types.</summary>
	[FormatDescriptor("PDFTextObjectEncoding")]
	public class PdfTextObjectEncoding
	{
		/// <summary>
		/// These are plain codes starting at 0.
		/// </summary>
		public const int Standard = 0;
		public const int Unicode = 1;
		public const int Raw = 2;
	}
}
