/*
 * Reads, lists, extracts, appends to, deletes from and writes tar archives, either held in a file
 * at u or read from a stream set through b(stream). LoadHeaders walks the archive in 512-byte
 * blocks through ReadHeader. It keeps each parsed header in headers and a TarFileEntry for it in
 * gt at the same index, and later calls rely on that pairing. With gzip set, DecompressToTemp
 * first writes a temporary tar that is read instead, and a6 wraps its output in ipz81c1. az, a0
 * and ReleaseReader pause, reopen and end the reader around each operation.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace nsoftware.core {
internal class TarArchive : ipz81v, ipz81an, ipz81bw {
	internal ipz81bh tarReader;

  /// <summary>
  /// Parsed headers in archive order, matching gt by index; null after a4, and in that case
  /// b(string,string) appends at tarReader.f().
  /// </summary>
  internal nsoftware.core.j2cs.ipz81e headers;

  private bool gzip = false;
  private bool suspendSkipped = false;
  private bool setFilePermissions = false;
  internal string tempTarPath = "";
  private bool readerSuspended = false;

  /// <summary>
  /// The archive's j() value saved by az, and 0 after ReleaseReader; a0 and ArchiveModified compare
  /// it with a fresh value.
  /// </summary>
  private long suspendedModifiedTime = 0L;
  /// <summary>
  /// Number of zero bytes a6 writes after the last entry, set through the extranullbytes setting;
  /// with 0 the output ends at that entry's padding.
  /// </summary>
  private int extraNullBytes = 0;

  private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();
  internal ipz81x gzipError = null;
  internal ipz81av gzipReader = null;

  public TarArchive(object owner, object config) : base(config) {
    if (owner is ipz81g) {
      base.k = ((ipz81g) owner);
    }
  }

  public override void ax(bool final){
    try {
      ab("");
    } catch (Exception) {}

    foreach (nsoftware.core.j2cs.ipz81b tempFile in tempFiles) {
      tempFile.i();
    }
    tempFiles.Clear();
  }

  public void ay(byte[] data, int offset, int length) {
    a(data, length, ((ipz81a7) this).u, ((ipz81a7) this).s);
  }

  /// <summary>
  /// Appends each byte from e() as a char until one is 0 or less; a 0 ends the string and a -1
  /// throws an IOException.
  /// </summary>
  private string ReadNullTerminatedString() {
    string result = "";

    int ch;
    while ((ch = tarReader.e()) > 0) {
      result += (char) ((byte) ch);
    }
    if (ch == -1) {
      throw new System.IO.IOException("Expected null character not found.");
    }
    return result;
  }

  /// <summary>
  /// Digits '0'-'7' accumulate in base 8, spaces and zero bytes are skipped wherever they occur,
  /// and any other byte throws 103; the digits 1750 give 512*1 + 64*7 + 8*5 = 1000.
  /// </summary>
  private long ReadOctal(long offset, int length) {
    long result = 0L;
    tarReader.a(offset);
    for (int index = 0; index < length; index++) {
      byte digit = (byte) tarReader.e();
      if (digit >= 48 && digit <= 55) {
        result = result * ((long) 8) + ((long) (digit - 48));
      } else if (digit != 32 && digit != 0) {
        throw new ipz81x(103, "A numeric field in the header contains non-numeric data.");
      }
    }
    return result;
  }

  private string ToOctal(long value) {
    if (value == 0L) {
      return "0";
    }

    string result = "";
    while (value != 0L) {
      long quotient = value / 8L;
      result = (value - quotient * 8L) + result;
      value = quotient;
    }
    return result;
  }

  /// <summary>
  /// Rounds the header plus its data up to a 512 boundary: a header at 0 with 1000 data bytes ends
  /// at 1512 and is padded to 1536. A result not below tarReader.f() returns -1, which ends the
  /// walk in LoadHeaders.
  /// </summary>
  private long NextHeaderOffset(long headerOffset, long dataSize) {
    long result;
    long end = headerOffset + 512L + dataSize;

    long remainder = end % 512L;
    if (remainder == 0L) {
      result = end;
    } else {
      result = end + (512L - remainder);
    }
    if (result >= tarReader.f()) {
      return -1L;
    }
    return result;
  }

  /// <summary>
  /// Length 8 gives five spaces, '0', a space and a zero byte, and BuildHeader writes this for both
  /// id fields.
  /// </summary>
  private byte[] CreateZeroIdField(int length)
  {
    byte[] field = new byte[length];

    for (int index = 0; index < length; index++) {
      field[index] = (byte) '\x20';
    }
    field[length - 3] = (byte) '0';
    field[length - 1] = (byte) '\x00';

    return field;
  }

  /// <summary>
  /// Digits sit right-aligned before a final space, with spaces in front of them: 1000 in 12 bytes
  /// fills positions 7 to 10. More than length - 1 digits throws.
  /// </summary>
  private byte[] CreateOctalField(long value, int length) {
    byte[] field = new byte[length];

    for (int index = 0; index < length - 1; index++) {
      field[index] = (byte) '\x20';
    }
    field[length - 1] = (byte) '\x20';

    string octal = ToOctal(value);
    if (octal.Length > length - 1) {
      throw new System.IO.IOException("Value too large");
    }
    nsoftware.core.j2cs.ipz81m.a(ipz81bf.d(octal), 0, field, length - 1 - octal.Length, octal.Length);

    return field;
  }

  private byte[] CreateChecksumField(long checksum) {
    byte[] field = new byte[8];

    for (int index = 0; index < 8; index++) {
      field[index] = (byte) '\x20';
    }
    field[6] = (byte) '\x00';

    string octal = ToOctal(checksum);
    if (octal.Length > 6) {
      throw new System.IO.IOException("Checksum too large");
    }
    nsoftware.core.j2cs.ipz81m.a(ipz81bf.d(octal), 0, field, 6 - octal.Length, octal.Length);

    return field;
  }

  /// <summary>
  /// The added 256 stands for the checksum field counted as eight spaces, as tar requires, because
  /// BuildHeader sums the header while that field is still zero.
  /// </summary>
  internal long ComputeChecksum(byte[] header) {
    long sum = 0L;

    for (int index = 0; index < header.Length; index++) {
      sum += (long) header[index];
    }
    return sum + 256L;
  }

  /// <summary>
  /// Lays out the ustar fields: name at 0, the entry.f mode bytes at 100, the ids, size at 124, and
  /// at 136 the time in seconds taken from the millisecond entry.d. The type at 156 is '2' with
  /// target g, '1' with target h, '5' when i is set, and 0 otherwise; the checksum is written last.
  /// </summary>
  private byte[] BuildHeader(ipz81ao entry) {
    byte[] header = new byte[512];

    for (int index = 0; index < 512; index++) {
      header[index] = (byte) '\x00';
    }

    byte[] name = ipz81bf.d(entry.jn);
    nsoftware.core.j2cs.ipz81m.a(name, 0, header, 0, name.Length);
    nsoftware.core.j2cs.ipz81m.a(entry.f, 0, header, 100, 8);
    nsoftware.core.j2cs.ipz81m.a(CreateZeroIdField(8), 0, header, 108, 8);
    nsoftware.core.j2cs.ipz81m.a(CreateZeroIdField(8), 0, header, 116, 8);
    nsoftware.core.j2cs.ipz81m.a(CreateOctalField(entry.c, 12), 0, header, 124, 12);
    nsoftware.core.j2cs.ipz81m.a(CreateOctalField(entry.d / 1000L, 12), 0, header, 136, 12);

    if (!entry.g.Equals("")) {
      header[156] = (byte) '\x32';
      byte[] symlinkTarget = ipz81bf.d(entry.g);
      nsoftware.core.j2cs.ipz81m.a(symlinkTarget, 0, header, 157, symlinkTarget.Length);
    } else if (!entry.h.Equals("")) {
      header[156] = (byte) '\x31';
      byte[] hardlinkTarget = ipz81bf.d(entry.h);
      nsoftware.core.j2cs.ipz81m.a(hardlinkTarget, 0, header, 157, hardlinkTarget.Length);
    } else if (entry.i) {
      header[156] = (byte) '\x35';
    }
    long checksum = ComputeChecksum(header);
    nsoftware.core.j2cs.ipz81m.a(CreateChecksumField(checksum), 0, header, 148, 8);

    return header;
  }

  public nsoftware.core.j2cs.ipz81e h() { return gt; }

  /// <summary>
  /// With gzip set, only suspendSkipped is recorded. Without a stream, g() is called on the reader
  /// and the archive's j() is saved, so a0 can tell whether the file changed in the meantime.
  /// </summary>
  protected internal override void az() {
    if (gzip) {
      suspendSkipped = true;
      return;
    }

    if (base.i == null) {
      tarReader.g();
      readerSuspended = true;
      suspendedModifiedTime = new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u).j();
    }
  }

  /// <summary>
  /// g() is called here unless az already called it; either way the saved j() value goes back to 0.
  /// </summary>
  protected internal void ReleaseReader() {
    if (readerSuspended && !suspendSkipped) {
      readerSuspended = false;
    } else {
      tarReader.g();
      suspendSkipped = false;
    }
    suspendedModifiedTime = 0;
  }

  /// <summary>
  /// A stream source is rewound to 0, and a file source gets a new reader on the temporary tar or
  /// on the archive. Headers reload only when j() differs from the value saved in az and gm is not
  /// 1; a failed reload calls g() on the reader before the error is rethrown.
  /// </summary>
  protected internal override void a0() {
    readerSuspended = false;
    if (suspendSkipped) {
      return;
    }

    if (base.i != null) {
      tarReader.a(0L);
    } else {
      nsoftware.core.j2cs.ipz81b archiveFile = new nsoftware.core.j2cs.ipz81b(gzip ? tempTarPath : ((ipz81a7) this).u);
      tarReader = new ipz81bh(archiveFile, "r");

      if (!(suspendedModifiedTime == new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u).j()) && gm != 1) {
        try {
          LoadHeaders();
        } catch (System.IO.IOException ex) {
          tarReader.g();
          throw ex;
        }
      }
    }
  }

  public void b(nsoftware.core.j2cs.ipz81i stream) {
    base.i = stream;
  }

  public void a(nsoftware.core.j2cs.ipz81i stream) {
    base.h = stream;
  }

  private bool ArchiveModified() {
    if (suspendSkipped) {
      return false;
    }
    return !(suspendedModifiedTime == new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u).j());
  }

  public bool f() { return gzip; }

  public void b(bool value) {
    if (ac()) {
      ((ipz81a7) this).a(125, "Component is busy.");
    }
    gzip = value;
  }

  public bool i() { return setFilePermissions; }

  public void a(bool value) {
    if (value) {
      throw new ipz81x(131, "Tar permissions not supported in .NET.");
    }
    setFilePermissions = value;
  }

  /// <summary>
  /// Writes one gt entry to output and, when gr is set, also passes its bytes to a. Link entries
  /// get only a header. Other entries may be skipped through a; otherwise they get a header, their
  /// data and zero padding, and then f(index) is called.
  /// </summary>
  private void WriteEntry(int index, nsoftware.core.j2cs.ipz81i output) {
    string path = ((TarFileEntry) gt.b(index)).j();

    ipz81ao header = new ipz81ao();
    header.jn = ((TarFileEntry) gt.b(index)).f();

    // A non-empty c() or g() produces a link header of size 0, and no source file is opened.
    if (!(((TarFileEntry) gt.b(index)).c().Equals("") && ((TarFileEntry) gt.b(index)).g().Equals(""))) {
      header.c = 0L;
      header.d = nsoftware.core.j2cs.ipz81m.a();
      header.g = ((TarFileEntry) gt.b(index)).c();
      header.h = ((TarFileEntry) gt.b(index)).g();
      byte[] linkHeader = BuildHeader(header);
      if (output != null) {
        output.ag(linkHeader);
      }
      if (gr) {
        a(linkHeader, linkHeader.Length, ((ipz81a7) this).u, ((ipz81a7) this).s);
      }
      return;
    }

    // The array lets a(index, skip) change the result of a(path, index) before it is checked.
    bool[] skip = { a(path, index) };
    a(index, skip);
    if (skip[0]) {
      return;
    }

    nsoftware.core.j2cs.ipz81b file = new nsoftware.core.j2cs.ipz81b(path);
    header.d = file.j();

    byte[] mode = ((TarFileEntry) gt.b(index)).i();
    if (mode != null) {
      header.f = mode;
    }

    if (header.d < 0) {
      header.d = 0;
    }

    // When k() is true, size is 0 and i is set, so type '5' is written and no data follows the
    // header.
    if (file.k()) {
      header.c = 0L;
      header.a();
      header.i = true;
    } else {
      header.c = file.b();
    }
    ((TarFileEntry) gt.b(index)).c(header.c);
    ((TarFileEntry) gt.b(index)).d(header.c);

    if (!file.h()) {
      throw new ipz81x(111, "File not found: " + path);
    }

    byte[] fileHeader = BuildHeader(header);
    if (output != null) {
      output.ag(fileHeader);
    }
    // With gzip on, the header and the data are not passed to a here.
    if (!gzip && gr) {
      a(fileHeader, fileHeader.Length, ((ipz81a7) this).u, ((ipz81a7) this).s);
    }

    if (file.k()) {
      return;
    }

    byte[] buffer = new byte[ipz81a7.j];
    int read;
    nsoftware.core.j2cs.ipz81g input = new nsoftware.core.j2cs.ipz81g(path);
    while ((read = input.aq(buffer, 0, ipz81a7.j)) != -1 && !go) {
      ((ipz81a7) this).s = ((ipz81a7) this).s + read;
      if (!gr) {
        a(null, 0, ((ipz81a7) this).u, ((ipz81a7) this).s);
      } else {
        if (!gzip) {
          a(buffer, read, ((ipz81a7) this).u, ((ipz81a7) this).s);
        }
      }
      if (output != null) {
        output.bt(buffer, 0, read);
      }
      h(0);
    }
    input.br();

    // 1000 data bytes need 512 - 488 = 24 zeros; 1024 bytes give 512, which is reset to 0.
    int paddingLength = (int) (512L - file.b() % 512L);
    if (paddingLength == 512) paddingLength = 0;
    byte[] padding = new byte[paddingLength];
    int position;
    for (position = 0; position < paddingLength; position++) padding[position] = (byte) '\x00';
    if (output != null) {
      output.ag(padding);
    }
    if (!gzip && gr) {
      a(padding, paddingLength, ((ipz81a7) this).u, ((ipz81a7) this).s);
    }

    f(index);
  }

  /// <summary>
  /// Gives the name handed to ipz81c1 in a6: "" gives "temp.tar", and after w() is applied
  /// "x.tar.gz" gives "x.tar", "x.tgz" also gives "x.tar", and any other name gets ".temp.tar"
  /// appended.
  /// </summary>
  private string GetTempTarName(string archiveName) {
    if (archiveName.Equals("")) {
      return "temp.tar";
    }
    archiveName = w(archiveName);
    if (archiveName.EndsWith(".tar.gz")) {
      return ipz81bf.a(archiveName, 0, (archiveName.Length) - (".gz".Length));
    } else if (archiveName.EndsWith(".tgz")) {
      return ipz81bf.a(archiveName, 0, (archiveName.Length) - "tgz".Length - 1) + ".tar";
    } else {
      return archiveName + ".temp.tar";
    }
  }

  /// <summary>
  /// Copies every entry that does not match filter, or that matches gv, into a temporary file that
  /// then takes the archive's place. Refused with 125 while busy and with 0x7a when gzip is set.
  /// </summary>
  public void c(string filter) {
    if (ac()) ((ipz81a7)this).a(125, "Component is busy.");
    if (gzip) ((ipz81a7)this).a(0x7a, ".tar.gz files cannot be deleted from.");

    try {
      go = false;
      a7();
      a0();
      gm = 2;

      nsoftware.core.j2cs.ipz81b tempFile = nsoftware.core.j2cs.ipz81b.a("ipwz", "tmp");
      nsoftware.core.j2cs.ipz81f tempOutput = new nsoftware.core.j2cs.ipz81f(tempFile);
      tarReader.a(0L);

      byte[] buffer = new byte[1024];
      for (int index = 0; index < gt.a(); index++) {
        long entryLength;
        // Each b is 512 bytes past its header, so an entry spans from its header to the next
        // header; the last entry spans to tarReader.f(), taking any trailing zero blocks with it.
        if (index == headers.a() - 1) {
          entryLength = tarReader.f() - ((ipz81ao) headers.c(index)).b + 512L;
        } else {
          entryLength = ((ipz81ao) headers.c(index + 1)).b - ((ipz81ao) headers.c(index)).b;
        }

        string entryName = ((TarFileEntry) gt.b(index)).f();

        bool remove = a(entryName, filter, false) && !a(entryName, gv, false);
        if (remove) {
          for (long toSkip = entryLength; toSkip > 0;) {
            int step = (int) Math.Min(toSkip, (long) int.MaxValue);
            tarReader.a(step);
            toSkip -= step;
          }
        } else {
          for (long remaining = entryLength; remaining > 0 && !go;) {
            int count = remaining < 1024 ? (int) remaining : 1024;
            tarReader.b(buffer, 0, count);
            tempOutput.bt(buffer, 0, count);
            remaining -= count;
            h(0);
          }
          // If go was set, the partial copy is deleted and the archive is left unchanged.
          if (go) {
            tempOutput.br();
            tempFile.i();
            go = false;
            gm = 1;
            return;
          }
        }
      }
      tempOutput.br();
      // The reader is released before the archive is deleted and replaced; a fresh reader then
      // opens on the result, and a7 rebuilds headers and gt.
      ReleaseReader();

      new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u).i();
      tempFile.a(new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u));
      tarReader = new ipz81bh(((ipz81a7) this).u, "r");
      gm = 1;

      a7();
    } catch (System.IO.IOException ex) {
      base.a(ex);
    }
  }

  /// <summary>
  /// Appends the file at sourcePath as entryName through a reader opened "rw". Refused with 125
  /// while busy and with 0x79 when gzip is set; headers reload first unless gm is 1 and
  /// ArchiveModified reports no change.
  /// </summary>
  public void b(string sourcePath, string entryName) {
    if (ac()) ((ipz81a7)this).a(125, "Component is busy.");
    if (gzip) ((ipz81a7)this).a(0x79, ".tar.gz files cannot be appended to.");

    go = false;
    try {
      ((ipz81a7) this).s = 0L;
      ((ipz81a7) this).t = new nsoftware.core.j2cs.ipz81b(sourcePath).b();

      if (!(gm == 1 && !ArchiveModified())) {
        a7();
      }
      gm = 2;

      tarReader = new ipz81bh(((ipz81a7) this).u, "rw");
      ipz81ao header = new ipz81ao();
      header.jn = entryName;

      nsoftware.core.j2cs.ipz81b source = new nsoftware.core.j2cs.ipz81b(sourcePath);
      header.d = source.j();
      if (header.d < 0) header.d = 0;

      if (t(sourcePath)) { header.c = 0; header.i = true; } else header.c = source.b();

      if (!new nsoftware.core.j2cs.ipz81b(sourcePath).h()) throw new ipz81x(111, "File not found: " + sourcePath);

      byte[] headerBytes = BuildHeader(header);
      // The header goes just after the last entry's padded data, over any trailing zero blocks.
      long originalLength = tarReader.f();
      // Example: a last entry with data at 1024 and size 1000 rounds up to 1024 bytes, so the new
      // header goes at 2048; with no entries the offset is 0.
      if (headers != null) {
        originalLength = 0L;
        if (headers.a() > 0) {
          ipz81ao last = (ipz81ao) headers.b(headers.a() - 1);
          originalLength = last.b + (last.c + 511L) / 512L * 512L;
        }
      }
      tarReader.a(originalLength);
      tarReader.a(headerBytes);

      if (gr) a(headerBytes, headerBytes.Length, ((ipz81a7) this).u, ((ipz81a7) this).s);

      // When t(sourcePath) is true, the entry has size 0 and only its header is written.
      if (t(sourcePath)) { ReleaseReader(); gm = 0; a7(); return; }

      nsoftware.core.j2cs.ipz81g input = new nsoftware.core.j2cs.ipz81g(sourcePath);
      byte[] buffer = new byte[ipz81a7.j];
      int read;
      while ((read = input.aq(buffer, 0, ipz81a7.j)) != -1 && !go) {
        ((ipz81a7) this).s += read;
        if (gr) a(buffer, read, ((ipz81a7) this).u, ((ipz81a7) this).s); else a(null, 0, ((ipz81a7) this).u, ((ipz81a7) this).s);
        tarReader.a(buffer, 0, read);
        h(0);
      }

      input.br();

      // If go was set, the reader's b is given the offset where the new header began, and no
      // padding is written.
      if (go) {
        tarReader.b(originalLength);
        ReleaseReader();
        gm = 0;
        return;
      }
      int paddingLength = (int) (512L - source.b() % 512L);
      if (paddingLength == 512) paddingLength = 0;
      byte[] padding = new byte[paddingLength];
      int position;
      for (position = 0; position < paddingLength; position++) padding[position] = (byte) '\x00';
      tarReader.a(padding);
      if (gr) a(padding, paddingLength, ((ipz81a7) this).u, ((ipz81a7) this).s);

      // No end-of-archive zero blocks follow the new entry; LoadHeaders still stops at the end of
      // the file because NextHeaderOffset returns -1 there.
      ReleaseReader();
      gm = 0;
      a7();
    } catch (System.IO.IOException ex) {
      base.a(ex);
    } finally {
      if (gm != 1) gm = 0;
    }
  }

  /// <summary>
  /// Writes every gt entry whose gu flag is false to the stream set by a(stream), or else to a new
  /// file at u, wrapped in ipz81c1 when gzip is set. If d() returns false, nothing is written.
  /// </summary>
  public override void a6() {
    if (ac()) {
      ((ipz81a7) this).a(125, "Component is busy.");
    }

    nsoftware.core.j2cs.ipz81i output = null;
    try {
      if (!d()) {
        return;
      }
      gm = 2;

      if (base.h != null) {
        output = base.h;
      } else {
        output = (!(((ipz81a7) this).u.Equals("")) ? new nsoftware.core.j2cs.ipz81f(((ipz81a7) this).u) : (nsoftware.core.j2cs.ipz81f) null);
      }
      nsoftware.core.j2cs.ipz81i target = output;

      if (gzip) {
        // ipz81c1 receives this as its listener only when gr is set, along with the GetTempTarName
        // name and the flag base.h == null || gp.
        output = new ipz81c1(target, gn, (gr ? this : (ipz81an) null));
        ((ipz81c1) ((object) output)).a(GetTempTarName(((ipz81a7) this).u));
        ((ipz81c1) ((object) output)).a(base.h == null || gp);
      } else {
        output = target;
      }

      int index;
      for (index = 0; index < gt.a(); index++) {
        if (!gu[index] && !go) {
          WriteEntry(index, output);
        }
      }

      if (extraNullBytes > 0) {
        byte[] nullBytes = new byte[extraNullBytes];
        int position;
        for (position = 0; position < extraNullBytes; position++) nullBytes[position] = (byte) '\x00';
        output.bt(nullBytes, 0, extraNullBytes);
      }

      // An output is closed only if it was made here, is the gzip wrapper, or gp is set. The catch
      // follows the same rule and ignores close errors, so base.a receives the original
      // IOException.
      if (gzip || base.h == null || gp) {
        if (output != null) {
          output.br();
        }
      }
    } catch (System.IO.IOException ex) {
      try {
        if (gzip || base.h == null || gp) {
          if (output != null) {
            output.br();
          }
        }
      } catch (Exception) { }
      base.a(ex);
    } finally {
      gm = 0;
    }

    if (go) {
      try {
        new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u).i();
      } catch (Exception) { }
      ba();
    }
  }

  /// <summary>
  /// Called through GzipProgressForwarder while DecompressToTemp runs; an ipz81x from h(0) is
  /// stored in gzipError instead of leaving this callback, and DecompressToTemp rethrows it
  /// afterwards.
  /// </summary>
  public void a1(long bytes, int percent) {
    if (base.k != null) base.k.bb(null, "", bytes, percent);
    try {
      h(0);
    } catch (ipz81x ex) {
      gzipError = ex;
    }
  }

  private nsoftware.core.j2cs.ipz81b CreateTempFile(string prefix, string suffix)
  {
    nsoftware.core.j2cs.ipz81b tempFile = nsoftware.core.j2cs.ipz81b.a(prefix, suffix);
    tempFiles.Add(tempFile);
    return tempFile;
  }

  protected internal override void a5() {
    gt.Add(new TarFileEntry());
  }

  /// <summary>
  /// Has ipz81av read the archive at u into a tracked temporary file through ab, h, e and i;
  /// afterwards ab("") and a null gzipReader end the session.
  /// </summary>
  private void DecompressToTemp() {
    nsoftware.core.j2cs.ipz81b tempFile = null;
    tempFile = CreateTempFile("tmp", ".tmp");
    tempTarPath = tempFile.d();

    GzipProgressForwarder forwarder = new GzipProgressForwarder(this);
    gzipReader = new ipz81av(forwarder, this);
    gzipError = null;

    gzipReader.ab(((ipz81a7) this).u);
    gzipReader.h();
    gzipReader.e(tempTarPath);
    gzipReader.i();

    gzipReader.ab("");
    gzipReader = null;
    if (gzipError != null) throw gzipError;
  }

  public override void a2(){
    base.a2();
    if (gzipReader != null) gzipReader.a2();
  }

  /// <summary>
  /// A gzip source must be a file. If go is set after decompressing, the method returns before
  /// headers or gt change, and an empty source yields no entries.
  /// </summary>
  private void LoadHeaders() {
    long offset = 0L;
    ipz81ao header;

    if (gzip) {
      if (base.i != null) {
        throw new ipz81x(702, "Streaming does not handle Gzip compression.");
      }

      DecompressToTemp();
      if (go) {
        return;
      }
      tarReader = new ipz81bh(tempTarPath, "r");
    } else {
      if (base.i != null) {
        tarReader = new ipz81bh(base.i);
      } else {
        tarReader = new ipz81bh(((ipz81a7) this).u, "r");
      }
    }

    headers = new nsoftware.core.j2cs.ipz81e();

    if (tarReader.f() == 0L) {
      offset = (long) -1L;
    }

    // A null header, which comes from an empty name, is retried once at the next block; a second
    // null in a row ends the walk.
    while (offset != -1L) {
      header = ReadHeader(offset);
      if (header == null) {
        if ((offset = NextHeaderOffset(offset, 0L)) == -1L) {
          break;
        }
        header = ReadHeader(offset);
      }
      if (header == null) {
        break;
      }

      headers.Add(header);
      offset = NextHeaderOffset(offset, header.c);
    }

    gt.Clear();

    for (int index = 0; index < headers.a(); index++) {
      header = (ipz81ao) headers.b(index);
      gt.Add(new TarFileEntry());
      ((TarFileEntry) gt.b(index)).a(nsoftware.core.j2cs.ipz81k.a(header.d * 1000L));
      ((TarFileEntry) gt.b(index)).h(v(header.jn));
      ((TarFileEntry) gt.b(index)).d(y(header.jn));
      ((TarFileEntry) gt.b(index)).c(header.c);
      ((TarFileEntry) gt.b(index)).d(((TarFileEntry) gt.b(index)).a());
      ((TarFileEntry) gt.b(index)).a(0);
      ((TarFileEntry) gt.b(index)).b(header.f);
      ((TarFileEntry) gt.b(index)).f(header.g);
      ((TarFileEntry) gt.b(index)).e(header.h);
    }
  }

  /// <summary>
  /// b records where the data starts, at offset + 512, and an empty name returns null. Size, time
  /// and checksum come from the octal fields at 124, 136 and 148.
  /// </summary>
  private ipz81ao ReadHeader(long offset) {
    tarReader.a(offset);

    ipz81ao header = new ipz81ao();
    header.b = offset + 512L;
    header.jn = ReadNullTerminatedString();
    if (header.jn.Equals("")) {
      return null;
    }

    header.c = ReadOctal(offset + 124L, 12);
    header.d = ReadOctal(offset + 136L, 12);
    header.e = ReadOctal(offset + 148L, 8);

    tarReader.a(offset + 156L);

    byte value = tarReader.c();
    // Type 50 ('2') or 49 ('1') reads a link target from 157 up to the first zero byte, and the
    // mode is not read for these headers.
    if (value == 50) {
      ipz81bt symlinkTarget = new ipz81bt();
      while ((value = tarReader.c()) > 0) {
        symlinkTarget.b(value);
      }
      header.g = ipz81bf.a(symlinkTarget.a());
    } else if (value == 49) {
      ipz81bt hardlinkTarget = new ipz81bt();
      while ((value = tarReader.c()) > 0) {
        hardlinkTarget.b(value);
      }
      header.h = ipz81bf.a(hardlinkTarget.a());
    } else {
      // 53 ('5') marks a directory; the 8 mode bytes from 100 go into header.f, and a short read
      // throws 103.
      header.i = (value == 53);

      tarReader.a(offset + 100L);
      if (tarReader.b(header.f, 0, 8) < 8) {
        throw new ipz81x(103, "Unable to read Tar headers.");
      }
    }
    return header;
  }

  /// <summary>
  /// Without a stream, an empty or missing path is reported with 119. The reader is released both
  /// before and after LoadHeaders; on IOException gt is cleared and ae() is called before base.a
  /// reports the error.
  /// </summary>
  public override void a7() {
    go = false;

    if (ac()) {
      ((ipz81a7) this).a(125, "Component is busy.");
    }
    if (base.i == null && ((ipz81a7) this).u.Equals("")) {
      ((ipz81a7) this).a(119, "A valid archive filename must be specified.");
    }
    if (base.i == null && !(new nsoftware.core.j2cs.ipz81b(((ipz81a7) this).u).h())) {
      ((ipz81a7) this).a(119, "Archive does not exist. Please specify a valid archive filename.");
    }

    try {
      if (tarReader != null) {
        ReleaseReader();
      }
      gm = 1;
      go = false;
      LoadHeaders();
      ReleaseReader();
    } catch (System.IO.IOException ex) {
      gt.Clear();
      ae();
      base.a(ex);
    }
  }

  protected internal override string a3(ipz81i setting) {
    if (setting.a("setfilepermissions")) {
      if (setting.b()) return "" + i();
      a(setting.h());
      return "";
    }
    if (setting.a("writetoprogressevent")) {
      if (setting.b()) return "" + af();
      g(setting.h());
      return "";
    }
    if (setting.a("extranullbytes")) {
      if (setting.b()) return "" + extraNullBytes;
      extraNullBytes = setting.g();
      return "";
    }
    return base.a3(setting);
  }

  private void ApplyFilePermissions(int index) { 
    throw new ipz81x(131, "Tar permissions are not supported in .NET."); 
  }

  /// <summary>
  /// Directories are created from gs plus the entry path, reporting 113 on failure. Links are
  /// reported through a with 134 or 135. Any other entry gives a an ipz81bz over tarReader that
  /// starts at b and covers c bytes.
  /// </summary>
  protected internal override void a9(int index)
  {
    ipz81ao header = (ipz81ao) headers.c(index);

    if (header.i) {
      nsoftware.core.j2cs.ipz81b directory = new nsoftware.core.j2cs.ipz81b(gs + ((TarFileEntry) gt.b(index)).j());
      if (!(directory.c())) ((ipz81a7)this).a(113, "Failed to create necessary directories.");
    } else if (header.g.Length > 0) {
      a("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.jn);
    } else if (header.h.Length > 0) {
      a("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.jn);
    } else {
      nsoftware.core.j2cs.ipz81i entryStream = new ipz81bz(tarReader, header.b, header.c);
      a(((TarFileEntry) gt.b(index)).j(), ((TarFileEntry) gt.b(index)).f(), entryStream, header.d * 1000L, index);
    }
    if (setFilePermissions) ApplyFilePermissions(index);
  }

  protected internal override void a4() {
    if (tarReader != null) ReleaseReader();
    headers = null;
  }
}
}

namespace nsoftware.core {
/// <summary>
/// Only bb is passed on, as listener.a1; the other callbacks do nothing.
/// </summary>
internal class GzipProgressForwarder : ipz81b6 {

  internal ipz81bw listener = null;

  public GzipProgressForwarder (ipz81bw target){
    listener = target;
  }

  public void bb(byte[] data, string name, long bytes, int percent) {
          if (listener != null) listener.a1(bytes, percent);
  }

  public void bc(string[] names, bool[] flags) { }
  public void bd(string name, int code, int index, string message, bool[] flags) { }
  public void be(int index, bool[] flags) { }
  public void bf(int index) { }
}

}
