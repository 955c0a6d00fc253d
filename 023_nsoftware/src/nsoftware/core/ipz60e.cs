/*
 * Writes ZIP entries and the closing directory. b(entry) puts out a local header with zeros for
 * the CRC and sizes and marks that spot as descriptor. a(buffer) passes data on as is, or through
 * the base class for method 8. e() settles the sizes and CRC, at the mark when the output reports
 * it went back there, otherwise after the data as a descriptor. i follows the offset of the next
 * local header. c() lists every entry, earlier ones included, in the central directory and end
 * record, then sets entries to null so further entries are refused.
 */
namespace nsoftware.core;

internal class ipz60e: nsoftware.core.ipz60bp {
  internal byte[] hg;
  private int descriptorFlag = 8;
  private int encryptionFlag = 1;
  private nsoftware.core.j2cs.ipz60c comment = nsoftware.core.j2cs.ipz60c.a("");
  private nsoftware.core.ipz60x current = null;
  private nsoftware.core.j2cs.ipz60n entries = new nsoftware.core.j2cs.ipz60n();
  private nsoftware.core.ipz60a crc = new nsoftware.core.ipz60a();
  internal long h = 0;
  internal long i = 0;
  internal nsoftware.core.j2cs.ipz60c j = nsoftware.core.j2cs.ipz60c.a("");

  public ipz60e(nsoftware.core.ipz60bl output, nsoftware.core.j2cs.ipz60c encoding) :base(output) {
    j = encoding;
  }
  
  public void b(nsoftware.core.j2cs.ipz60c value) {
    comment = value;
  }
  
  public void a(byte[] password) {
    ds = password;
  }
  
  /// <summary>
  /// Entries already in the archive are added first, so the final directory lists them before new
  /// ones.
  /// </summary>
  public void a(nsoftware.core.ipz60x[] existing) {
    for (int index = 0; index < existing.Length; index++) {
      entries.d(existing[index]);
    }
  }
  
