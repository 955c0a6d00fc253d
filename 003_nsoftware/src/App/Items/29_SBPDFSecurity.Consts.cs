/*
 * Changes allowed after signing, from None at 0 to Full at 3.
 */
namespace App.Items
{
	/// <summary>Allowed signature changes.</summary>
	[FormatDescriptor("PDFSignatureAllowedChange")]
	public class PdfSignatureAllowedChange
	{
		public const int None = 0;
		public const int FormFill = 1;
		public const int Annotate = 2;
		public const int Full = 3;
	}
}
