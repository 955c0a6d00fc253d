namespace App.Items
{
	/// <summary>Enumerates positioning anchors used during widget positioning.</summary>
	[FormatDescriptor("PDFWidgetPositionAnchor")]
	public class PdfWidgetPositionAnchor
	{
		/// <summary>Top left corner.</summary>
		public const int TopLeft = 0;
		/// <summary>
		/// These are plain codes. Only six anchors are defined, from 0 to 5.
		/// </summary>
		public const int TopCenter = 1;
		public const int TopRight = 2;
		public const int MiddleLeft = 3;
		/// <summary>Center.</summary>
		public const int Center = 4;
		public const int BottomRight = 5;
	}
}
