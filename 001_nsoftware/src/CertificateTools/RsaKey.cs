namespace CertificateTools {
  /// <summary>The fields of a PKCS#1 RSAPrivateKey, as Crypto.ParseRsaKey reads them.</summary>
  internal class RsaKey {
    public byte[] modulus;
    public uint publicExponent;
    public byte[] privateExponent;
    public byte[] prime1;
    public byte[] prime2;
    public byte[] exponent1;
    public byte[] exponent2;
    public byte[] coefficient;
  }
}
