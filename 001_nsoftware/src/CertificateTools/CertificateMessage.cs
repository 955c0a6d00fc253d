/*
 * Encodes and decodes a certificate list behind a three-byte total length. Normally each
 * certificate is written behind its own three-byte length. When RawPublicKey is set, the body is
 * instead the encoded public key info of a single certificate. ToBytes writes a zero placeholder
 * length and patches it once the body size is known. Parse appends to Certificates rather than
 * replacing its contents.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools {
internal class CertificateMessage {
  internal Asn1Support.ObjectList Certificates = new Asn1Support.ObjectList();
  internal bool RawPublicKey;

  public byte[] ToBytes() {
    FrameBuffer certificatesBytes = new FrameBuffer();
    certificatesBytes.WriteUInt24(0);
    if (RawPublicKey) {
      // With RawPublicKey set, only a list of exactly one certificate produces a body; any other
      // count leaves the total length at 0.
      if (Certificates.Count == 1) {
        CertificateEntry entry = new CertificateEntry((byte[])Certificates[0]);
        certificatesBytes.WriteBytes(entry.Certificate.TbsCertificate.SubjectPublicKeyInfo.Node.Encode());
      }
    } else {
      for (int i = 0; i < Certificates.Count; i ++) {
        byte[] current = (byte[])Certificates[i];
        certificatesBytes.WriteUInt24(current.Length);
        certificatesBytes.WriteBytes(current);
      }
    }
    // The placeholder becomes the byte count after it; for example, one 100-byte certificate gives
    // 3 + 100 = 103.
    certificatesBytes.SetUInt24(0, certificatesBytes.GetLength() - 3);
    return certificatesBytes.ToArray();
  }

  public void Parse(FrameBuffer certificatesBytes) {
    int end = certificatesBytes.ReadUInt24();
    if (RawPublicKey) {
      // The whole declared length is taken as a single raw-key entry.
      Certificates.Add((Object)certificatesBytes.ReadBytes(end));
    } else {
      int index = 0;
      while (index < end) {
        int len = certificatesBytes.ReadUInt24();
        Certificates.Add((Object)certificatesBytes.ReadBytes(len));
        index += 3 + len; // 3 bytes for cert length;
      }
    }
  }
}
}
