/*
 * Describes one archive entry: names, sizes, CRC, times, permissions and data, with get_/set_
 * pairs that mostly just store values. Permissions are kept as an eight-byte mode field that
 * createMode builds from three octal digits, and every constructor sets them to 644. Entry data
 * comes either from the _Data bytes or from an input stream, and getDataStream picks between them.
 * Sizes of -1 mean unknown, and Clone gives a shallow copy that shares arrays and streams.
 */
using System;

namespace ipz220c{
internal class DVS : Zk {
  /// <summary>
  /// Returns a new eight-byte mode field; bytes must hold at least three digit bytes, and only the
  /// first three are used.
  /// </summary>
  public static byte[] createMode(byte[] bytes) {

    byte[] rv = new byte[8];
    fillMode(bytes, rv);
    return rv;
  }

  public static void fillMode(byte[] src, byte[] dest) {
    // Writes ASCII 0100, then the three digits, then a zero byte, so the digits 644 give the text
    // 0100644 followed by a terminator; dest needs at least eight bytes.
    dest[0] = 0x30;
    dest[1] = 0x31;
    dest[2] = 0x30;
    dest[3] = 0x30;
    dest[4] = src[0];
    dest[5] = src[1];
    dest[6] = src[2];
    dest[7] = 0;
  }

  //properties
  private bool _TypeFlag = false;
  private bool _Extracted = false;
  private int _MinimumVersion = 0;
  private int _OSType = -1;
  private int _EntryType = 0;
  private string _Comment = "";
  private string _FileName = "";
  private string _Path = "";
  private string _Prefix = "";
  private string _StoredName = "";
  private string _UserName = "";
  private long _CRC = 0;
  /// <summary>
  /// Both sizes start at -1, and get_UncompressedSize treats a compressed size of -1 as not yet
  /// known.
  /// </summary>
  private long _CompressedSize = -1;
  private long _LastModTime = 0;
  private long _UncompressedSize = -1;
  private byte[] _Permissions = null;
  private byte[] _UnixMode = null;
  private DGm _InputStream = null;
  private byte[] _Data = ZA.N;
  private DGm _DataStream = null;
  private bool loadedFullVersion = false;
  private bool keepFullVersion = true;
  private byte[] _Header = ZA.N;
  private DGm _AuxStream = null;

  //construction/destruction
  public DVS(string file, string path) {
    _FileName = file;
    _Path = path;

    set_Permissions("644");
  }

  public DVS(string file, DGm fileStream) {
    _FileName = file;

    _InputStream = fileStream;
    set_Permissions("644");
  }

  public DVS(string sFile) {
    _Path = sFile;
    // Keeps the full path in _Path and only the part after the last / or \ as the file name.
    _FileName = stripPath(sFile);

    set_Permissions("644");
  }
  public DVS() {
    set_Permissions("644");
  }

  public bool get_KeepFullVersion()
  {
    return keepFullVersion;
  }

  public bool get_Loaded()
  {
    return loadedFullVersion;
  }

  public bool get_TypeFlag() {
    return _TypeFlag;
  }

  public int get_MinimumVersionNeeded() {
    return _MinimumVersion;
  }

  public string get_Comment() {
    return _Comment;
  }

  public long get_CRC() {
    return _CRC;
  }

  public string get_FileName() {
    return _FileName;
  }

  public long get_CompressedSize() {
    return _CompressedSize;
  }

  public int get_OSType() {
    return _OSType;
  }

  public long get_LastModFileTime() {
    return _LastModTime;
  }

  public string get_Path() {
    return _Path;
  }
  
  /// <summary>
  /// Returns the stored uncompressed size once a compressed size is set; otherwise it falls back to
  /// DGO for _Path, returning V() when n() holds and -1 when it does not.
  /// </summary>
  public long get_UncompressedSize() {
    if(_CompressedSize != -1) {
      return _UncompressedSize;
    }
    else if(new DGO(_Path).n())
      return new DGO(_Path).V();
    else
      return -1;
  }

  public int get_EntryType() {
    return _EntryType;
  }

  public string get_Prefix() {
    return _Prefix;
  }
  
  public DGm get_InputStream() {
    return _InputStream;
  }

  public string get_StoredName() {
    return _StoredName;
  }

  public bool get_Extracted() {
    return _Extracted;
  }

  public string get_CalcPermissions() {
    // Passes offset 4 and count 3, the slot where fillMode put the permission digits.
    return ZG.C(_Permissions, 4, 3);
  }

  public byte[] get_Permissions() {
    return _Permissions;
  }

