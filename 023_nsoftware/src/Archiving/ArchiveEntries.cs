using System;
using System.Collections;

namespace Archiving {
  /// <summary>The engines' list of entries.</summary>
  internal class ObjectList : ArrayList {
    public object M(int index) { return this[index]; }

    public object p(int index) { return this[index]; }
  }

  /// <summary>
  /// One entry of an archive component: its name in the archive (K), its file on disk (MM) or
  /// source stream (MB), and what was learned when it was written or scanned. Dates are ticks.
  /// </summary>
  internal class IEntry : ICloneable {
    private string compressedName = "";
    private string decompressedName = "";
    private StreamWrapper inputStream;
    private StreamWrapper outputStream;
    private long date;
    private long compressedSize = -1;
    private long decompressedSize = -1;
    private long crc;
    private int attributes;
    private string comment = "";
    private int compressionLevel = -1;
    private int encryption;
    private string password = "";
    private bool uniqueKeys;
    private bool readFromFile = true;
    private bool written;
    private bool encrypted;
    private byte[] salt;
    private byte[] hash;

    public IEntry() {}

    public IEntry(string decompressedName) {
      this.decompressedName = decompressedName;
      compressedName = System.IO.Path.GetFileName(decompressedName);
    }

    public IEntry(string compressedName, string decompressedName) {
      this.compressedName = compressedName;
      this.decompressedName = decompressedName;
    }

    public IEntry(string compressedName, StreamWrapper stream) {
      this.compressedName = compressedName;
      inputStream = stream;
    }

    public string K() { return compressedName; }
    public void X(string value) { compressedName = value; }
    public string MM() { return decompressedName; }
    public void o(string value) { decompressedName = value; }
    public StreamWrapper MB() { return inputStream; }
    protected void SetSource(StreamWrapper value) { inputStream = value; }
    public StreamWrapper MO() { return outputStream; }
    public long G() { return date; }
    public void n(long value) { date = value; }
    public long L() { return compressedSize; }
    public void L(long value) { compressedSize = value; }
    public long Ms() { return decompressedSize; }
    public void e(long value) { decompressedSize = value; }
    public long MV() { return crc; }
    public void i(long value) { crc = value; }
    public int h() { return attributes; }
    public void q(int value) { attributes = value; }
    public string d() { return comment; }
    public void b(string value) { comment = value; }
    public int c() { return compressionLevel; }
    public void y(int value) { compressionLevel = value; }
    public int MY() { return encryption; }
    public void G(int value) { encryption = value; }
    public string Mh() { return password; }
    public void vv(string value) { password = value; }
    public bool q() { return uniqueKeys; }
    public void p(bool value) { uniqueKeys = value; }
    /// <summary>Whether the data is read from the file on disk.</summary>
    public bool M() { return readFromFile; }
    public void v(bool value) { readFromFile = value; }
    /// <summary>Whether the entry is in the archive (written or scanned).</summary>
    public bool s() { return written; }
    public void M(bool value) { written = value; }
    public void vM(bool value) { encrypted = value; }
    public byte[] Mr() { return salt; }
    public void vq(byte[] value) { salt = value; }
    public void vn(byte[] value) { hash = value; }
    public string MI() { return hash == null ? "" : ArchiveHelpers.q(hash); }

    public virtual object Clone() { return MemberwiseClone(); }
  }

  /// <summary>
  /// The zip record of one entry, as read from or written to the local and central headers.
  /// Times: DOS time (yt) and milliseconds since 1970 (yU). Sizes are -1 until known.
  /// </summary>
  internal class EntryHeader : ICloneable {
    private string name;
    private int method;
    private bool aes;
    private int aesStrength;
    private int aesVersion = 2;
    private long crc;
    private long size = -1;
    private long compressedSize = -1;
    private int dosTime;
    private bool encrypted;
    private int flags = -1;
    private int versionNeeded;
    private int externalAttributes;
    private int index;
    private long headerOffset;
    private byte[] extra = new byte[0];
    private bool zip64;
    private byte[] strongHeader;
    private string comment = "";
    private bool text;
    private string password = "";
    private string passwordCharset = "";
    private bool uniqueKeys;
    private byte[] salt;
    private bool timeCheck;
    private byte[] hash;
    private int level = -1;

    public EntryHeader(string name) { this.name = name; }

    public string X() { return name; }
    public void s(string value) { name = value; }

    public void q(int value) { method = value; }
    /// <summary>The method written in the headers: 99 for AES entries.</summary>
    public int G() { return aes ? 99 : method; }
    /// <summary>The compression method of the data.</summary>
    public int s() { return method; }

