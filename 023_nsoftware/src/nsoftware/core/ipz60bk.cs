/*
 * Key state for the byte-wise stream encryption, started from fixed values and then fed the
 * password bytes. a() gives the next key byte from key2, and a(byte) advances all three keys.
 * Encrypting and decrypting sides must feed the same plain bytes in the same order.
 */
namespace nsoftware.core;

internal class ipz60bk {
  private uint key0 = 0;
  private uint key1 = 0;
  private uint key2 = 0;
  public ipz60bk(byte[] password) {
    a(password);
  }
  
  public void a(byte[] password) {
    key0 = 305419896;
    key1 = 591751049;
    key2 = 878082192;
    b(password);
  }
  
  public byte a() {
    // temp keeps key2's low 16 bits with bit 1 set; when those bits are 0, temp is 2, 2 * 3 = 6,
    // and 6 >> 8 gives 0.
    uint temp = key2 & 65535 | 2;
    byte result = (byte) (temp * (temp ^ 1) >> 8);
    return result;
  }

  public void a(byte value) {
    key0 = Archiving.Crc32Hasher.Update(key0, value);
    // Each key uses the one just updated, and uint arithmetic wraps, so the multiply works modulo
    // 2^32.
    key1 += key0 & 255;
    key1 = key1 * 134775813 + 1;
    key2 = Archiving.Crc32Hasher.Update(key2, (byte) (key1 >> 24));
  }
  
  public void b(byte[] data) {
    for (int index = 0; index < data.Length; index++) {
      a(data[index]);
    }
  }
}
