/*
 * Reads an existing ZIP archive and serves its entries. g() finds the end record near the end of
 * the file and reads the central directory into gn, an array of ipz60x entries. Later calls use
 * those entries to check each local header and to build a stream over the entry's data. The
 * archive can be rewritten without chosen entries through a temporary file, after which the
 * directory is read again. A suspend and resume pair gives up gm and reopens it, rereading the
 * directory only if the file's j() value changed meanwhile.
 */
namespace nsoftware.core;

internal class ipz60a8 {
  internal nsoftware.core.j2cs.ipz60f gm;
  internal nsoftware.core.ipz60x[] gn;
  private byte[] copyBuffer;
  /// <summary>
  /// Central directory offset taken from the end record; ipz60ay treats a nonzero value as the
  /// place for new entries and then sets it to 0.
  /// </summary>
  internal long d = 0;
  internal nsoftware.core.j2cs.ipz60c go = nsoftware.core.j2cs.ipz60c.a("");
  internal nsoftware.core.j2cs.ipz60c gp = nsoftware.core.j2cs.ipz60c.a("");
  internal nsoftware.core.j2cs.ipz60c gq = nsoftware.core.j2cs.ipz60c.a("");
  protected internal byte[] gr = new byte [0];
  /// <summary>
  /// Entry count from the end record; it stays -1 until g() has run.
  /// </summary>
  public int gs = -1;
  /// <summary>
  /// Masking with gl keeps the low 32 bits, so a field that h() returned as a negative int comes
  /// back as its unsigned value; gl is also the size limit checked when opening.
  /// </summary>
  internal static long gl = 4294967295L;
  private long suspendedModified = 0;
  private bool suspended = false;

  public ipz60a8() {
  }
  
