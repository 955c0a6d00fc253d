/*
 * Integer codes for the kind of office document, with zero for unknown and four for any other
 * format.
 */
namespace Core
{
	[ClassName("OfficeDocumentFormat")]
	public class OfficeDocumentFormat
	{
		public const int Unknown = 0;
		public const int WordprocessingDocument = 1;
		public const int SpreadsheetDocument = 2;
		public const int PresentationDocument = 3;
		public const int OtherDocument = 4;
	}
}
