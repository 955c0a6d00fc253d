/*
 * Holds a record header and its payload. ToBytes writes the content type (1 byte), Version (2),
 * Epoch (2), a 48-bit SequenceNumber and a two-byte fragment length, then the fragment itself.
 * Both copying constructors copy the fragment bytes, and the four-argument one leaves Version at
 * its default.
 */
using System;

namespace CertificateTools {
internal class DtlsRecord {
  public int ContentType;
  public int Epoch;
  public long SequenceNumber;
  public byte[] Fragment;
  public int Flags;
  public int Version = 65277;

  public DtlsRecord() {
  }

  public DtlsRecord(int sslProtVer, int cipherSuite, long ts, byte[] sessionID) {
    ContentType = sslProtVer;
    Epoch = cipherSuite;
    SequenceNumber = ts;
    Fragment = StringUtil.CopyBytes(sessionID);
  }

  public DtlsRecord(DtlsRecord clientHello) {
    ContentType = clientHello.ContentType;
    Version = clientHello.Version;
    Epoch = clientHello.Epoch;
    SequenceNumber = clientHello.SequenceNumber;
    Fragment = StringUtil.CopyBytes(clientHello.Fragment);
  }

  public byte[] ToBytes() {
    FrameBuffer helloBytes = new FrameBuffer();
    helloBytes.WriteUInt8(ContentType);
    helloBytes.WriteUInt16(Version);
    helloBytes.WriteUInt16(Epoch);
    helloBytes.WriteUInt48(SequenceNumber);
    helloBytes.WriteUInt16(Fragment.Length);
    helloBytes.WriteBytes(Fragment);
    return helloBytes.ToArray();
  }
}
}