  /// <summary>
  /// Rejects a file whose i() exceeds gl before opening it, and if reading the directory throws an
  /// IOException, calls gm.b() before rethrowing.
  /// </summary>
  public ipz60a8(nsoftware.core.j2cs.ipz60c fileName, nsoftware.core.j2cs.ipz60c encoding) {
    go = encoding;
    gq = fileName;
    nsoftware.core.j2cs.ipz60b file = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(fileName));
    if (file.i() > gl) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Huge zip files (over 4 GB) are not supported."));
    }
    gm = new nsoftware.core.j2cs.ipz60f(file, nsoftware.core.j2cs.ipz60c.a("r"));
    try {
      g();
    } catch (System.IO.IOException error) {
      gm.b();
      throw error;
    }
  }

  public virtual void a(byte[] password) {
    gr = password;
  }
  
  internal int e() {
    int value = gm.a() & 255;
    return value;
  }
  
  internal int l() {
    // The first byte is the low one, so bytes 0x34 then 0x12 give 0x1234; h() joins two such
    // halves the same way, and the upper half can set the int's sign bit, which is why callers
    // mask with gl.
    int value = e() | e() << 8;
    return value;
  }
  
  internal int h() {
    int value = l() | l() << 16;
    return value;
  }
  
  internal nsoftware.core.j2cs.ipz60c b(int length) {
    byte[] bytes = new byte [length];
    gm.b(bytes, 0, bytes.Length);
    // An empty go decodes with ipz60a3.a(bytes) alone; otherwise go is passed along as the
    // encoding.
    nsoftware.core.j2cs.ipz60c text = go.c("") ? ipz60a3.a(bytes) : ipz60a3.a(bytes, go);
    return text;
  }
  
  internal void g() {
    // Searches backward from 22 bytes before gm.e(), one byte per try, because a comment after the
    // end record pushes the record further back; the search gives up before the archive start or
    // once it is more than 65557 bytes from gm.e().
    long position = gm.e() - 22;
    do {
      if (position < 0 || gm.e() - position > 65557) {
        throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("The central directory was not found."));
      }
      gm.b(position--);
    } while (h() != 101010256);
    // The record starts four bytes before where the signature read ended; its other fields are
    // read at fixed offsets from there: 10 for the entry count, 16 for the directory offset and 20
    // for the comment length.
    long endRecord = gm.c() - 4;
    // The disk number right after the signature must be 0.
    if (l() != 0) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Archives spanning multiple disks are not supported."));
    }
    gm.b(endRecord + 10);
    gs = l();
    gm.b(endRecord + 16);
    d = h() & 4294967295L;
    gm.b(endRecord + 20);
    int commentLength = l();
    if (commentLength > 0) {
      gp = b(commentLength);
    }
    gm.b(d);
    gn = new nsoftware.core.ipz60x [gs];
    // Each record is read at fixed offsets from its own start; after the offset at 42, the name,
    // extra field and comment are read in turn, which leaves the next record ready for the next
    // pass.
    for (int index = 0; index < gs; index++) {
      long header = gm.c();
      if (h() != 33639248) {
        throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Wrong central directory signature."));
      }
      gm.b(header + 6);
      int version = l();
      gm.b(header + 8);
      int flags = l();
      bool encrypted = (flags & 1) == 1;
      int method = l();
      int dosTime = h();
      int crc = h();
      long compressedSize = h() & 4294967295L;
      long size = h() & 4294967295L;
      int nameLength = l();
      int extraLength = l();
      int entryCommentLength = l();
      // Disk number and internal attributes are read only to step past them.
      l();
      l();
      int attributes = h();
      gm.b(header + 42);
      int offset = h();
      nsoftware.core.j2cs.ipz60c name = b(nameLength);
      nsoftware.core.ipz60x entry = new nsoftware.core.ipz60x(name);
      // c(long) stores the CRC while c(int) stores the DOS time, so the long mask on crc selects
      // the CRC overload here.
      entry.b(method);
      entry.c(crc & 4294967295L);
      entry.d(size);
      entry.a(compressedSize);
      entry.c(dosTime);
      entry.b(encrypted);
      entry.a(flags);
      entry.f(version);
      entry.g(attributes);
      if (extraLength > 0) {
        byte[] extra = new byte [extraLength];
        gm.b(extra, 0, extraLength);
        entry.a(extra);
      }
      if (entryCommentLength > 0) {
        entry.a(b(entryCommentLength));
      }
      entry.d(index);
      entry.e(offset & 4294967295L);
      gn[index] = entry;
    }
  }
  
  public nsoftware.core.ipz60x c(int index) {
    nsoftware.core.ipz60x entry = gn[index];
    return entry;
  }
  
  /// <summary>
  /// Checks the local header at entry.j() against the directory entry and returns where the data
  /// starts: 30 bytes plus the name and extra lengths past the header, so a header at 1000 with an
  /// 8-byte name and no extra field gives 1038. A zero DOS time in the header is accepted without
  /// comparison.
  /// </summary>
  private long ReadLocalHeader(nsoftware.core.ipz60x entry) {
    long headerOffset = entry.j();
    gm.b(headerOffset);
    if (h() != 67324752) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Wrong local header signature"));
    }
    gm.b(headerOffset + 6);
    int flags = l();
    if (entry.o() != ((flags & 1) == 1)) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Encryption bit mismatch"));
    }
    if (entry.f() != l()) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Compression method mismatch"));
    }
    long dosTime = h();
    if (dosTime != 0 && entry.g() != dosTime) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Dos time mismatch"));
    }
    gm.b(headerOffset + 26);
    int nameLength = l();
    int variableLength = nameLength + l();
    long dataOffset = headerOffset + 30 + variableLength;
    // With flag bit 8 set, the CRC and sizes are in a descriptor right after the compressed data,
    // and it must begin with its signature; otherwise they are read from the header starting at
    // offset 14.
    if ((flags & 8) == 8) {
      gm.b(dataOffset + entry.m());
      if (h() != 134695760) {
        throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Data descriptor signature not found"));
      }
    } else {
      gm.b(headerOffset + 14);
    }
    if (entry.e() != (long) (ulong) (uint) h()) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("CRC mismatch"));
    }
    if (entry.m() != (h() & 4294967295L)) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Compressed size mismatch"));
    }
    if (entry.i() != (h() & 4294967295L)) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Uncompressed size mismatch"));
    }
    long result = dataOffset;
    return result;
  }
  
  /// <summary>
  /// Passes the count low bytes of value to output.b, lowest first: 0x01020304 with count 4 gives
  /// 04 03 02 01.
  /// </summary>
  private void WriteLittleEndian(nsoftware.core.j2cs.ipz60h output, long value, int count) {
    for (int index = 0; index < count; index++) {
      output.b((int) (byte) (value >> 8 * index));
    }
  }
  
  /// <summary>
  /// Moves count bytes in chunks of up to 2000 through one reused buffer, so 4500 goes as 2000,
  /// 2000 and 500. A negative count copies full chunks until a read comes back short, and any short
  /// read ends the loop. When progress is given, each chunk first checks progress.l() and stops if
  /// it is true.
  /// </summary>
  private void CopyBytes(nsoftware.core.j2cs.ipz60f input, nsoftware.core.j2cs.ipz60h output, int count, nsoftware.core.ipz60n progress) {
    if (copyBuffer == null) {
      copyBuffer = new byte [2000];
    }
    int remaining = count;
    int read = 0;
    int next;
    for (; remaining != 0; remaining = next) {
      if (progress != null) {
        if (progress.l()) {
          break;
        }
        progress.r(0);
      }
      int chunk = remaining > 2000 || remaining <= -1 ? 2000 : remaining;
      read = input.b(copyBuffer, 0, chunk);
      output.b(copyBuffer, 0, read);
      next = read == chunk ? remaining - chunk : 0;
    }
  }
  
  /// <summary>
  /// Rewrites the archive into a temporary file without the entries flagged in deleted, which needs
  /// one slot per entry. Local records are taken to lie back to back in directory order, each
  /// ending where the next begins and the last ending at d. With records at 0, 120 and 300, d at
  /// 450 and the second deleted, the kept records land at 0 and 120 and the directory at 270.
  /// </summary>
  public void a(bool[] deleted, nsoftware.core.ipz60n progress) {
    nsoftware.core.j2cs.ipz60b tempFile = nsoftware.core.j2cs.ipz60b.a("ipwz", "tmp");
    nsoftware.core.j2cs.ipz60h output = new nsoftware.core.j2cs.ipz60h(tempFile);
    gm.b(0L);
    long[] offsets = new long[gn.Length];
    long newOffset = 0;
    int keptCount = 0;
    int index;
    long length;
    for (index = 0; index < gn.Length; index++) {
      if (index == gn.Length - 1) {
        length = d - gn[index].j();
      } else {
        length = gn[index + 1].j() - gn[index].j();
      }
      if (!deleted[index]) {
        keptCount++;
        CopyBytes(gm, output, (int) length, progress);
        // progress must be non-null here; on a stop, output.d() and tempFile.c() are called and
        // the method returns before the archive is replaced.
        if (progress.l()) {
          output.d();
          tempFile.c();                
          return;
        }
        offsets[index] = newOffset;
        newOffset += length;
      } else {
        gm.b((int) length);
      }
    }
    int directorySize = 0;
    int entryIndex;
    long header;
    int nameLength, commentLength, recordLength;
    // Each kept central record is copied up to its offset field, and the new offset from offsets
    // takes the old four bytes' place; name and comment lengths come from the record itself, the
    // extra length from gn.
    for (entryIndex = 0; entryIndex < gn.Length; entryIndex++) {
      header = gm.c();
      gm.b(header + 28);
      nameLength = l();
      gm.b(header + 32);
      commentLength = l();
      gm.b(header);
      if (!deleted[entryIndex]) {
        CopyBytes(gm, output, 42, null);
        WriteLittleEndian(output, offsets[entryIndex], 4);
        directorySize += 46;
      } else {
        gm.b(42);
      }
      recordLength = nameLength + gn[entryIndex].p().Length + commentLength;
      gm.b(4);
      if (!deleted[entryIndex]) {
        CopyBytes(gm, output, recordLength, null);
        directorySize += recordLength;
      } else {
        gm.b(recordLength);
      }
    }
    // The end record's first 8 bytes are copied, then the two entry counts, the directory size and
    // the directory offset are written in place of the old 12 bytes; the rest, comment length and
    // comment, is copied as is.
    CopyBytes(gm, output, 8, null);
    int count;
    for (count = 0; count < 2; count++) {
      WriteLittleEndian(output, (long) keptCount, 2);
    }
    WriteLittleEndian(output, (long) directorySize, 4);
    WriteLittleEndian(output, newOffset, 4);
    gm.b(12);
    CopyBytes(gm, output, -1, null);
    output.d();
    gm.b();
    // The original is replaced only after all copying is done, and g() runs again so gn and d
    // describe the new file.
    nsoftware.core.j2cs.ipz60b archive = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(gq));
    if (!archive.c()) {
      throw new System.IO.IOException(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a("Unable to overwrite file "), gq), nsoftware.core.j2cs.ipz60c.a("."))));
    }
    tempFile.a(archive);
    gm = new nsoftware.core.j2cs.ipz60f(archive, nsoftware.core.j2cs.ipz60c.a("r"));
    g();
  }
  
  /// <summary>
  /// Builds a stream over an entry's data: a bounded view from the data offset for the compressed
  /// size, wrapped by ipz60m when the entry is encrypted, then by a reader chosen by method 0 or 8;
  /// any other method throws. A null gn means a() has already closed the archive.
  /// </summary>
  public nsoftware.core.j2cs.ipz60m b(nsoftware.core.ipz60x entry) {
    nsoftware.core.j2cs.ipz60m input;
    if (gn == null) {
      throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("Zip file has closed"));
    }
    long dataOffset = ReadLocalHeader(entry);
    int method = entry.f();
    input = new global::nsoftware.core.ipz60az(gm, dataOffset, entry.m());
    if (entry.o()) {
      if (gr.Length == 0) {
        throw new nsoftware.core.ipz60b(nsoftware.core.j2cs.ipz60c.a("A password is required, but was not supplied."));
      }
      input = new nsoftware.core.ipz60m(input, gr, entry.e(), entry.g());
    }
    nsoftware.core.j2cs.ipz60m result;
    switch (method) {
    case 0:
      result = new nsoftware.core.ipz60bb(input, (int) (entry.e() & 4294967295L));
      break;
    case 8:
      result = new nsoftware.core.ipz60ad(input, new nsoftware.core.ipz60u(), 4096, (int) (entry.e() & 4294967295L));
      break;
    default:
      throw new nsoftware.core.ipz60ar(nsoftware.core.j2cs.ipz60c.a("Unsupported compression method"));
    }
    return result;
  }
  
  /// <summary>
  /// Skips gm.b() while suspended because f() has already called it; setting gn to null makes later
  /// b(entry) calls throw.
  /// </summary>
  public virtual void a() {
    if (!suspended) {
      gm.b();
    }
    gn = null;
  }
  
  /// <summary>
  /// Calls gm.b() and saves the file's j() value, which j() compares against when resuming.
  /// </summary>
  public void f() {
    gm.b();
    suspended = true;
    suspendedModified = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(gq)).j();
  }
  
  public void i() {
    if (suspended) {
      suspended = false;
    } else {
      gm.b();
    }
    suspendedModified = 0;
  }
  
  /// <summary>
  /// Reopens the file and rereads the directory only when the file's j() value has changed; if that
  /// read fails, gm.b() is called before rethrowing.
  /// </summary>
  public void j() {
    suspended = false;
    nsoftware.core.j2cs.ipz60b file = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(gq));
    gm = new nsoftware.core.j2cs.ipz60f(file, nsoftware.core.j2cs.ipz60c.a("r"));
    if (suspendedModified != new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(gq)).j()) {
      gn = null;
      try {
        g();
      } catch (System.IO.IOException error) {
        gm.b();
        throw error;
      }
    }
  }
  
  /// <summary>
  /// Until f() has run, the saved value is 0.
  /// </summary>
  public bool k() {
    bool changed = (suspendedModified != new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(gq)).j());
    return changed;
  }
}
