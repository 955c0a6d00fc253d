/*
 * Holds one entry's header data: name, method, CRC, sizes, flags, attributes, extra field,
 * comment, version and offset, with -1 for values not yet known. Overloads share names, so the
 * argument type picks the field. c(long) sets the CRC but c(int) the DOS time, and d(long) the
 * size but d(int) the index. b(int) sets the method, b(bool) encryption and b(long) the time;
 * a(long) sets the compressed size and a(int) the flags.
 */
namespace nsoftware.core;

internal class ipz60x {
  internal nsoftware.core.j2cs.ipz60c fv;
  /// <summary>
  /// New entries default to method 8 and, through gg, to version 20.
  /// </summary>
  internal int fw = 8;
  internal long fx = -1;
  internal long fy = -1;
  internal long fz = -1;
  internal int ga = 0;
  internal bool gb = false;
  internal bool gc = false;
  internal long gd = 0;
  internal int ge = 0;
  /// <summary>
  /// -1 means no flags were read, so ipz60e's GetFlags works them out instead.
  /// </summary>
  internal int gf = -1;
  internal int gg = 20;
  internal byte[] gh = new byte[0];
  internal nsoftware.core.j2cs.ipz60c gi = nsoftware.core.j2cs.ipz60c.a("");
  public long gj = -1;
  internal int gk = -1;

  public ipz60x(nsoftware.core.j2cs.ipz60c name) {
    fv = name;
  }

  public nsoftware.core.j2cs.ipz60c b() {
    nsoftware.core.j2cs.ipz60c value = fv;
    return value;
  }
  
  public int f() {
    int value = fw;
    return value;
  }
  
  public void b(int method) {
    fw = method;
  }
  
  public long e() {
    long value = fx;
    return value;
  }
  
  public void c(long crc) {
    fx = crc;
  }
  
  public long i() {
    long value = fy;
    return value;
  }
  
  public void d(long size) {
    fy = size;
  }
  
  public long m() {
    long value = fz;
    return value;
  }
  
  public void a(long compressedSize) {
    fz = compressedSize;
  }
  
  public bool o() {
    bool value = gb;
    return value;
  }
  
  public void b(bool encrypted) {
    gb = encrypted;
  }
  
  public void a(int flags) {
    gf = flags;
  }
  
  public int k() {
    int value = gf;
    return value;
  }
  
  public byte[] p() {
    byte[] value = gh;
    return value;
  }
  
  public void a(byte[] extra) {
    gh = extra;
  }
  
  public void d(int index) {
    gk = index;
  }
  
  public long j() {
    long value = gj;
    return value;
  }
  
  public void e(long offset) {
    gj = offset;
  }
  
  public int c() {
    int value = ga;
    return value;
  }
  
  public void g(int attributes) {
    ga = attributes;
  }
  
  public bool l() {
    bool value = gc;
    return value;
  }
  
  public void a(bool text) {
    gc = text;
  }
  
  public nsoftware.core.j2cs.ipz60c a() {
    nsoftware.core.j2cs.ipz60c value = gi;
    return value;
  }
  
  public void a(nsoftware.core.j2cs.ipz60c comment) {
    gi = comment;
  }
  
  public int d() {
    int value = gg;
    return value;
  }
  
  public void f(int version) {
    gg = version;
  }
  /// <summary>
  /// A stored DOS time takes precedence; otherwise gd is converted and packed with seconds halved,
  /// so 10:30:47 packs hour 10, minute 30 and 23, which e(int) reads back as 46 seconds. Years
  /// before 1980 give 0, and the year offset from 1980 is kept in 7 bits, so later years wrap.
  /// </summary>
  public int g() {
    System.DateTime time;
    int result;
    if (ge != 0) {
      result = ge;
    } else {
      time = new System.DateTime(nsoftware.core.j2cs.ipz60a.a(gd));
      if(time.Year < 1980) {
        result = 0;
      } else  {
        result = (time.Year - 1980 & 127) << 25 | time.Month << 21 | time.Day << 16 | time.Hour << 11 | time.Minute << 5 | time.Second >> 1;
      }
    }
    return result;
  }
  
  public void n() {
    ge = 0;
    gd = nsoftware.core.j2cs.ipz60a.b(System.DateTime.Now.Ticks);
  }
  
  /// <summary>
  /// Clears ge so g() packs this time rather than an earlier stored DOS value.
  /// </summary>
  public void b(long time) {
    ge = 0;
    gd = time;
  }
  
  public void c(int dosTime) {
    ge = dosTime;
  }
  public long h() {
    long time;
    if(ge != 0) {
      time = e(ge);
    } else {
      time = gd;
    }
    return time;
  }
  
  /// <summary>
  /// Unpacks the fields g() packs; a month or day of 0, an hour above 23, or seconds that double
  /// past 59 make the DateTime constructor throw.
  /// </summary>
  public long e(int dosTime) {
    int second = 2 * (dosTime & 31);
    int minute = dosTime >> 5 & 63;
    int hour = dosTime >> 11 & 31;
    int day = dosTime >> 16 & 31;
    int month = dosTime >> 21 & 15;
    int year = (dosTime >> 25 & 127) + 1980;
    System.DateTime time = new System.DateTime(year, month, day, hour, minute, second);
    long result = nsoftware.core.j2cs.ipz60a.b(time.Ticks);
    return result;
  }
}
