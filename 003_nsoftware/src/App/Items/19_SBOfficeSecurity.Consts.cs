/*
 * Office encryption types as integer constants, with None at 0 and Unsupported at 5.
 */
namespace App.Items
{
	/// <summary>Specifies the office encryption type.</summary>
	[FormatDescriptor("OfficeEncryptionType")]
	public class OfficeEncryptionType
	{
		public const int None = 0;
		public const int Standard = 1;
		public const int Agile = 2;
		public const int Rc4 = 3;
		public const int Binary = 4;
		public const int Unsupported = 5;
	}
}
