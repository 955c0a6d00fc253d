namespace XmlEncryption {
  /// <summary>The rest of RsaProcessor: the names the XML signature engine calls, over the members above.</summary>
  internal partial class RsaProcessor {
    public void e(int hashAlgorithm) { SetHashAlgorithm(hashAlgorithm); }
    public void a(byte[] signature) { SetHashSignature(signature); }
    public void G(byte[] data) { SetInputData(data); }
    public byte[] GetSignature() { return GetHashSignature(); }
  }
}
