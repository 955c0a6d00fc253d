namespace XmlEncryption {
  /// <summary>The rest of RsaKeyParams: the Get/Set names the key wrapper RSAKey calls, over the key parts above.</summary>
  internal partial class RsaKeyParams {
    public byte[] GetD() { return PrivateExponent(); }
    public void SetD(byte[] value) { PrivateExponent(value); }
    public void SetDRange(byte[] value, int offset, int length) { PrivateExponent(value, offset, length); }
    public byte[] GetDP() { return PrimeExponentP(); }
    public void SetDP(byte[] value) { PrimeExponentP(value); }
    public void SetDPRange(byte[] value, int offset, int length) { PrimeExponentP(value, offset, length); }
    public byte[] GetDQ() { return PrimeExponentQ(); }
    public void SetDQ(byte[] value) { PrimeExponentQ(value); }
    public void SetDQRange(byte[] value, int offset, int length) { PrimeExponentQ(value, offset, length); }
    public byte[] GetExponent() { return Exponent(); }
    public void SetExponent(byte[] value) { Exponent(value); }
    public void SetExponentRange(byte[] value, int offset, int length) { Exponent(value, offset, length); }
    public byte[] GetInverseQ() { return InverseQ(); }
    public void SetInverseQ(byte[] value) { InverseQ(value); }
    public void SetInverseQRange(byte[] value, int offset, int length) { InverseQ(value, offset, length); }
    public byte[] GetModulus() { return Modulus(); }
    public void SetModulus(byte[] value) { Modulus(value); }
    public void SetModulusRange(byte[] value, int offset, int length) { Modulus(value, offset, length); }
    public byte[] GetP() { return PrimeP(); }
    public void SetP(byte[] value) { PrimeP(value); }
    public void SetPRange(byte[] value, int offset, int length) { PrimeP(value, offset, length); }
    public byte[] GetQ() { return PrimeQ(); }
    public void SetQ(byte[] value) { PrimeQ(value); }
    public void SetQRange(byte[] value, int offset, int length) { PrimeQ(value, offset, length); }
    public string GetPublicKey() { return ExportKeyString(); }
    public void SetPublicKey(string value) { ImportKeyString(value); }
    public string GetPrivateKey() { return ExportPrivateKeyString(); }
    public void SetPrivateKey(string value) { ImportPrivateKeyString(value); }
    /// <summary>The code page of the key parts' string forms.</summary>
    public string GetEncoding() { return "UTF-8"; }
  }
}
