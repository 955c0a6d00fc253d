/*
 * Integer codes for certificate file formats, with Unknown as zero.
 */
namespace Core
{
    [ClassName("CertFileFormat")]
	public class CertFileFormat  /* enum */
	{
		public const int
			Unknown = 0,
			Der = 1,
			Pem = 2,
			Pkcs7 = 3,
			Pkcs12 = 4,
			Spc = 5,
			Smime = 6,
			Raw = 7;
	}
}
