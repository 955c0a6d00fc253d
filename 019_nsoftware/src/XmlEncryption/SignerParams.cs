/*
 * Holds one signer's settings: a certificate reference that starts null, a content byte array, and
 * four text fields that start empty.
 */
using ipworksencrypt_secureblackbox.System;

using nsoftware.IPWorksEncryptSecureBlackbox;

namespace XmlEncryption {
  internal sealed class SignerParams {
    public CertificateRef Certificate = null;
    public byte[] Content = Constants.ajx;
    public string Title = "";
    public string Location = "";
    public string Comment = "";
    public string Label = "";
    public SignerParams() {
    }
  }
}
