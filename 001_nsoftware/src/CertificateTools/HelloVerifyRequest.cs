/*
 * ToBytes writes the fixed value 65277, a one-byte cookie length and the cookie; Parse skips the
 * first two bytes and reads the cookie.
 */
namespace CertificateTools {
internal class HelloVerifyRequest {
  public byte[] Cookie = ByteConstants.EmptyBytes;

  public byte[] ToBytes() {
    FrameBuffer bytes = new FrameBuffer();
    bytes.WriteUInt16(65277);
    bytes.WriteUInt8(Cookie.Length);
    bytes.WriteBytes(Cookie);
    return bytes.ToArray();
  }

  public void Parse(byte[] rb) {
    FrameBuffer sessionID = new FrameBuffer(rb);
    sessionID.ReadUInt16();
    Cookie = sessionID.ReadBytes(sessionID.ReadByte());
  }
}
}
