/*
 * Extends JHa with external signing, external decryption, timestamp requests and a widget
 * pre-render hook whose two bool arrays are writable.
 */
namespace velsaNo {
  public interface JVU : JHa {
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireExternalDecrypt(string Certificate, string Algorithm, string PKeyAlgorithm, string CipherPayload, string[] ClearPayload);
    void FireTimestampRequest(string Method, string OID, string[] Nonce, bool[] RequestCertificates);
    void FirePreRenderWidget(bool[] WidgetUnsupported, bool[] IterateNextWidgets);
  }
}
