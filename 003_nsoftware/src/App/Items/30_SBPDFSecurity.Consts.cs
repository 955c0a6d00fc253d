namespace App.Items
{
	/// <summary>Specifies screen widget image type.</summary>
	[FormatDescriptor("PDFWidgetImageType")]
	public class PdfWidgetImageType
	{
		/// <summary>No image.</summary>
		public const int None = 0;
		/// <summary>
		/// These are plain codes, and None is 0.
		/// </summary>
		public const int Bitmap = 1;
		public const int Vector = 2;
	}
}
