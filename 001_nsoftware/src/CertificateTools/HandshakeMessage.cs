/*
 * Writes and reads a handshake fragment header: MsgType (1 byte), Length (3), MessageSeq (2),
 * FragmentOffset (3) and FragmentLength (3), followed by the body. The six-argument constructor
 * assigns its arguments positionally in that field order.
 */
namespace CertificateTools {
internal class HandshakeMessage {
  public int MsgType;
  public int Length;
  public int MessageSeq;
  public int FragmentOffset;
  public int FragmentLength;
  public byte[] Body;

  public HandshakeMessage() {
  }

  public HandshakeMessage(int ms1, int contentType, int version, int sessID, int dataLen, byte[] data) {
    MsgType = ms1;
    Length = contentType;
    MessageSeq = version;
    FragmentOffset = sessID;
    FragmentLength = dataLen;
    Body = data;
  }

  public byte[] ToBytes() {
    FrameBuffer sslHeaderData = new FrameBuffer();
    sslHeaderData.WriteUInt8(MsgType);
    sslHeaderData.WriteUInt24(Length);
    sslHeaderData.WriteUInt16(MessageSeq);
    sslHeaderData.WriteUInt24(FragmentOffset);
    sslHeaderData.WriteUInt24(FragmentLength);
    sslHeaderData.WriteBytes(Body);
    return sslHeaderData.ToArray();
  }

  public void Parse(byte[] serverResponse) {
    FrameBuffer response = new FrameBuffer(serverResponse);
    MsgType = response.ReadByte();
    Length = response.ReadUInt24();
    MessageSeq = response.ReadUInt16();
    FragmentOffset = response.ReadUInt24();
    FragmentLength = response.ReadUInt24();
    // The body is FragmentLength bytes, not Length, so a fragment of a longer message parses as
    // just its own slice.
    Body = response.ReadBytes(FragmentLength);
  }
}
}
