/*
 * Input streams used when reading entries. ipz60m undoes the ipz60bk key-stream encryption byte by
 * byte and feeds each recovered plain byte back into the keys, so bytes must be read in order and
 * exactly once. ipz60bb passes block reads through and hands the bytes to b; at d() it compares gz
 * with b.b() and throws when they differ.
 */
namespace nsoftware.core;

internal class ipz60m: global::nsoftware.core.j2cs.ipz60m {
  internal global::nsoftware.core.j2cs.ipz60m gw;
  internal global::nsoftware.core.ipz60bk b;
  internal long gx;
  internal long d;

  /// <summary>
  /// Consumes the 12-byte encryption header; its last decrypted byte must equal the top byte of gx
  /// or the second byte of d, otherwise the password is rejected.
  /// </summary>
  private void a() {
    for (int index = 0; index < 12; index++) {
      int value = gw.c();
      if (index == 11) {
        byte check = (byte) (value ^ b.a());
        byte crcCheck = (byte) (gx >> 24);
        byte timeCheck = (byte) (d >> 8);
        if (check != crcCheck && check != timeCheck) {
          throw new global::nsoftware.core.ipz60b(global::nsoftware.core.j2cs.ipz60c.a("The password supplied is incorrect."));
        }
      }
      b.a((byte) (value ^ b.a()));
    }
  }
  
  public override int c() {
    int value = gw.c();
    int plain, result;
    if (value == -1) {
      result = -1;
    } else {
      // & binds tighter than ^, so this is (value & 255) ^ key byte; the keys are then updated
      // with the plain result, not with the byte that was read.
      plain = value & 255 ^ b.a();
      b.a((byte) plain);
      result = plain & 255;
    }
    return result;
  }
  
  public override int a(byte[] buffer, int offset, int count) {
    int read = gw.a(buffer, offset, count);
    int index;
    for (index = 0; index < read; index++) {
      buffer[offset + index] = (byte) (buffer[offset + index] & 255 ^ b.a());
      b.a(buffer[offset + index]);
    }
    int result = read;
    return result;
  }
}

internal class ipz60bb: global::nsoftware.core.j2cs.ipz60m {
  internal global::nsoftware.core.j2cs.ipz60m gy;
  internal global::nsoftware.core.ipz60a b;
  internal int gz;
  
  /// <summary>
  /// Only block reads work here; e() and single-byte reads throw.
  /// </summary>
  public override int e() {
    throw new System.IO.IOException("Method not supported");
  }
  
  public override int c() {
    throw new System.IO.IOException("Method not supported");
  }

  public override int a(byte[] buffer, int offset, int count) {
    int read = gy.a(buffer, offset, count);
    if (b != null) {
      b.a(buffer, offset, read);
    }
    int result = read;
    return result;
  }

  public override void d() {
    gy.d();
    if (b != null && (long) (uint) gz != b.b()) {
      throw new global::nsoftware.core.ipz60ak(nsoftware.core.j2cs.ipz60c.a("The CRC checksum is incorrect."));
    }
  }
}
