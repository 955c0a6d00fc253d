/*
 * Feeds variable-width codes to DecompressUnix: bytes from a source fill buffer, codes are read
 * least significant bit first from bitPosition, and whole bytes already consumed are dropped
 * before each refill.
 */
namespace nsoftware.core {
  internal class ipz80aw {
    internal byte[] buffer = new byte[65536];
    internal int bitPosition = 0;
    internal int length = 0;

    public ipz80aw() {
    }

    public void a() {
      int consumed = bitPosition / 8;
      length -= consumed;
      nsoftware.core.j2cs.ipz80b.a(buffer, consumed, buffer, 0, length);
      bitPosition %= 8;
    }

    public bool b(int codeBits) {
      // Shift binds looser than subtraction, so length 100 with codeBits 9 gives 99 bytes and a
      // refill is due once bitPosition reaches 792.
      int limit = length - length % codeBits << 3;
      return bitPosition >= limit;
    }

    public bool a(nsoftware.core.j2cs.ipz80f source) {
      a();
      int read = source.ax(buffer, length, buffer.Length - length - 1);
      if (!(read > 0)) {
        return false;
      } else {
        length += read;
        return true;
      }
    }

    public int b() {
      int remaining = length - bitPosition / 8;
      return remaining * 8 - bitPosition % 8;
    }

    public int a(int codeBits) {
      int offset = bitPosition / 8;
      int value = (buffer[offset] & 255 | (buffer[offset + 1] & 255) << 8 | (buffer[offset + 2] & 255) << 16) >> bitPosition % 8 & ~(-1 << codeBits);
      bitPosition += codeBits;
      return value;
    }

    public void c(int codeBits) {
      int blockBits = codeBits * 8;
      // Rounds bitPosition up to a multiple of codeBits bytes: with codeBits 9, position 100
      // becomes 144, while 0 and 144 stay put.
      bitPosition = bitPosition - 1 + blockBits - (bitPosition - 1 + blockBits) % blockBits;
    }

  }
}
