/*
 * Rendering options are bit flags, each a distinct power of two, so they combine with OR; for
 * example, Border with Caption is 5.
 */
namespace App.Items
{
	/// <summary>Widget rendering options.</summary>
	[FormatDescriptor("PDFWidgetRenderOptions")]
	public class PdfWidgetRenderOptions
	{
		/// <summary>No rendering options.</summary>
		public const int None = 0;
		public const int Border = 1;
		public const int Background = 2;
		public const int Caption = 4;
		public const int Icon = 8;
		public const int Shadow = 16;
		public const int Highlight = 32;
	}
}
