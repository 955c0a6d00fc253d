/*
 * Office signature types as integer constants from None at 0 to Other at 5.
 */
namespace App.Items
{
	/// <summary>Describes types of an office signature.</summary>
	[FormatDescriptor("OfficeSignatureType")]
	public class OfficeSignatureType
	{
		public const int None = 0;
		public const int Document = 1;
		public const int Macro = 2;
		public const int Embedded = 3;
		public const int Certificate = 4;
		public const int Other = 5;
	}
}
