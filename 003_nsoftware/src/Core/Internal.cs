/*
 * Two sets of integer codes: one picks the SOAP signature type, the other how a certificate is
 * embedded in a Wss signature. In each set, zero means no choice.
 */
namespace Core
{
  [ClassName("SOAPSignatureType")]
  public class SoapSignatureType
  {
    public const int Unspecified = 0x00000000;
    public const int Xml = 0x00000001;
    public const int Wss = 0x00000002;
  }
  [ClassName("WSSEmbedCertificateMethod")]
  public class WssEmbedCertificateMethod
  {
    public const int None = 0x00000000;
    public const int BinarySecurityToken = 0x00000001;
    public const int KeyIdentifier = 0x00000002;
    public const int IssuerSerial = 0x00000003;
    public const int Thumbprint = 0x00000004;
  }
}