  /// <summary>
  /// Builds the 12-byte encryption header from random bytes whose last two become bits 16–23 and
  /// 24–31 of the entry's CRC; each byte is XORed with a key byte while the keys advance on the
  /// plain byte. The reader checks the last byte against the CRC's top byte, so an encrypted entry
  /// needs its CRC set before b(entry).
  /// </summary>
  private void InitEncryption(byte[] password, long entryCrc) {
    dt = new nsoftware.core.ipz60bk(password);
    hg = new byte[12];
    using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create()) {
      random.GetBytes(hg);
    }
    hg[10] = (byte) (entryCrc >> 16);
    hg[11] = (byte) (entryCrc >> 24);
    for(int index = 0; index < 12; index++) {
      byte encrypted = (byte) (hg[index] ^ dt.a());
      dt.a(hg[index]);
      hg[index] = encrypted;
    }  
  }
  
  public void a(long offset) {
    i = offset;
  }

  /// <summary>
  /// Flags already on the entry, such as those read from an archive, are reused; otherwise bit 1
  /// marks encryption, and bit 8 is added when base.e.a() is true, which it never is for ipz60ag.
  /// </summary>
  private int GetFlags(nsoftware.core.ipz60x entry) {
    int flags, result;
    if (entry.k() != -1) {
      result = entry.k();
    } else  {
      flags = 0;
      if (entry.o()) {
        flags |= encryptionFlag;
      }
      if (base.e.a()) {
        flags |= descriptorFlag;
      }
      result = flags;
    }
    return result;
  }

  public void d() {
    if(base.e is nsoftware.core.ipz60ag) {
      ((nsoftware.core.ipz60ag) base.e).b(nsoftware.core.j2cs.ipz60c.a("restore"));
    }
  }

  /// <summary>
  /// Drops any open entry, returns to the restore mark through ipz60ag and writes the directory
  /// from there; with another output type or no mark it throws.
  /// </summary>
  public void a() {
    current = null;
    if(base.e is nsoftware.core.ipz60ag) {
      if(!((nsoftware.core.ipz60ag) base.e).a(nsoftware.core.j2cs.ipz60c.a("restore"))) {
        throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("Unable to restore file."));
      }
      ((nsoftware.core.ipz60ag) base.e).e();
      c();
    } else  {
      throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("No restore point marked."));
    }
  }

  /// <summary>
  /// Stored entries take their compressed size from their size. An open entry is closed first, and
  /// this entry takes i as its offset.
  /// </summary>
  public void b(nsoftware.core.ipz60x entry) {
    if(entries == null) {
      throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("Can't put another zip entry -- stream was finished!"));
    }
    
    int method = entry.f();
    if (method == 0) {
      entry.a(entry.i());
    }
    
    if(current != null) {
      e();
    }
    
    entry.e(i);
    entry.b(method);
    base.a(67324752);
    c(entry.d());
    c(GetFlags(entry));
    c(method);
    base.a(entry.g());
    // The mark falls right after the DOS time, where the three zero fields for the CRC and sizes
    // follow.
    base.e.a(nsoftware.core.j2cs.ipz60c.a("descriptor"));
    base.a(0);
    base.a(0);
    base.a(0);
    byte[] name = Encode(entry.b());
    int extraLength = entry.p().Length;
    c(name.Length);
    c(extraLength);
    base.e.a(name, 0, name.Length);
    base.e.a(entry.p(), 0, extraLength);
    h = 0;
    current = entry;
    crc.c();
    if (method == 8) {
      base.d.g();
    }
    // The encryption header follows the name and extra field, and e() counts it toward the
    // compressed size.
    if (entry.o()) {
      InitEncryption(ds, entry.e());
      base.e.a(hg, 0, hg.Length);
    }
  }
  
  /// <summary>
  /// Size is the deflated count for method 8 and h otherwise, plus 12 when encrypted; encrypted
  /// entries keep the CRC they arrived with, since no CRC is taken of their data. i moves past
  /// header, name, extra field and data: an 8-byte name, no extra field and 100 stored bytes add
  /// 138, plus 16 when a descriptor is appended.
  /// </summary>
  public void e() {
    if(current == null) {
      throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("current entry is null"));
    }
    
    if(current.f() == 8) {
      base.c();
    }
    
    long size =(current.f()==8)?base.d.c():h;
    if(ds.Length > 0 && current.o()) {
      size += hg.Length;
    } else  {
      current.c(crc.b());
    }
    current.d(h);
    current.a(size);
    i += size;
    i += 30 + Encode(current.b()).Length + current.p().Length;
    // When true, the three values fill the zeros in the header and base.e.c() returns to the end;
    // otherwise they follow a descriptor signature after the data.
    bool rewound = base.e.a(nsoftware.core.j2cs.ipz60c.a("descriptor"));
    if (!rewound) {
      base.a(134695760);
    }
    
    base.a((int) current.e());
    base.a((int) size);
    base.a((int) h);
    
    if (!rewound) {
      i += 16;
    } else  {
      base.e.c();
    }
    entries.d(current);
    current = null;
  }

  public override void a(byte[] buffer, int offset, int count) {
    if (current == null) {
      throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("current entry is null"));
    }
    // For a stored encrypted entry, the caller's buffer is encrypted in place before it is passed
    // on, so its contents change.
    if (current.f() == 0) {
      if (ds.Length > 0 && current.o()) {
        for (int index = offset; index < offset + count; index++) {
          byte encrypted = (byte) (buffer[index] ^ dt.a());
          dt.a(buffer[index]);
          buffer[index] = encrypted;
        }
      }
      base.e.a(buffer, offset, count);
    } else {
      base.a(buffer, offset, count);
    }
    if (ds.Length == 0 || !current.o()) {
      crc.a(buffer, offset, count);
    }
    h += count;
  }
  
  /// <summary>
  /// Encodes with ipz60a3.b when j is empty and with j as the encoding otherwise; an ipz60bf
  /// becomes an IOException that names j.
  /// </summary>
  private byte[] Encode(nsoftware.core.j2cs.ipz60c text) {
    try {
      if(j.c("")) {
        return nsoftware.core.ipz60a3.b(text);
      }
      return nsoftware.core.ipz60a3.a(nsoftware.core.j2cs.ipz60c.a(text), nsoftware.core.j2cs.ipz60c.a(j));
    } catch(nsoftware.core.ipz60bf) {
      throw new System.IO.IOException(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a("Invalid encoding "), j), nsoftware.core.j2cs.ipz60c.a("."))));
    }
  }
  
  /// <summary>
  /// Returns at once when entries is null, so a second call does nothing.
  /// </summary>
  public override void c() {
    if(entries == null) {
      return;
    }
    
    if(current != null) {
      e();
    }
  
    byte[] commentBytes = Encode(comment);

    int directorySize = 0;
    for(int index = 0; index < entries.a(); index++) {
      nsoftware.core.ipz60x entry = (nsoftware.core.ipz60x) entries.c(index);
      int method = entry.f();
      base.a(33639248);
      c(entry.d());
      c(entry.d());
      c(GetFlags(entry));
      c((int) (short) method);
      base.a(entry.g());
      base.a((int) entry.e());
      base.a((int) entry.m());
      base.a((int) entry.i());
      byte[] name = Encode(entry.b());
      c(name.Length);
      byte[] extra = entry.p();
      c(extra.Length);
      byte[] entryComment = Encode(entry.a());
      c(entryComment.Length);
      c(0);
      c(entry.l() ? 1 : 0);
     
     // A name for which b("/") holds must have bit 0x10 set in its attributes, or the write stops
     // with an exception.
     if(entry.b().b("/") && ((entry.c() & 0x10) ==0)) {
         throw new System.IO.IOException("Mismatch in directory attribute.");
     }
     
      base.a(entry.c());
      base.a((int) entry.j());
      base.e.a(name, 0, name.Length);
      base.e.a(extra, 0, extra.Length);
      base.e.a(entryComment, 0, entryComment.Length);
      // 46 is the fixed part of each central record; the end record then gives this total and i,
      // the offset right after the last local record, as the directory's start.
      directorySize += 46 + name.Length + extra.Length + entryComment.Length;
    }
    base.a(101010256);
    c(0);
    c(0);
    c((int) (short) entries.a());
    c((int) (short) entries.a());
    base.a(directorySize);
    base.a((int) i);
    c(commentBytes.Length);
    base.e.a(commentBytes, 0, commentBytes.Length);
    base.e.a();
    entries = null;
  }
  
  /// <summary>
  /// base.e.b() runs in finally, so it is called even when finishing throws.
  /// </summary>
  public override void b() {
    try {
      c();
    } finally {
      base.e.b();
    }
  }
}
