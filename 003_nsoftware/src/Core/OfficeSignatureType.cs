/*
 * Integer codes for the signature format of an office document, with zero for unspecified.
 */
namespace Core
{
	[ClassName("OfficeSignatureType")]
	public class OfficeSignatureType
	{
		public const int Unspecified = 0;
		public const int XmlDsig = 1;
		public const int XAdES = 2;
		public const int PAdES = 3;
		public const int CAdES = 4;
		public const int OtherSignature = 5;
	}
}
