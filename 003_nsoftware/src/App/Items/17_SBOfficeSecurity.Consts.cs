namespace App.Items
{
	/// <summary>Indicates the format of an office document.</summary>
	[FormatDescriptor("OfficeDocumentFormat")]
	public class OfficeDocumentFormat
	{
		/// <summary>
		/// GetDocumentFormat returns these values, with 0 for a missing or unrecognised document.
		/// </summary>
		public const int Unknown = 0;
		public const int Binary = 1;
		public const int OpenXml = 2;
		public const int OpenXps = 3;
		public const int OpenDocument = 4;
	}
}
