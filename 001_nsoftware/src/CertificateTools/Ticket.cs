/*
 * Writes a one-byte Lifetime, then Data behind a two-byte length, or a length of 1 and one zero
 * byte when Data is empty, then 16 zero bytes; Parse reads the lifetime and the data and leaves
 * any trailing bytes unread.
 */
namespace CertificateTools {
internal class Ticket {
  public int Lifetime;
  internal byte[] Data = ByteConstants.EmptyBytes;

  public byte[] ToBytes() {
    FrameBuffer bytes = new FrameBuffer();
    bytes.WriteUInt8(Lifetime);
    if (Data.Length != 0) {
      bytes.WriteUInt16(Data.Length);
      bytes.WriteBytes(Data);
    } else {
      bytes.WriteUInt16(1);
      bytes.WriteZeros(1);
    }
    bytes.WriteZeros(16);
    return bytes.ToArray();
  }

  public void Parse(byte[] data) {
    FrameBuffer point = new FrameBuffer(data);
    Lifetime = point.ReadByte();
    int len = point.ReadUInt16();
    Data = point.ReadBytes(len);
  }
}
}