  public byte[] get_UnixMode() {
    return _UnixMode;
  }

  public string get_UserName() {
    return _UserName;
  }

  public byte[] get_Data() {
    return _Data;
  }

  public void set_KeepFullVersion(bool keep) {
    keepFullVersion = keep;
  }

  public void set_Loaded(bool loaded) {
    loadedFullVersion = loaded;
  }

  public void set_TypeFlag(bool flag) {
    _TypeFlag = flag;
  }

  public void set_MinimumVersionNeeded(int minVersion) {
    _MinimumVersion = minVersion;
  }

  public void set_Comment(string comment) {
    _Comment = comment;
  }

  public void set_CRC(long crc) {
    _CRC = crc;
  }

  public void set_FileName(string fileName) {
    _FileName = fileName;
  }

  public void set_CompressedSize(long compSize) {
    _CompressedSize = compSize;
  }

  public void set_OSType(int osType) {
    _OSType = osType;
  }

  public void set_LastModFileTime(long modTime) {
    _LastModTime = modTime;
  }

  public void set_Path(string path) {
    _Path = path;
  }

  public void set_UncompressedSize(long uncompSize) {
    _UncompressedSize = uncompSize;
  }

  public void set_EntryType(int entryType) {
    _EntryType = entryType;
    // Type 1 clears the type flag and types 2 and 3 set it; any other value leaves the flag as it
    // was.
    if(entryType == 1) {
      _TypeFlag = false;
    }
    if(entryType == 2) {
      _TypeFlag = true;
    }
    if(entryType == 3) {
      _TypeFlag = true;
    }
  }

  public void set_Prefix(string prefix) {
    _Prefix = prefix;
  }

  public void set_InputStream(DGm inputStream) {
    _InputStream = inputStream;
  }

  public void set_StoredName(string stored) {
    // Null is stored as an empty string, so get_StoredName never returns null.
    if(stored == null) {
      _StoredName = "";
    }else {
      _StoredName = stored;
    }
  }

  public void set_Extracted(bool extracted) {
    _Extracted = extracted;
  }

  public void set_Permissions(byte[] perms) {
    _Permissions = perms;
  }

  public void set_Permissions(string perms) {
    byte[] mode = ZG.e(perms);
    // Rejects anything but exactly three bytes, each from ASCII 0 to 7; 755 passes, while 75 or
    // 789 throw Zy 129.
    if(mode.Length != 3) {
      throw new Zy(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
    }
    for(int i = 0; i < 3; i++) {
      if(mode[i] < 0x30 || mode[i] > 0x37) {
        throw new Zy(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
      }
    }
    _Permissions = createMode(mode);
  }

  public void set_UnixMode(byte[] mode) {
    _UnixMode = mode;
  }

  public void set_UserName(string userName) {
    _UserName = userName;
  }

  public void set_Data(byte[] data) {
    _Data = data;
  }
  
  public void set_Data(byte[] source, int offset, int length) {
    // Allocates a new array of the given length and fills it through DGV.e from source at offset,
    // so _Data is never the caller's array.
    _Data = new byte[length];

    DGV.e(source, offset, _Data, 0, length);
  }

  public void set_Header(byte[] header) {
    // A null header is ignored and the previous header is kept.
    if(header != null) {
      _Header = header;
    }
  }

  public static string stripPath(string fileName) {
    // Uses whichever separator occurs last; for a/b\c.txt the index is 3 and ZG.r receives 4.
    int separator = lastIndexOfSeparator(fileName);
    if(separator == -1) {
      return fileName;
    }else
      return ZG.r(fileName, separator + 1);
  }

  protected internal static int lastIndexOfSeparator(string name) {
    int lswindows = name.LastIndexOf('\\');
    int lsunix = name.LastIndexOf('/');

    return Math.Max(lsunix, lswindows);
  }

  public string headerString() {
    return ZG.A(ZG.Q(8, _Header));
  }

  public override object Clone() {
     // MemberwiseClone is shallow: the clone shares the permission, mode, data and header arrays
     // and every stream with this entry.
     return this.MemberwiseClone();
  }

  internal DGm getDataStream() {
    // Non-empty _Data wins over the input stream. The DGH built over it is cached, and later
    // set_Data calls do not replace the cached stream.
    if(_Data != null && _Data.Length != 0) {
      if(_DataStream == null){
        _DataStream = new DGH(_Data);
      }
      return _DataStream;
    }
    else return get_InputStream();
  }

  public void set_AuxStream(DGm stream) {
    _AuxStream = stream;
  }

  public DGm get_AuxStream() {
    return _AuxStream;
  }
}
}
