/*
 * PDF signature types as integer constants 0 to 3.
 */
namespace App.Items
{
	/// <summary>PDF signature types.</summary>
	[FormatDescriptor("PDFSignatureTypes")]
	public class PdfSignatureTypes
	{
		public const int Standard = 0;
		public const int Timestamp = 1;
		public const int Certification = 2;
		public const int Approval = 3;
	}
}
