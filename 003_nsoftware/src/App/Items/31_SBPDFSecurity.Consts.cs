namespace App.Items
{
	/// <summary>Specifies backgound style of a PDF form widget.</summary>
	[FormatDescriptor("PDFWidgetBackgroundStyle")]
	public class PdfWidgetBackgroundStyle
	{
		/// <summary>No background.</summary>
		public const int None = 0;
		/// <summary>Monocolour background.</summary>
		public const int Solid = 1;
		/// <summary>
		/// These are plain codes, and None is 0.
		/// </summary>
		public const int Gradient = 2;
	}
}
