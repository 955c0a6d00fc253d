/*
 * Builds and parses a certificate request body in three parts. First comes a one-byte count of
 * certificate type bytes. Next is a two-byte byte length over two-byte signature algorithm codes.
 * Last is a two-byte length over CA entries, each behind its own two-byte length. ToBytes stops
 * adding CAs once the body would pass 16K and reports this through the given TextBuffer's warning.
 */
using System;

namespace CertificateTools {
internal class CertificateRequest3 {
  public int[] CertificateTypes = new int[0];
  public int[] SignatureAlgorithms = new int[0];
  public Asn1Support.ObjectList CertificateAuthorities = new Asn1Support.ObjectList();

  public byte[] ToBytes(TextBuffer certificateHelper) {
    FrameBuffer certReqBytes = new FrameBuffer();
    // set countered
    certReqBytes.WriteUInt8(CertificateTypes.Length);
    for (int i = 0; i < CertificateTypes.Length; i ++) {
      // cert types
      certReqBytes.WriteUInt8(CertificateTypes[i]);
    }
    // sig algo list - becareful about length calculation.
    certReqBytes.WriteUInt16(2 * SignatureAlgorithms.Length);
    for (int i = 0; i < SignatureAlgorithms.Length; i ++) {
      certReqBytes.WriteUInt16(SignatureAlgorithms[i]);
    }
    // Set countered later when populate.
    int cdLenIndex = certReqBytes.GetPosition();
    // certificate authorities length.
    certReqBytes.WriteUInt16(0);
    int trustedCAs = 0;
    for (int i = 0; i < CertificateAuthorities.Count; i ++) {
      byte[] caBytes = (byte[])CertificateAuthorities[i];
      // The check adds the bytes written so far, the entry and its two-byte prefix; with 16,000
      // bytes written, a 400-byte entry gives 16,402 > 16,384 and ends the loop, so every later
      // entry is dropped as well.
      if (certReqBytes.GetPosition() + caBytes.Length + 2 > 0x4000 /* 16K */) {
        // certificate authority certificate exceeds 16K
        certificateHelper.AppendWarning("CA certificates list exceeds 16K. The list will be truncated.");
        break;
      }
      certReqBytes.WriteUInt16(caBytes.Length);
      certReqBytes.WriteBytes(caBytes);
      trustedCAs += 2 + caBytes.Length;
    }
    // populate properly.
    certReqBytes.SetUInt16(cdLenIndex, trustedCAs);
    return certReqBytes.ToArray();
  }

  public void Parse(FrameBuffer cRequest) {
    int certTypesLength = cRequest.ReadByte() & 255;
    CertificateTypes = new int[certTypesLength];
    for (int i = 0; i < certTypesLength; i ++) {
      CertificateTypes[i] = cRequest.ReadByte();
    }
    // The byte length is halved to get the code count; for example, 8 bytes gives 4 codes.
    int sigLength = cRequest.ReadUInt16() / 2;
    SignatureAlgorithms = new int[sigLength];
    for (int i = 0; i < SignatureAlgorithms.Length; i ++) {
      SignatureAlgorithms[i] = cRequest.ReadUInt16();
    }
    int caLength = cRequest.ReadUInt16();
    // Each entry uses up its two-byte prefix plus its body from the remaining length; entries are
    // appended to CertificateAuthorities.
    while (caLength > 0) {
      int cert = cRequest.ReadUInt16();
      CertificateAuthorities.Add((Object)cRequest.ReadBytes(cert));
      caLength -= 2 + cert;
    }
  }
}
}
