/*
 * Reads, writes, appends to and deletes from tar archives, optionally wrapped in the compressors
 * selected by ggc and E. Reading runs from Stop or PrepareAsync through ReadEntries, which may
 * first decompress into a temp file. It then walks 512-byte headers with ReadHeader and
 * NextHeaderPosition into the k list and mirrors them into entries through FillEntries.
 * ExtractEntry later copies each entry's data slice out of R. Writing runs from CloseStream or
 * OpenAsync through AddFileToArchive, which builds each header with BuildHeader and pads data to
 * 512 bytes. Shared state is R, k and entries, whose indexes must stay aligned, plus State, which
 * is set to 2 during writes and deletes and to 1 once entries are loaded.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace XmlEncryption {
internal sealed partial class TarArchive : ArchiveExtractor, IProgressListener, IPercentTarget, IPercentSink
{
public override void Dispose(bool disposing)
{
  try{SetArchivePath("");}catch(Exception){}
  foreach (ArchiveFile tempFile in t) tempFile.I();
  t.Clear();
}

/// <summary>
/// Sink entry point for the writer components: every chunk they emit goes unchanged to
/// ReportProgress, together with the current ArchivePath and the running BytesDone count.
/// </summary>
public void Write(byte [] buffer, int offset, int count)
{
  ReportProgress(buffer, count, ArchivePath, BytesDone);
}

// Reads a zero terminated word from the archive.
private string ReadZeroTerminatedString()
{
  ByteBuffer4 buffer = new ByteBuffer4();
  int value;
  // Collects bytes until R.e yields 0 or a negative value. A 0 ends the name normally, while -1
  // means the data ran out before any terminator and becomes an IOException below.
  while ((value = R.e()) > 0)
  {
    buffer.T((byte) (value & 0xFF));
  }
  if (value == -1)
    throw new System.IO.IOException("Expected null character not found.");
  return DecodeName(buffer.n());
}

// Reads an ascii-coded octal number from the stream.
private long ReadOctal(long start, long offset, int length)
{
  // Parses a space- or NUL-padded octal field of length bytes that lies offset bytes past the
  // header start. Spaces and NULs are skipped rather than ending the scan, so the text "0000644"
  // plus NUL gives 6*64+4*8+4 = 420. Any other byte raises ArchiveException 103 with the header
  // position.
  long result = 0;
  long position = start + offset;
  R.W(position);
  for (int index = 0; index < length; index++)
  {
    byte digit = (byte) R.e();
    if (digit >= '0' && digit <= '7')
    {
      result = (result * 8) + (digit - '0');
    }
    else
      if (digit != ' ' && digit != 0)
        throw new ArchiveException(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + start + ", off=" + offset);
  }
  return result;
}

// Converts a number to a string of octal digits
private string ToOctalString(long value)
{
  // Builds the digits by repeated division, putting each remainder in front. Zero is handled
  // separately because the loop would otherwise return an empty string. Example: 420 gives
  // remainders 4, 4, 6, so the result is "644".
  if (value == 0)
    return "0";
  else
  {
    string digits = "";
    long quotient;
    for( ;value != 0; value = quotient)
    {
      quotient = value / 8;
      digits = (value - (quotient * 8)) + digits;
    }
    return digits;
  }
}

// Determines the next valid position in an archive file.
private long NextHeaderPosition(long position, long size)
{
  // Rounds the end of the entry (header plus data) up to the next 512-byte boundary. Example: a
  // header at 0 with 100 data bytes ends at 612, the remainder is 100, so the next header is at
  // 1024; a size of 512 ends exactly on 1024. Returns -1 when the result is not below R.W(), and
  // that value stops ReadEntries.
  long next;
  long end = position + 512 + size;
  long remainder = end % 512;
  if (remainder == 0)
    next = end;
  else
    next = end + (512 - remainder);
  if (next >= R.W())
    return -1;
  else
    return next;
}

// Returns a blank tar field.
private byte [] BlankField(int length)
{
  // Builds a numeric field with no real value: all spaces except an ASCII '0' three bytes from the
  // end and a zero byte at the end. For length 8 that is five spaces, '0', a space and a zero
  // byte. BuildHeader uses it for the fields at 108 and 116.
  byte [] field = new byte[length];
  for (int index = 0; index < length; index++) field[index] = (byte) ' ';
  field[length - 3] = (byte) '0';
  field[length - 1] = (byte) 0;
  return field;
}

// Translates a long value to a field of octal digits.
private byte [] ToOctalField(long value, int length)
{
  // Right-aligns the octal digits so they end one byte before the last, with leading spaces and a
  // trailing space. Example: 420 with length 12 puts "644" in bytes 8 to 10 and a space in byte
  // 11. A value needing more than length-1 digits throws. This is why BuildHeader switches to
  // ToBinaryField at 8589934592, which is 8^11, the first value with 12 octal digits.
  byte [] field = new byte[length];
  for (int index = 0; index < length - 1; index++) field[index] = (byte) ' ';
  field[length-1] = (byte) ' ';
  string digits = ToOctalString(value);
  if (digits.Length > (length - 1)) throw new System.IO.IOException("Value too large");
    System.Array.Copy(StringUtils.nJ(digits), 0, field, (length - 1) - digits.Length, digits.Length);
  return field;
}


/// <summary>
/// Lays out the 8-byte checksum field: up to six octal digits right-aligned ending at byte 5, a
/// zero byte at 6 and a space at 7. For a sum of 1000 the digits "1750" land in bytes 2 to 5. A sum
/// needing more than six digits throws.
/// </summary>
private byte [] ChecksumField(long checksum)
{
  byte [] field = new byte[8];
  for (int index = 0; index < 8; index++) field[index] = (byte) ' ';
  field[6] = 0;
  string digits = ToOctalString(checksum);
  if (digits.Length > 6) throw new System.IO.IOException("Checksum too large");
  System.Array.Copy(StringUtils.nJ(digits), 0, field, 6 - digits.Length, digits.Length);
  return field;
}

// Sums the bytes in a byte array.
internal long ComputeChecksum(byte [] data)
{
  // Adds 256 because the sum is taken while the checksum bytes 148 to 155 are still zero, but tar
  // counts those 8 bytes as spaces: 8 × 32 = 256. The result is only right when the caller passes
  // a header whose checksum bytes are zero, as BuildHeader does.
  long sum = 0;
  for (int index = 0; index < data.Length; index++) sum += data[index];
  return sum + 256;
}

// Translates a long value to a 12-byte binary field.
private byte [] ToBinaryField(long value)
{
  // Writes the base-256 form for sizes and times that do not fit 11 octal digits. Byte 0 is the
  // 0x80 marker, bytes 1 to 3 are zero, and the low 64 bits go big-endian into bytes 4 to 11.
  // IsBinaryField and ReadBinaryField recognise and read exactly this layout.
  byte [] field = new byte[12];
  field[0] = (byte) 0x80;
  field[1] = field[2] = field[3] = 0;
  for (int index = 0; index < 8; index++)
  {
    field[11 - index] = (byte) (value & 0xFF);
    value >>= 8;
  }
  return field;
}

private byte [] EncodeName(string name)
{
  // Chooses StringUtils.nJ or StringUtils.sd depending on StringUtils.ny(TextEncoding). DecodeName
  // makes the matching choice, so names written and read under one setting agree.
  return StringUtils.ny(TextEncoding)? StringUtils.nJ(name): StringUtils.sd(name, TextEncoding);
}

private byte [] BuildHeader(ArchiveEntry entry)
{
  // Assembles a 512-byte header in this order: name at 0, permissions at 100, blank fields at 108
  // and 116, size (entry.Offset) at 124, time at 136, type flag at 156, link text at 157, and the
  // checksum at 148 last. The checksum has to be computed after every other byte is in place, or
  // it would not match the stored header.
  byte [] header = new byte[512];
  for (int index = 0; index < 512; index++) header[index] = 0;
  byte [] name = EncodeName(entry.FileName);
  // The name field is 100 bytes. The 99-byte cap keeps at least one zero byte from the initial
  // fill, which ReadZeroTerminatedString needs to end the name.
  if (name.Length > 99)
  {
    Fail(103, "Compressed name of file is too long for tar header.");
  }
  System.Array.Copy(name, 0, header, 0, name.Length);
  System.Array.Copy(entry.Permissions, 0, header, 100, 8);
  System.Array.Copy(BlankField(8), 0, header, 108, 8);
  System.Array.Copy(BlankField(8), 0, header, 116, 8);

  // Sizes of 8589934592 (8^11) or more cannot be written as 11 octal digits, so they take the
  // binary layout; smaller sizes use ToOctalField.
  if (entry.Offset >= 8589934592L)
  {
    byte [] sizeField = ToBinaryField(entry.Offset);
    System.Array.Copy(sizeField, 0, header, 124, 12);
  }
  else
  {
    System.Array.Copy(ToOctalField(entry.Offset, 12), 0, header, 124, 12);
  }
  // entry.Checksum holds milliseconds here, and dividing by 1000 gives the seconds stored in the
  // time field. The value ReadHeader reads back is multiplied by 1000 again in FillEntries and
  // ExtractEntry.
  long modTime = entry.Checksum / 1000;
  if (modTime >= 8589934592L)
  {
    byte [] timeField = ToBinaryField(modTime);
    System.Array.Copy(timeField, 0, header, 136, 12);
  }
  else
  {
    System.Array.Copy(ToOctalField(modTime, 12), 0, header, 136, 12);
  }

  // Type flag '2' is used when entry.Comment is non-empty, '1' when only entry.Label is, and '5'
  // for directories; otherwise byte 156 stays zero. Comment wins when both are set. Link text goes
  // into the field at 157 under the same 99-byte cap.
  if (!entry.Comment.Equals(""))
  {
    header[156] = (byte) '2';
    byte [] linkName = EncodeName(entry.Comment);
    if (linkName.Length > 99)
    {
      Fail(103, "SymLink name of file is too long for tar header.");
    }
    System.Array.Copy(linkName, 0, header, 157, linkName.Length);
  }
  else
    if (!entry.Label.Equals(""))
  {
    header[156] = (byte) '1';
    byte [] linkName = EncodeName(entry.Label);
    if (linkName.Length > 99)
    {
      Fail(103, "HardLink name of file is too long for tar header.");
    }
    System.Array.Copy(linkName, 0, header, 157, linkName.Length);
  }
  else
    if (entry.IsDirectory) header[156] = (byte) '5';
  long checksum = this.ComputeChecksum(header);
  System.Array.Copy(ChecksumField(checksum), 0, header, 148, 8);
  return header;
}

public override EntryList GetEntries()
{
  return entries;
}

protected internal override void EndExtraction()
{
  // When ggc or E is set, w is set so that the next BeginExtraction leaves R as it is. For a file
  // archive, R.c() runs here and ggf records that, so GetTotalBytes skips a second R.c(). h takes
  // the archive.r() value that BeginExtraction and NeedsReload later compare against.
  if (ggc || E)
  {
    w = true;
  }
  else if (InputStream == null)
  {
    R.c();
    ggf = true;
    h = new ArchiveFile(ArchivePath).r();
  }
}


protected internal void GetTotalBytes()
{
  // Calls R.c() unless EndExtraction already did so (ggf set and w clear), and clears w. It always
  // resets h to 0, so the next comparison with archive.r() sees a difference unless that call
  // itself returns 0.
  if (ggf && !w)
    ggf = false;
  else
  {
    R.c();
    w = false;
  }
  h = 0;
}

protected internal override void BeginExtraction()
{
  // Three cases. When w is set, R is kept. An uncompressed caller-supplied InputStream only gets
  // R.W(0) on the existing reader. Otherwise a new ArchiveReader is opened on D (the decompressed
  // temp copy) or on ArchivePath. Headers are reread only when State is not 1 and h also differs
  // from archive.r().
  ggf = false;
  if (w)
  {
  }
  else
  if (!ggc && !E && InputStream != null)
  {
    R.W(0);
  }
  else
  {
    ArchiveFile archive = new ArchiveFile((ggc || E)? D: ArchivePath);

    R = new ArchiveReader(archive, "r");

    if (State != 1 && !(h == archive.r()))
    {
      try { ReadEntries(); } catch (System.IO.IOException error) { R.c(); throw error; }
    }
  }
}

protected internal override async System.Threading.Tasks.Task FinishAsync()
{
  // Async twin of BeginExtraction with the same branches; ReadEntriesAsync is awaited, and an
  // IOException during the reread calls R.c() on the new reader before it is rethrown.
  ggf = false;
  if (w)
  {
    return;
  }
  if (!ggc && !E && InputStream != null)
  {
    R.W(0);
  }
  else
  {
    ArchiveFile archive = new ArchiveFile((ggc || E)? D: ArchivePath);
    R = new ArchiveReader(archive, "r");
    if (!(State == 1) && !(h == archive.r()))
    {
      try { await ReadEntriesAsync(); } catch (System.IO.IOException error) { R.c(); throw error; }
    }
  }
}

// Returns true if the archive file changed since it was last read.
private bool NeedsReload()
{
  // AppendFileAsync calls this to decide whether to rerun PrepareAsync. While w is set it never
  // reports a change.
  if (w) return false;
  return !(h == new ArchiveFile(ArchivePath).r()); // true if mod dates don't match 
}

/// <summary>
/// Returns E, the flag that SetUseBzip2 sets.
/// </summary>
public bool SelectEntries()
{
  return E;
}

public void SetUseBzip2(bool value)
{
  // Like the ggd setter, refuses changes with error 125 while IsBusy() is true, because these
  // flags are read throughout a running operation.
  if (IsBusy()) Fail(125, "Component is busy.");
  E = value;
}

public int GetBlockSize()
{
  return ggd;
}

public void SetCompression(int value)
{
  if (IsBusy()) Fail(125, "Component is busy.");
  ggd = value;
}

public bool GetStream()
{
  return L;
}

public void SetFilePermissions(bool value)
{
  // Only false is accepted and true raises error 131. L is therefore only ever assigned false
  // here, and that is the value ExtractEntry tests before calling ApplyPermissions.
  if (value)
    throw new ArchiveException(131, "Tar permissions not supported in .NET.");
  L = value;
}

public string ExtractCurrentAsync()
{
  return s;
}

/// <summary>
/// Stores s, the replacement text that ExtractCurrentAsync returns and that ReplaceInvalidChars
/// applies to names read from headers.
/// </summary>
public void SetInvalidCharReplacement(string value)
{
  s = value;
}

private void AddFileToArchive(int index, ByteStream output)
{
  // An entry with a non-empty source name or prefix (the symlink and hardlink targets FillEntries
  // copies from Comment and Label) becomes a header-only link record. Any other entry is
  // validated, then its header, data and zero padding to the next 512 bytes go to output. Raw
  // bytes reach ReportProgress only for uncompressed streaming writes, because the compression
  // writers get this as their own listener.
  LzwCodec file = (LzwCodec) entries[index];

  string path = file.GetLinkName();
  ArchiveEntry entry = new ArchiveEntry();
  entry.FileName = this.NormalizePath(file.GetGroupName());
  if (!file.GetSourceName().Equals("") || !file.GetPrefix().Equals(""))
  {
    entry.Offset = 0;
    // Link records carry size 0 and the current time from ClockUtil.c(). Both targets are copied
    // so that BuildHeader can pick the type, symlink first.
    entry.Checksum = ClockUtil.c();
    entry.Comment = file.GetSourceName();
    entry.Label = file.GetPrefix();
    byte [] linkHeader = BuildHeader(entry);
    if (output != null) output.Vq(linkHeader);
    if (!ggc && !E && StreamingEnabled) ReportProgress(linkHeader, linkHeader.Length, ArchivePath, BytesDone);
  }
  else
  {
    // skip is a one-element array so that RequestDecision can overwrite the choice. It starts from
    // ValidateInput and is forced to true, with error 136, when IsWithinCurrentFolder rejects the
    // entry.
    bool[] skip = new bool[] { ValidateInput(path, index) };
    if (!IsWithinCurrentFolder(index))
    {
      skip[0] = true;
      ReportErrorChecked("File has relative path outside the root folder.", 136, index, ((TarEntryHeader) entries[index]).GetGroupName(), true);
    }
    RequestDecision(index, skip);
    if (skip[0])
    {
      return;
    }
    ArchiveFile source = new ArchiveFile(path);
    ByteStream input = file.GetReadStream();
    byte [] mode = file.GetModeBytes();
    if (mode != null) entry.Permissions = mode;
    // Size and time come from one of three sources. A directory gets size 0, normalized
    // permissions and the directory flag. An entry with its own read stream takes its size from
    // input.Vq() and its time from DosTimeConverter.n of the stored date. Otherwise source.b() and
    // source.r() supply both.
    if (source.J())
    {
    entry.Offset = 0;
    entry.NormalizePermissions();
    entry.IsDirectory = true;
    entry.Checksum = source.r();
    }
    else
      if (input != null)
    {
      entry.Offset = input.Vq();
      entry.Checksum = DosTimeConverter.n(file.GetFileSize());
    }
    else
    {
      entry.Offset = source.b();
      entry.Checksum = source.r();
    }
    // Negative times are set to 0, since ToOctalString's digit loop only yields octal digits for
    // non-negative values.
    if (entry.Checksum < 0) entry.Checksum = 0;
    file.SetStoredSize(entry.Offset);
    file.SetRealSize(entry.Offset);
    // The existence check applies only when no read stream is supplied. It runs before any header
    // is written, so a missing file adds nothing to output.
    if (input == null && !source.o())
    {
      throw new ArchiveException(111, "File not found: " + path);
    }
    byte [] header = BuildHeader(entry);
    if (output != null) output.Vq(header);
    if (!ggc && !E && StreamingEnabled) ReportProgress(header, header.Length, ArchivePath, BytesDone);
    if (source.J())
    {
      return;
    }
    byte [] buffer = new byte[ArchiverBase.BufferSize];
    int read = 0;
    if (input == null) input = new FileInputStream(path);
    int padding = 0;
    while ((read = input.L(buffer, 0, ArchiverBase.BufferSize)) != -1 && !Aborted)
    {
      BytesDone += read;
      if (!StreamingEnabled)
      {
        ReportProgress(null, 0, ArchivePath, BytesDone);
      }
      else
      if (!ggc && !E)
      {
        ReportProgress(buffer, read, ArchivePath, BytesDone);
      }
      if (output != null)
      {
        output.A(buffer, 0, read); 
      }
      // padding counts the zero bytes still needed to reach the next 512-byte boundary after all
      // data so far. Example: from 0, a read of 100 gives 512 - (612 % 512) = 412. A following
      // read of 412 gives 512 - (512 % 512) = 512, which the code after the loop turns into 0.
      padding = 512 - ((512 - padding + read) % 512);
      H(0);
    }
    input.VF();
    // If no data was read, padding stays 0 and an empty array is written.
    if (padding == 512) padding = 0;
    byte [] zeros = new byte[padding];
    for (int position = 0; position < padding; position++) 
    {
                  zeros[position] = (byte) 0;
    }
    if (output != null) output.Vq(zeros);
    if (!ggc && !E && StreamingEnabled) ReportProgress(zeros, padding, ArchivePath, BytesDone);
    ReportStatus(index);
  }
}

/// <summary>
/// Async twin of AddFileToArchive with the same structure and padding arithmetic. Reads, writes and
/// BO(0) are awaited, and the link branch returns early instead of using else.
/// </summary>
private async System.Threading.Tasks.Task AddFileToArchiveAsync(int index, ByteStream output)
{
  LzwCodec file = (LzwCodec) entries[index];

  string path = file.GetLinkName();
  ArchiveEntry entry = new ArchiveEntry();
  entry.FileName = this.NormalizePath(file.GetGroupName());
  if (!file.GetSourceName().Equals("") || !file.GetPrefix().Equals(""))
  {
    entry.Offset = 0;
    entry.Checksum = ClockUtil.c();
    entry.Comment = file.GetSourceName();
    entry.Label = file.GetPrefix();
    byte [] linkHeader = BuildHeader(entry);
    if (output != null) output.Vq(linkHeader);
    if (!ggc && !E && StreamingEnabled) ReportProgress(linkHeader, linkHeader.Length, ArchivePath, BytesDone);
    return;
  }
  bool[] skip = new bool[] { ValidateInput(path, index) };
  if (!IsWithinCurrentFolder(index))
  {
    skip[0] = true;
    ReportErrorChecked("File has relative path outside the root folder.", 136, index, ((TarEntryHeader) entries[index]).GetGroupName(), true);
  }
  RequestDecision(index, skip);
  if (skip[0])
  {
    return;
  }
  ArchiveFile source = new ArchiveFile(path);
  ByteStream input = file.GetReadStream();
  byte [] mode = file.GetModeBytes();
  if (mode != null) entry.Permissions = mode;
  if (source.J())
  {
    entry.Offset = 0;
    entry.NormalizePermissions();
    entry.IsDirectory = true;
    entry.Checksum = source.r();
  }
  else
    if (input != null)
  {
    entry.Offset = input.Vq();
    entry.Checksum = DosTimeConverter.n(file.GetFileSize());
  }
  else
  {
    entry.Offset = source.b();
    entry.Checksum = source.r();
  }
  if (entry.Checksum < 0) entry.Checksum = 0;
  file.SetStoredSize(entry.Offset);
  file.SetRealSize(entry.Offset);
  if (input == null && !source.o())
  {
    throw new ArchiveException(111, "File not found: " + path);
  }
  byte [] header = BuildHeader(entry);
  if (output != null) output.Vq(header);
  if (!ggc && !E && StreamingEnabled) ReportProgress(header, header.Length, ArchivePath, BytesDone);
  if (source.J())
  {
    return;
  }
  byte [] buffer = new byte[ArchiverBase.BufferSize];
  int read = 0;
  if (input == null) input = new FileInputStream(path);
  int padding = 0;
  while ((read = await input.S(buffer, 0, ArchiverBase.BufferSize)) != -1 && !Aborted)
  {
    BytesDone += read;
    if (!StreamingEnabled)
    {
      ReportProgress(null, 0, ArchivePath, BytesDone);
    }
    else
    if (!ggc && !E)
    {
      ReportProgress(buffer, read, ArchivePath, BytesDone);
    }
    if (output != null)
    {
      await output.BR(buffer, 0, read);
    }
    padding = 512 - ((512 - padding + read) % 512);
    await BO(0);
  }
  input.VF();
  if (padding == 512) padding = 0;
  byte [] zeros = new byte[padding];
  for (int position = 0; position < padding; position++)
  {
    zeros[position] = (byte) 0;
  }
  if (output != null) output.Vq(zeros);
  if (!ggc && !E && StreamingEnabled) ReportProgress(zeros, padding, ArchivePath, BytesDone);
  ReportStatus(index);
}

private string GetInnerTarName(string name)
{
  // Derives the name CloseStream passes to CompressionWriter.e. An empty path gives "temp.tar",
  // and names ending in ".tar.gz" or ".tgz" are trimmed through StringUtils.ms. Anything else gets
  // ".temp.tar" appended, so "data.bin" becomes "data.bin.temp.tar". Only the file-name part is
  // used.
  if (name.Equals("")) return "temp.tar";
  name = GetFileNamePart(name);
  if (name.EndsWith(".tar.gz", System.StringComparison.Ordinal))
    return StringUtils.ms(name, 0, name.Length - 3);
  else if (name.EndsWith(".tgz", System.StringComparison.Ordinal))
    return StringUtils.ms(name, 0, name.Length - 4) + ".tar";
  else
    return name + ".temp.tar";
}

// Deletes matching files from within an archive.
public async System.Threading.Tasks.Task DeleteEntriesAsync(string pattern)
{
  // Copies the archive into a temp file without the matching entries, then puts the temp file in
  // its place. Compressed archives are refused up front.
  if (IsBusy()) Fail(125, "Component is busy.");
  if (this.ggc) Fail(122, ".tar.gz files cannot be deleted from.");
  if (this.E) Fail(122, ".bz2 files cannot be deleted from.");
  try
  {
    Aborted = false;
    // PrepareAsync reloads k and entries and FinishAsync opens a new R, so the spans below are
    // computed from data offsets that match the current file.
    await PrepareAsync();
    await FinishAsync();
    this.State = 2;
    ArchiveFile tempFile = ArchiveFile.m("ipwz", "tmp");
    ArchiveOutputStream tempStream = new ArchiveOutputStream(tempFile);
    R.W(0);
    byte [] buffer = new byte[1024];
    int index;
    long blockLength;
    bool skip;
    long remaining;
    for (index = 0; index < entries.Count; index++)
    {
      // Each span runs from an entry's header to the next entry's header, which equals the
      // difference of consecutive data starts (UncompressedSize). Example: data starts of 512 and
      // 2048 give a first span of 1536, covering bytes 0 to 1535 read in order from 0. The last
      // span runs from its header to R.W(). entries.Count equals k.Count because FillEntries
      // builds one entry per header.
      if (index == k.Count - 1) blockLength = R.W() - ((ArchiveEntry) k[index]).UncompressedSize + 512;
      else blockLength = ((ArchiveEntry) k[index + 1]).UncompressedSize - ((ArchiveEntry) k[index]).UncompressedSize;
      string entryName = ((LzwCodec) entries[index]).GetGroupName();
      // An entry is dropped when its name matches pattern and does not match filePattern.
      skip = (MatchesAnyPattern(entryName, pattern, false) && !MatchesAnyPattern(entryName, filePattern, false));
      if (skip)
      {
        long toSkip = blockLength;
        while (toSkip > 0)
        {
          // The span goes to R.e in pieces of at most int.MaxValue, because that call takes an int
          // count.
          int step = (int) Math.Min(toSkip, (long) int.MaxValue);
          R.e(step);
          toSkip -= step;
        }
      }
      else
      {
        remaining = blockLength;
        while (remaining > 0 && !Aborted)
        {
          int count = (remaining < 1024)? (int) remaining: 1024;
          await R.G(buffer, 0, count);
          await tempStream.BR(buffer, 0, count);
          remaining -= count;
          await BO(0);
        }
        // On abort the temp stream gets VF, tempFile gets I, State returns to 1 and ArchivePath is
        // never replaced.
        if (Aborted)
        {
          tempStream.VF();
          tempFile.I();
          Aborted = false;
          State = 1;
          return;
        }
      }
    }
    tempStream.VF();
    // After the copy GetTotalBytes runs R.c(), the file at ArchivePath is replaced by the temp
    // file and a new reader is opened. PrepareAsync then reloads the headers so that k and entries
    // describe the shortened archive.
    GetTotalBytes();
    //move file between containers:
    new ArchiveFile(ArchivePath).I();
    tempFile.o(new ArchiveFile(ArchivePath));
    R = new ArchiveReader(ArchivePath, "r");
    State = 1;
    await PrepareAsync();
  }
  catch (System.IO.IOException error)
  {
    ThrowError(error);
  }
  finally
  {
    // Any path that did not end with State 1 sets it to 0, so State 2 never outlives the call.
    if (State != 1) State = 0;
  }
}

// This method performs an actual append.
public async System.Threading.Tasks.Task AppendFileAsync(string file, string name)
{
  if (IsBusy()) Fail(125, "Component is busy.");
  if (this.ggc) Fail(121, ".tar.gz files cannot be appended to.");
  if (this.E) Fail(121, ".bz2 files cannot be appended to.");
  Aborted = false;
  try
  {
    BytesDone = 0;
    // TotalBytes covers only the appended file, matching BytesDone restarting at 0.
    TotalBytes = new ArchiveFile(file).b();
    // Headers are reloaded when they are not loaded or NeedsReload sees a changed file, because
    // the insertion point below comes from the last header in k.
    if ((State != 1) || NeedsReload())
    {
      await PrepareAsync();
    }
    State = 2;
    R = new ArchiveReader(ArchivePath, "rw");
    ArchiveEntry entry = new ArchiveEntry();
    entry.FileName = name;
    ArchiveFile source = new ArchiveFile(file);
    entry.Checksum = source.r();
    if (entry.Checksum < 0) entry.Checksum = 0;
    if (IsDirectoryPath(file)) { entry.Offset = 0; entry.IsDirectory = true; }
    else entry.Offset = source.b();
    if (!new ArchiveFile(file).o())
    {
      throw new ArchiveException(111, "File not found: " + file);
    }
    byte [] header = BuildHeader(entry);
    long position = R.W();
    if (k != null && k.Count > 0)
    {
      ArchiveEntry last = (ArchiveEntry) k[k.Count - 1];
      // With known entries, the position is the last data byte of the last entry (data start +
      // size - 1) and is then rounded up to a block. Example: data start 512 and size 100 give
      // 611, and (611 + 512) / 512 * 512 = 1024, just after that entry's padding.
      position = last.UncompressedSize + last.Offset - 1;
    }
    else
    {
      // Without entries, the scan goes back from R.W() to the last non-zero byte. If there is none
      // it ends at -1, which the rounding below turns into 0.
      while (--position >= 0)
      {
        // Move the file pointer back to the last data byte before the tar EOF record
        R.W(position);
        if (R.o() != 0) break;
      }
    }
    position = (position + 512) / 512 * 512;
    R.c(position);
    R.W(position);
    R.H(header);
    if (StreamingEnabled) ReportProgress(header, header.Length, ArchivePath, BytesDone);

    if (IsDirectoryPath(file))
      return;

    FileInputStream input = new FileInputStream(file);
    byte [] buffer = new byte[ArchiverBase.BufferSize];
    int read;
    while ((read = await input.S(buffer, 0, ArchiverBase.BufferSize)) != -1 && !Aborted)
    {
      BytesDone += read;
      if (StreamingEnabled) ReportProgress(buffer, read, ArchivePath, BytesDone);
      else ReportProgress(null, 0, ArchivePath, BytesDone);
      await R.n(buffer, 0, read); //this is the line that actually writes the data
      await BO(0);
    }
    input.VF();
    // On abort R.c runs with the same position the header was placed at, then GetTotalBytes runs
    // and State becomes 0 without rereading headers.
    if (Aborted)
    {
      R.c(position);
      GetTotalBytes();
      State = 0;
      return;
    }
    // Pads the data to the block boundary and adds ggg extra zero bytes (the extranullbytes
    // option). Example: a 1000-byte file gives 512 - 1000 % 512 = 24 bytes; an exact multiple of
    // 512 gives 512, which is reset to 0.
    int padding = (int) (512 - (source.b() % 512));
    if (padding == 512) padding = 0;
    byte [] zeros = new byte[padding + this.ggg];
    int index;
    for (index = 0; index < padding + this.ggg; index = index + 1) zeros[index] = 0;
    R.H(zeros);
    if (StreamingEnabled) ReportProgress(zeros, padding, ArchivePath, BytesDone);
    GetTotalBytes();
    State = 0;
    // Rereads the headers so that k and entries include the appended file.
    await PrepareAsync(); //get new tar entries for the file
  }
  catch (System.IO.IOException error)
  {
    ThrowError(error);
  }
  finally
  {
    if (State != 1) State = 0;
  }
}

/// <summary>
/// Builds a whole archive from the selected entries. The target is OutputStream if set; otherwise
/// it is a new ArchiveOutputStream on ArchivePath, or null when ArchivePath is empty. ggc wraps the
/// target in CompressionWriter and E in EEC; with neither, output is the raw target and may be
/// null, in which case entries are walked and progress reported but nothing is written.
/// </summary>
public override void CloseStream()
{
  if (IsBusy()) Fail(125, "Component is busy.");
  ByteStream output = null;
  try
  {
    try
    {
      if (!ValidateOutput()) return;
      State = 2;
      ByteStream target;
      if (OutputStream != null) target = OutputStream; else target = ArchivePath.Equals("") ? null : new ArchiveOutputStream(ArchivePath);
      if (ggc)
      {
        output = new CompressionWriter(target, TextEncoding, (IProgressListener)(StreamingEnabled ? this : null));
        ((CompressionWriter) output).e(GetInnerTarName(ArchivePath));
        ((CompressionWriter) output).m(base.GetCompression());
        ((CompressionWriter) output).k(OutputStream == null || CloseStreamAfterCompress);
      }
      else if (this.E)
      {
        output = new EEC(target, ggd, StreamingEnabled ? this : null);
        ((EEC) output).k(OutputStream == null || CloseStreamAfterCompress);
      }
      else output = target;
      for (int index = 0; index < entries.Count; index++) if (entrySelected[index] && !Aborted) AddFileToArchive(index, output);
      if (ggg > 0)
      {
        byte[] zeros = new byte[ggg];
        for (int position = 0; position < ggg; position++) zeros[position] = 0;
        if (output != null)
        {
          output.A(zeros, 0, ggg);
        }
        if (!ggc && !this.E && StreamingEnabled) ReportProgress(zeros, ggg, GetArchivePath(), BytesDone);
      }
      // output.VF runs when compression wraps the target, when this method opened the target, or
      // when CloseStreamAfterCompress is set; otherwise a caller's OutputStream gets no VF call.
      // The error path repeats this call, ignores its failure and reports the original error
      // through ThrowError.
      if ((ggc || this.E || OutputStream == null || CloseStreamAfterCompress) && output != null) output.VF();
    }
    catch (Exception error)
    {
      try
      {
        if ((ggc || this.E || OutputStream == null || CloseStreamAfterCompress) && output != null) output.VF();
      }
      catch (Exception)
      {
      }
      ThrowError(error);
    }
  }
  finally
  {
    State = 0;
  }
  if (Aborted)
  {
    try
    {
      new ArchiveFile(ArchivePath).I();
    }
    catch (Exception)
    {
    }
    Reset2();
  }
}

/// <summary>
/// Async twin of CloseStream with the same target choice, wrapping and VF rules. Entries and extra
/// zeros are written with awaited calls, and an abort ends with ResetAsync.
/// </summary>
public override async System.Threading.Tasks.Task OpenAsync()
{
  if (IsBusy()) Fail(125, "Component is busy.");
  ByteStream output = null;
  try
  {
    try
    {
      if (!ValidateOutput()) return;
      State = 2;
      ByteStream target;
      if (OutputStream != null) target = OutputStream; else target = ArchivePath.Equals("") ? null : new ArchiveOutputStream(ArchivePath);
      if (ggc)
      {
        output = new CompressionWriter(target, TextEncoding, (IProgressListener)(StreamingEnabled ? this : null));
        ((CompressionWriter) output).e(GetInnerTarName(ArchivePath));
        ((CompressionWriter) output).m(GetCompression());
        ((CompressionWriter) output).k(OutputStream == null || CloseStreamAfterCompress);
      }
      else if (this.E)
      {
        output = new EEC(target, ggd, StreamingEnabled ? this : null);
        ((EEC) output).k(OutputStream == null || CloseStreamAfterCompress);
      }
      else output = target;
      for (int index = 0; index < entries.Count; index++)
      {
        if (entrySelected[index] && !Aborted) await AddFileToArchiveAsync(index, output);
      }
      if (ggg > 0)
      {
        byte[] zeros = new byte[ggg];
        for (int position = 0; position < ggg; position++) zeros[position] = 0;
        if (output != null)
        {
          await output.BR(zeros, 0, ggg);
        }
        if (!ggc && !this.E && StreamingEnabled) ReportProgress(zeros, ggg, GetArchivePath(), BytesDone);
      }
      if ((ggc || this.E || OutputStream == null || CloseStreamAfterCompress) && output != null) output.VF();
    }
    catch (Exception error)
    {
      try
      {
        if ((ggc || this.E || OutputStream == null || CloseStreamAfterCompress) && output != null) output.VF();
      }
      catch (Exception)
      {
      }
      ThrowError(error);
    }
  }
  finally
  {
    State = 0;
  }
  if (Aborted)
  {
    try
    {
      new ArchiveFile(ArchivePath).I();
    }
    catch (Exception)
    {
    }
    await ResetAsync();
  }
}

public void ReportProgress(long bytes, int percent)
{
  if (Listener != null) Listener.By(null, "", bytes, percent);
  try
  {
    H(0);
  }
  catch (ArchiveException error)
  {
    this.I = error;
  }
}

/// <summary>
/// Same as ReportProgress, for helpers that report through this callback instead.
/// </summary>
public void ReportBlockProgress(long bytes, int percent)
{
  if (Listener != null) Listener.By(null, "", bytes, percent);
  try
  {
    H(0);
  }
  catch (ArchiveException error)
  {
    this.I = error;
  }
}

private ArchiveFile CreateTempFile(string prefix, string suffix)
{
  ArchiveFile tempFile = null;
  if (StringUtils.ny(GetTempPath()))
  {
    tempFile = ArchiveFile.m(prefix, suffix);
  }
  else
  {
    ArchiveFile folder = new ArchiveFile(GetTempPath());
    tempFile = ArchiveFile.k(prefix, suffix, folder);
  }
  t.Add(tempFile);
  return tempFile;
}

protected internal override void AddEntry()
{
  // Each placeholder is an LzwCodec, because the rest of the class casts entries items to that
  // type.
  entries.Add(new LzwCodec());
}

private void DecompressToTemp()
{
  ArchiveFile tempFile = CreateTempFile("tmp", ".tmp");
  this.D = tempFile.G();
  this.I = null;
  ByteStream input = InputStream;
  if (input == null)
  {
    input = new FileInputStream(ArchivePath);
  }
  if (ggc)
  {
    ShortProgressAdapter adapter = new ShortProgressAdapter(this);
    ggi = new CompressionArchive(adapter, this);
    ggi.SetStream(input);
    ggi.IsStreamingEnabled();
    ggi.SetTargetName(this.D);
    ggi.GetTotalBytes();
    ggi.SetArchivePath("");
    ggi = null;
  }
  else if (this.E)
  {
    ProgressAdapter adapter = new ProgressAdapter(this);
    ggj = new ArchiveCompressor(adapter, this);
    ggj.SetStream(input);
    ggj.OpenArchive();
    ggj.SetEntryName(this.D);
    ggj.GetArchivePath();
    ggj.SetArchivePath("");
    ggj = null;
  }
  if (this.I != null)
  {
    throw this.I;
  }
}

/// <summary>
/// Async twin of DecompressToTemp, with the same helper lifetimes and the same error handoff
/// through I.
/// </summary>
private async System.Threading.Tasks.Task DecompressToTempAsync()
{
  ArchiveFile tempFile = CreateTempFile("tmp", ".tmp");
  this.D = tempFile.G();
  this.I = null;
  ByteStream input = InputStream;
  if (input == null)
  {
    input = new FileInputStream(ArchivePath);
  }
  if (ggc)
  {
    ShortProgressAdapter adapter = new ShortProgressAdapter(this);
    ggi = new CompressionArchive(adapter, this);
    await ggi.SetStreamAsync(input);
    await ggi.GetCompression();
    ggi.SetTargetName(this.D);
    await ggi.IsCaseSensitive();
    ggi.SetArchivePath("");
    ggi = null;
  }
  else if (this.E)
  {
    ProgressAdapter adapter = new ProgressAdapter(this);
    ggj = new ArchiveCompressor(adapter, this);
    await ggj.SetStreamAsync(input);
    await ggj.GetHashAlgorithm();
    ggj.SetEntryName(this.D);
    await ggj.IsBusy();
    ggj.SetArchivePath("");
    ggj = null;
  }
  if (this.I != null)
  {
    throw this.I;
  }
}

public override async System.Threading.Tasks.Task AbortAsync()
{
  // After the base abort, forwards the abort to whichever decompression helper is currently
  // running.
  await base.AbortAsync();
  if (ggi != null) await ggi.AbortAsync();
  if (ggj != null) await ggj.AbortAsync();
}

public override void Abort()
{
  base.Abort();
  if (ggi != null) ggi.Abort();
  if (ggj != null) ggj.Abort();
}

private void ReadEntries()
{
  // Compressed input is first expanded by DecompressToTemp, returning early if aborted; otherwise
  // R reads InputStream or ArchivePath directly. When R.W() is 0 the loop is skipped and k stays
  // empty.
  long position = 0;
  string longName = null;
  if (ggc || this.E)
  {
    DecompressToTemp();
    if (Aborted)
    {
      return;
    }
    R = new ArchiveReader(this.D, "r");
  }
  else if (InputStream != null)
  {
    R = new ArchiveReader(InputStream);
  }
  else
  {
    R = new ArchiveReader(ArchivePath, "r");
  }
  this.k = new EntryList();
  if (R.W() == 0)
  {
    position = -1;
  }
  while (position != -1)
  {
    ArchiveEntry entry = null;
    // A header that fails to parse is reported with the current count as its index. A null entry,
    // from an error or an empty name, is retried once at the next block, which also moves position
    // there. A second null ends the scan, and this is how the zero blocks at the end of an archive
    // stop the loop.
    try
    {
      entry = ReadHeader(position);
    }
    catch (ArchiveException error)
    {
      ReportError(error.Y(), error.H(), this.k.Count, "");
    }
    if (entry == null && (position = NextHeaderPosition(position, 0)) != -1)
    {
      try
      {
        entry = ReadHeader(position);
      }
      catch (ArchiveException error)
      {
        ReportError(error.Y(), error.H(), this.k.Count, "");
      }
    }
    if (entry == null)
    {
      break;
    }
    // Entries flagged IsEncrypted (type 'L' in ReadHeader) hold the long name of the entry that
    // follows. They are not added to k; their name replaces the next real entry's name.
    if (entry.IsEncrypted)
    {
      longName = entry.FileName;
    }
    else
    {
      if (!StringUtils.ny(longName))
      {
        entry.FileName = longName;
        longName = null;
      }
      this.k.Add(entry);
    }
    // Moves past the header and entry.Offset data bytes, rounded up to 512.
    position = NextHeaderPosition(position, entry.Offset);
  }
  FillEntries();
}

/// <summary>
/// Async twin of ReadEntries; only the decompression and the header reads are awaited.
/// </summary>
private async System.Threading.Tasks.Task ReadEntriesAsync()
{
  long position = 0;
  string longName = null;
  if (ggc || this.E)
  {
    await DecompressToTempAsync();
    if (Aborted)
    {
      return;
    }
    R = new ArchiveReader(this.D, "r");
  }
  else if (InputStream != null)
  {
    R = new ArchiveReader(InputStream);
  }
  else
  {
    R = new ArchiveReader(ArchivePath, "r");
  }
  this.k = new EntryList();
  if (R.W() == 0)
  {
    position = -1;
  }
  while (position != -1)
  {
    ArchiveEntry entry = null;
    try
    {
      entry = await ReadHeaderAsync(position);
    }
    catch (ArchiveException error)
    {
      ReportError(error.Y(), error.H(), this.k.Count, "");
    }
    if (entry == null && (position = NextHeaderPosition(position, 0)) != -1)
    {
      try
      {
        entry = await ReadHeaderAsync(position);
      }
      catch (ArchiveException error)
      {
        ReportError(error.Y(), error.H(), this.k.Count, "");
      }
    }
    if (entry == null)
    {
      break;
    }
    if (entry.IsEncrypted)
    {
      longName = entry.FileName;
    }
    else
    {
      if (!StringUtils.ny(longName))
      {
        entry.FileName = longName;
        longName = null;
      }
      this.k.Add(entry);
    }
    position = NextHeaderPosition(position, entry.Offset);
  }
  FillEntries();
}

// Rebuilds the visible entry list from the headers that were read.
private void FillEntries()
{
  // Rebuilds entries so that index i describes k[i]. Each item gets the time converted from
  // seconds to milliseconds for DosTimeConverter.l, the normalized and native-separator names,
  // both sizes from the header size, user id 0, the mode bytes and the link targets. Other code
  // indexes entries and k with the same number, so both lists must keep the same length.
  entries.Clear();
  for (int index = 0; index < this.k.Count; index++)
  {
    ArchiveEntry header = (ArchiveEntry) this.k[index];
    entries.Add(new LzwCodec());
    ((LzwCodec) entries.G(index)).SetFileSize(DosTimeConverter.l(header.Checksum * 1000));
    ((LzwCodec) entries[index]).SetGroupName(this.NormalizePath(header.FileName));
    ((LzwCodec) entries[index]).SetLinkName(this.ToNativeSeparators(header.FileName));
    ((LzwCodec) entries[index]).SetStoredSize(header.Offset);
    ((LzwCodec) entries[index]).SetRealSize(((LzwCodec) entries[index]).GetStoredSize());
    ((LzwCodec) entries[index]).SetUserId(0);
    ((LzwCodec) entries[index]).SetModeBytes(header.Permissions);
    ((LzwCodec) entries[index]).SetSourceName(header.Comment);
    ((LzwCodec) entries[index]).SetPrefix(header.Label);
  }
}

private bool IsBinaryField(long position)
{
  // Recognises the layout ToBinaryField writes: byte 128 followed by three zero bytes.
  R.W(position);
  if (R.e() == 128 && (byte) R.e() == 0 && (byte) R.e() == 0 && (byte) R.e() == 0)
  {
    return true;
  }
  else return false;
}

private long ReadBinaryField(long position)
{
  // Reads 8 bytes as one big-endian value; callers pass the field start plus 4 to skip the marker
  // bytes.
  R.W(position);
  long value = 0;
  for (int index = 0; index < 8; index++)
  {
    value <<= 8;
    value |= R.e();
  }
  return value;
}

private string DecodeName(byte[] data)
{
  return StringUtils.ny(TextEncoding) ? StringUtils.nP(data) : StringUtils.sC(data, TextEncoding);
}

private string ReplaceInvalidChars(string name)
{
  // Without a replacement string (per StringUtils.ny) names pass through unchanged. Otherwise '*'
  // and each of \ / : ? " < > | is replaced, so with "_" the name "a/b:c" becomes "a_b_c",
  // directory separators included.
  if (StringUtils.ny(ExtractCurrentAsync()))
  {
    return name;
  }
  else
  {
    name = name.Replace("*", ExtractCurrentAsync());
    string invalidChars = "\\/:?\"<>|";
    for (int index = 0; index < invalidChars.Length; index++)
    {
      name = name.Replace(invalidChars[index].ToString(), ExtractCurrentAsync());
    }
    return name;
  }
}

private ArchiveEntry ReadHeader(long position)
{
  // UncompressedSize is set to position + 512, the start of the entry data that ExtractEntry and
  // DeleteEntriesAsync use. An empty name returns null, which ReadEntries treats as a gap or as
  // the end.
  R.W(position);
  ArchiveEntry entry = new ArchiveEntry();
  entry.UncompressedSize = position + 512;
  entry.FileName = ReplaceInvalidChars(ReadZeroTerminatedString());
  if (entry.FileName.Equals(""))
  {
    return null;
  }
  // Each numeric field is read in binary form when IsBinaryField finds the marker and as octal
  // otherwise, matching BuildHeader's switch at 8^11.
  if (IsBinaryField(position + 124))
  {
    entry.Offset = ReadBinaryField(position + 124 + 4);
  }
  else
  {
    entry.Offset = ReadOctal(position, 124, 12);
  }
  if (IsBinaryField(position + 136))
  {
    entry.Checksum = ReadBinaryField(position + 136 + 4);
  }
  else
  {
    entry.Checksum = ReadOctal(position, 136, 12);
  }
  // The stored checksum field is read into Attributes.
  entry.Attributes = ReadOctal(position, 148, 8);
  R.W(position + 156);
  // The type byte at 156 decides which fields are kept. '2' reads a link target into Comment and
  // '1' into Label, both built from successive R.o values up to a zero byte. Other types set the
  // directory and 'L' flags and read the 8 permission bytes at 100.
  byte type = R.o();
  if (type == '2')
  {
    ByteBuffer4 link = new ByteBuffer4();
    while ((type = R.o()) > 0)
    {
      link.r(type);
    }
    entry.Comment = DecodeName(link.n());
  }
  else if (type == '1')
  {
    ByteBuffer4 link = new ByteBuffer4();
    while ((type = R.o()) > 0)
    {
      link.r(type);
    }
    entry.Label = DecodeName(link.n());
  }
  else
  {
    entry.IsDirectory = type == '5';
    entry.IsEncrypted = type == 'L';
    R.W(position + 100);
    if (R.p(entry.Permissions, 0, 8) < 8) throw new ArchiveException(103, "Unable to read Tar headers.");
    // A type 'L' record's data is the long name. Offset - 1 bytes are read from the data start,
    // leaving out the final byte, so a record of size 121 yields 120 bytes.
    if (type == 'L')
    {
      R.W(entry.UncompressedSize);
      byte[] longName = new byte[(int) entry.Offset - 1];
      int read = R.Q(longName);
      if (read > 0)
      {
        entry.FileName = DecodeName(longName);
      }
    }
  }
  return entry;
}

/// <summary>
/// Async twin of ReadHeader; only the permission and long-name reads are awaited.
/// </summary>
private async System.Threading.Tasks.Task<ArchiveEntry> ReadHeaderAsync(long position)
{
  R.W(position);
  ArchiveEntry entry = new ArchiveEntry();
  entry.UncompressedSize = position + 512;
  entry.FileName = ReplaceInvalidChars(ReadZeroTerminatedString());
  if (entry.FileName.Equals(""))
  {
    return null;
  }
  if (IsBinaryField(position + 124))
  {
    entry.Offset = ReadBinaryField(position + 124 + 4);
  }
  else
  {
    entry.Offset = ReadOctal(position, 124, 12);
  }
  if (IsBinaryField(position + 136))
  {
    entry.Checksum = ReadBinaryField(position + 136 + 4);
  }
  else
  {
    entry.Checksum = ReadOctal(position, 136, 12);
  }
  entry.Attributes = ReadOctal(position, 148, 8);
  R.W(position + 156);
  byte type = R.o();
  if (type == '2')
  {
    ByteBuffer4 link = new ByteBuffer4();
    while ((type = R.o()) > 0)
    {
      link.r(type);
    }
    entry.Comment = DecodeName(link.n());
  }
  else if (type == '1')
  {
    ByteBuffer4 link = new ByteBuffer4();
    while ((type = R.o()) > 0)
    {
      link.r(type);
    }
    entry.Label = DecodeName(link.n());
  }
  else
  {
    entry.IsDirectory = type == '5';
    entry.IsEncrypted = type == 'L';
    R.W(position + 100);
    if (await R.G(entry.Permissions, 0, 8) < 8) throw new ArchiveException(103, "Unable to read Tar headers.");
    if (type == 'L')
    {
      R.W(entry.UncompressedSize);
      byte[] longName = new byte[(int) entry.Offset - 1];
      int read = await R.b(longName);
      if (read > 0)
      {
        entry.FileName = DecodeName(longName);
      }
    }
  }
  return entry;
}

public override async System.Threading.Tasks.Task PrepareAsync()
{
  // First checks the busy state and that InputStream or an existing ArchivePath is available. It
  // then runs GetTotalBytes on any open reader, sets State to 1, loads the headers and runs
  // GetTotalBytes again. On IOException the entries are cleared and Reset runs before the error is
  // reported.
  Aborted = false;
  if (IsBusy())
  {
    Fail(125, "Component is busy.");
  }
  if (InputStream == null && ArchivePath.Equals(""))
  {
    Fail(119, "A valid archive filename must be specified.");
  }
  if (InputStream == null && !new ArchiveFile(ArchivePath).o())
  {
    Fail(119, "Archive does not exist. Please specify a valid archive filename.");
  }
  try
  {
    if (R != null)
    {
      GetTotalBytes();
    }
    State = 1;
    Aborted = false;
    await ReadEntriesAsync();
    GetTotalBytes();
  }
  catch (System.IO.IOException error)
  {
    entries.Clear();
    Reset();
    ThrowError(error);
  }
}

public override void Stop()
{
  // Synchronous form of PrepareAsync with the same checks and order, calling ReadEntries.
  Aborted = false;
  if (IsBusy())
  {
    Fail(125, "Component is busy.");
  }
  if (InputStream == null && ArchivePath.Equals(""))
  {
    Fail(119, "A valid archive filename must be specified.");
  }
  if (InputStream == null && !new ArchiveFile(ArchivePath).o())
  {
    Fail(119, "Archive does not exist. Please specify a valid archive filename.");
  }
  try
  {
    if (R != null)
    {
      GetTotalBytes();
    }
    State = 1;
    Aborted = false;
    ReadEntries();
    GetTotalBytes();
  }
  catch (System.IO.IOException error)
  {
    entries.Clear();
    Reset();
    ThrowError(error);
  }
}

protected internal override async System.Threading.Tasks.Task<string> HandleOptionAsync(PropertyRequest request)
{
  // For each option name, when request.b() is true the current value is returned as text;
  // otherwise the value from request.c, o or W is applied and "" is returned. "extranullbytes"
  // sets ggg, "SymlinkAction" sets ggh and "BlockSize" sets ggd through SetCompression. Unknown
  // names fall through to the base class.
  if (request.p("setfilepermissions"))
  {
    if (request.b()) return GetStream().ToString();
    SetFilePermissions(request.c());
    return "";
  }
  if (request.p("writetoprogressevent"))
  {
    if (request.b()) return IsStreamingEnabled().ToString();
    SetStreamingEnabled(request.c());
    return "";
  }
  if (request.p("extranullbytes"))
  {
    if (request.b()) return ggg.ToString();
    ggg = request.o();
    return "";
  }
  if (request.p("UseBzip2Compression"))
  {
    if (request.b()) return SelectEntries().ToString();
    SetUseBzip2(request.c());
    return "";
  }
  if (request.p("BlockSize"))
  {
    if (request.b()) return GetBlockSize().ToString();
    SetCompression(request.o());
    return "";
  }
  if (request.p("TempPath"))
  {
    if (request.b()) return GetTempPath() ?? "";
    SetTempPath(request.W());
    return "";
  }
  if (request.p("SymlinkAction"))
  {
    if (request.b()) return GetHashAlgorithm().ToString();
    SetSymlinkAction(request.o());
    return "";
  }
  if (request.p("CompressionLevel"))
  {
    if (request.b()) return ((ArchiverBase) this).GetCompression().ToString();
    ((ArchiverBase) this).SetCompression(request.o());
    return "";
  }
  if (request.p("InvalidCharReplacement"))
  {
    if (request.b()) return ExtractCurrentAsync() ?? "";
    SetInvalidCharReplacement(request.W());
    return "";
  }
  return await base.HandleOptionAsync(request);
}

// Returns true if the entry path resolves to a location inside the root folder.
private bool IsInsideRootFolder(string entryPath)
{
  try
  {
    char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
    // Both paths are made absolute with trailing separators removed, and the entry loses its
    // leading separators so it cannot replace the root in Path.Combine. It passes when it equals
    // the root or starts with the root plus a separator, ignoring case; the separator stops
    // "/data2" matching the root "/data". Example: root "/data" with "../etc" resolves to "/etc"
    // and fails. Any exception counts as outside.
    string root = Path.GetFullPath(string.IsNullOrEmpty(rootFolder) ? "." : rootFolder).TrimEnd(separators);
    string full = Path.GetFullPath(Path.Combine(root + Path.DirectorySeparatorChar, entryPath.TrimStart(separators))).TrimEnd(separators);
    return string.Equals(full, root, StringComparison.OrdinalIgnoreCase) || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
  }
  catch (Exception)
  {
    return false;
  }
}

private void ApplyPermissions(int index)
{
  // Always raises error 131.
  throw new ArchiveException(131, "Tar permissions are not supported in .NET.");
}

// Extracts a single file from an archive.
protected internal override void ExtractEntry(int index)
{
  // Only directories are checked against the root here, and one outside it is reported with error
  // 136. Directories are created at rootFolder plus the link name and then checked with
  // folder.J(). Symlinks are reported with 134, passing ggh == 0, and hardlinks with 135. Regular
  // files are written from a SliceStream over R, starting at the data start and running for
  // entry.Offset bytes, with the time converted to milliseconds.
  ArchiveEntry entry = (ArchiveEntry) k[index];
  if (entry.IsDirectory && !IsInsideRootFolder(((LzwCodec) entries[index]).GetLinkName()))
  {
    ReportErrorChecked("File has relative path outside the root folder.", 136, index, entry.FileName, true);
  }
  else
  if (entry.IsDirectory)
  {
    string path = rootFolder + ((LzwCodec) entries[index]).GetLinkName();
    ArchiveFile folder = new ArchiveFile(path);
    folder.Z();
    if (!folder.J()) Fail(113, "Failed to create necessary directories.");
  }
  else
    if (entry.Comment.Length > 0)
  {
    ReportErrorChecked("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, entry.FileName, ggh == 0);
  }
  else
    if (entry.Label.Length > 0)
  {
    ReportError("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, entry.FileName);
  }
  else
  {
    ByteStream data = new SliceStream(R, entry.UncompressedSize, entry.Offset);
    WriteEntry(((LzwCodec) entries[index]).GetLinkName(), ((LzwCodec) entries[index]).GetGroupName(), data, entry.Checksum * 1000, index, null);
  }
  if (L) ApplyPermissions(index);
}

// Extracts a single file from an archive.
protected internal override async System.Threading.Tasks.Task ExtractEntryAsync(int index)
{
  // Async twin of ExtractEntry, awaiting WriteEntryAsync.
  ArchiveEntry entry = (ArchiveEntry) k[index];
  if (entry.IsDirectory && !IsInsideRootFolder(((LzwCodec) entries[index]).GetLinkName()))
  {
    ReportErrorChecked("File has relative path outside the root folder.", 136, index, entry.FileName, true);
  }
  else
  if (entry.IsDirectory)
  {
    string path = rootFolder + ((LzwCodec) entries[index]).GetLinkName();
    ArchiveFile folder = new ArchiveFile(path);
    folder.Z();
    if (!folder.J()) Fail(113, "Failed to create necessary directories.");
  }
  else
    if (entry.Comment.Length > 0)
  {
    ReportErrorChecked("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, entry.FileName, ggh == 0);
  }
  else
    if (entry.Label.Length > 0)
  {
    ReportError("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, entry.FileName);
  }
  else
  {
    ByteStream data = new SliceStream(R, entry.UncompressedSize, entry.Offset);
    await WriteEntryAsync(((LzwCodec) entries[index]).GetLinkName(), ((LzwCodec) entries[index]).GetGroupName(), data, entry.Checksum * 1000, index, null);
  }
  if (L) ApplyPermissions(index);
}

protected internal override void ExecuteCore()
{
  // Runs GetTotalBytes on any open reader and drops k, so no header list exists until ReadEntries
  // builds a new one.
  if (R != null) GetTotalBytes();
  k = null;
}

public string GetTempPath()
{
  return gge;
}

public void SetTempPath(string path)
{
  gge = path;
}

public void SetSymlinkAction(int action)
{
  ggh = action;
}

/// <summary>
/// Returns ggh, the SymlinkAction option value that ExtractEntry compares with 0.
/// </summary>
public int GetHashAlgorithm()
{
  return ggh;
}

}
}
