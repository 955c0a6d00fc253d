/*
 * A packet buffer for a property list that reserves a 16-byte header. The empty constructor writes
 * four zero ints, and the data constructor reads past them, and dataLength leaves them out. A
 * property is written as a word id, a word length and its bytes, while a block carries a one-byte
 * length.
 */
using nsoftware.IPWorks;
using System.Runtime.CompilerServices;

#pragma warning disable IDE0075 // simplify conditional
namespace ipw240p {
  // Property list packet that starts with a 16-byte header.
  internal sealed class PropertyList : PacketBuffer {
     public PropertyList() {
        writeInt(0);
        writeInt(0);
        writeInt(0);
        writeInt(0);
     }
     public PropertyList(byte[] data) : base(data) {
        readInt();
        readInt();
        readInt();
        readInt();
     }
     public override int dataLength()
     {
         return length - 16;
     }
     public bool hasMore()
     {
         return this.position < length;
     }
     public override void writeBlock(byte[] data)
     {
         writeByte(data.Length & 0xff);
         writeBytes(data, 0, data.Length);
     }
     public override byte[] readBlock()
     {
         return readBytes(this.readByte() & 0xff);
     }
     public void writeProperty(int id, byte[] data)
     {
         writeWord(id);
         writeWord(data.Length);
         writeBytes(data, 0, data.Length);
     }
     public void skip(int size)
     {
         reserve(size);
         this.position += size;
     }
  }
}
#pragma warning restore IDE0075 // simplify conditional
