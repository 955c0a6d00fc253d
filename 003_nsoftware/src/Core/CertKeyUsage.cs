/*
 * Key usage bit flags, one power of two each from 1 up to 131072, combined with bitwise OR; None
 * is zero.
 */
namespace Core
{
    [ClassName("CertKeyUsage")]
	public class CertKeyUsage /* enum */
	{
		public const int
			None = 0,
			DigitalSignature = 1,
			NonRepudiation = 2,
			KeyEncipherment = 4,
			DataEncipherment = 8,
			KeyAgreement = 16,
			KeyCertSign = 32,
			CrlSign = 64,
			EncipherOnly = 128,
			DecipherOnly = 256,
			Reserved9 = 512,
			Reserved10 = 1024,
			Reserved11 = 2048,
			Reserved12 = 4096,
			Reserved13 = 8192,
			Reserved14 = 16384,
			Reserved15 = 32768,
			Reserved16 = 65536,
			Reserved17 = 131072;
	}
}
