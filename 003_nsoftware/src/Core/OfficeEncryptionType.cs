/*
 * Integer codes for an office document's encryption scheme, with zero for none and five for any
 * other.
 */
namespace Core
{
	[ClassName("OfficeEncryptionType")]
	public class OfficeEncryptionType
	{
		public const int None = 0;
		public const int Standard = 1;
		public const int Agile = 2;
		public const int Xor = 3;
		public const int Rc4 = 4;
		public const int OtherEncryption = 5;
	}
}