    public void MM(bool value) { aes = value; }
    public bool n() { return aes; }
    public bool h() { return aes; }
    public int yy() { return aesStrength; }
    public void Ms(int value) {
      aesStrength = value;
      aes = value > 0;
    }
    public void MY(int value) { Ms(value); }
    /// <summary>AE-2 entries carry no CRC, so none is checked.</summary>
    public bool L() { return aes && aesVersion == 2; }
    internal int AesVersion { get { return aesVersion; } set { aesVersion = value; } }

    /// <summary>The WinZip AES extra field: version, vendor, strength, method.</summary>
    public void MG(byte[] data) {
      if (data == null || data.Length < 7) throw new ArchiveException(101, "Invalid AES extra field.");
      aesVersion = data[0] | (data[1] << 8);
      aesStrength = data[4];
      method = data[5] | (data[6] << 8);
    }

    internal byte[] AesExtra() {
      return new byte[] { 0x01, 0x99, 7, 0, (byte) aesVersion, 0, (byte) 'A', (byte) 'E', (byte) aesStrength, (byte) method, (byte) (method >> 8) };
    }

    public void G(long value) { crc = value; }
    public long q() { return crc; }
    public void L(long value) { size = value; }
    public long K() { return size; }
    public void c(long value) { compressedSize = value; }
    public long t() { return compressedSize; }

    public void ML(int value) { dosTime = value; }
    public int yt() { return dosTime; }
    public void MK(long millis) { dosTime = ToDos(millis); }
    public long yU() { return FromDos(dosTime); }

    public void MV(bool value) { encrypted = value; }
    public bool j() { return encrypted; }
    public void Mx(int value) { flags = value; }
    public int ys() { return flags; }

    public void MO(int value) { versionNeeded = value; }
    /// <summary>The version needed to extract: at least what the method, zip64 and AES ask for.</summary>
    public int yE() {
      int v = Math.Max(versionNeeded, 10);
      if (method == 8 || encrypted || name.EndsWith("/", StringComparison.Ordinal)) v = Math.Max(v, 20);
      if (method == 9) v = Math.Max(v, 21);
      if (zip64) v = Math.Max(v, 45);
      if (method == 12) v = Math.Max(v, 46);
      if (aes) v = Math.Max(v, 51);
      if (method == 98) v = Math.Max(v, 63);
      return v;
    }

    public void Md(int value) { externalAttributes = value; }
    public int yG() { return externalAttributes; }
    public void Mr(int value) { index = value; }
    public void MN(long value) { headerOffset = value; }
    public long yI() { return headerOffset; }
    public void MJ(byte[] value) { extra = value ?? new byte[0]; }
    public byte[] yM() { return extra; }
    public void M(bool value) { zip64 = value; }
    public bool c() { return zip64; }
    public void Ma(byte[] value) { strongHeader = value; }
    public bool yB() { return strongHeader != null && strongHeader.Length > 0; }
    public void MB(string value) { comment = value ?? ""; }
    public string yq() { return comment; }
    public void MI(bool value) { text = value; }
    public bool yv() { return text; }

    public void MT(string value) { password = value; }
    internal string Password { get { return password; } }
    public void Mh(string value) { passwordCharset = value ?? ""; }
    internal string PasswordCharset { get { return passwordCharset; } }
    public void Mq(bool value) { uniqueKeys = value; }
    internal bool UniqueKeys { get { return uniqueKeys; } }
    public void MU(byte[] value) { salt = value; }
    internal byte[] Salt { get { return salt; } }
    /// <summary>The password check byte is taken from the time, so the CRC can follow the data.</summary>
    public void K(bool value) { timeCheck = value; }
    internal bool TimeCheck { get { return timeCheck; } }

    public void d(byte[] value) { hash = value; }
    public byte[] v() { return hash; }
    public void h(int value) { level = value; }
    internal int Level { get { return level; } }

    /// <summary>Length of the data descriptor that follows the data.</summary>
    public int yR() { return flags != -1 && (flags & 8) != 0 ? (zip64 ? 24 : 16) : 0; }

    public object yF() { return Clone(); }

    public object Clone() { return MemberwiseClone(); }

    private static int ToDos(long millis) {
      DateTime t = new DateTime(TimeConverter.R(millis), DateTimeKind.Utc).ToLocalTime();
      if (t.Year < 1980) t = new DateTime(1980, 1, 1);
      return ((t.Year - 1980) << 25) | (t.Month << 21) | (t.Day << 16) | (t.Hour << 11) | (t.Minute << 5) | (t.Second >> 1);
    }

    private static long FromDos(int dos) {
      try {
        DateTime t = new DateTime(((dos >> 25) & 0x7f) + 1980, (dos >> 21) & 0x0f, (dos >> 16) & 0x1f,
                                  (dos >> 11) & 0x1f, (dos >> 5) & 0x3f, (dos & 0x1f) * 2, DateTimeKind.Local);
        return TimeConverter.u(t.ToUniversalTime().Ticks);
      } catch (ArgumentOutOfRangeException) {
        return 0L;
      }
    }
  }
}
