using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ArchiveEntry {
    public static byte TypeFlag = 0x35;
    public ipz72i Name;
    public long Value1;
    public long Value2;
    public long Value3;
    public long Value4;
    public byte[] Mode;
    public ipz72i SecondName = ipz72i.a("");
    public bool Flag = false;

    // Default mode is the octal text "0100644".
    public ArchiveEntry() {
      Mode = new byte[8];
      byte[] permissions = new byte[3];
      // These are the ASCII digits "644".
      permissions[0] = 54;
      permissions[1] = 52;
      permissions[2] = 52;
      SetMode(permissions);
    }

    // Writes the regular-file prefix followed by the three permission digits.
    internal void SetMode(byte[] permissions) {
      // The ASCII text "0100" is followed by the digits, and a zero byte ends the field. The
      // permissions array must hold at least three bytes.
      Mode[0] = 48;
      Mode[1] = 49;
      Mode[2] = 48;
      Mode[3] = 48;
      Mode[4] = permissions[0];
      Mode[5] = permissions[1];
      Mode[6] = permissions[2];
      Mode[7] = 0;
    }

    // Adds the execute bit to every permission digit that grants any access.
    internal void MakeExecutable() {
      // Each digit is read as octal. For example, "644" becomes "755", while a "0" digit stays
      // "0".
      if (Mode[4] - 48 > 0) {
        Mode[4] = (byte)(48 + ((Mode[4] - 48) | 1));
      }

      if (Mode[5] - 48 > 0) {
        Mode[5] = (byte)(48 + ((Mode[5] - 48) | 1));
      }

      if (Mode[6] - 48 > 0) {
        Mode[6] = (byte)(48 + ((Mode[6] - 48) | 1));
      }
    }
  }
}
