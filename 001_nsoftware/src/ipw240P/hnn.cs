/*
 * Reads, writes, appends to and deletes from tar archives, optionally wrapped in gzip (qdw) or
 * bzip2 (d). Opening decompresses a compressed archive into a temporary tar file, then walks its
 * 512-byte headers into qdv and builds the visible entry list V from them. Writing builds each
 * header with BuildHeader, streams the data, pads it to the next 512-byte boundary and finishes
 * with qec extra zero bytes. Open and close go through hG and D(), with qeb holding the archive's
 * last-modified time so that hq rereads headers only when the file has changed. pmy stops long
 * loops early, and pmw records whether headers are loaded (1), an operation is running (2) or
 * neither (0).
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ipw240p.System.IO.InternalIPWorksStreams;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace ipw240p
{
  internal sealed partial class hnn : his, hsl, hss, hsV
  {
    /// <summary>
    /// Su("") is wrapped in an empty catch so that a failure there still lets every temporary file
    /// in qee be deleted and the list cleared.
    /// </summary>
    public override void P(bool flag)
    {
      try {
        Su("");
      } catch (Exception) { }
      foreach (hyM tempFile in qee) tempFile.A();
      qee.Clear();
    }

    /// <summary>
    /// Forwards the block to the progress reporter H along with the archive name F and the running
    /// byte count pnm; the offset argument is not used.
    /// </summary>
    public void Co(byte[] buffer, int offset, int count)
    {
      H(buffer, count, base.F, pnm);
    }

    private string ReadNullTerminatedString()
    // reads a 0-terminated string
    {
      huT buffer = new huT();
      int value;
      // T.Q() returns an int: values above zero are name bytes, 0 is the terminator and -1 means
      // the stream ended first.
      while ((value = T.Q()) > 0) {
        buffer.I((byte)(value & 0xff)); // mask off other bytes
      }
      // The loop stops at either 0 or -1, so only -1 means no terminator was found before the end
      // of the data.
      if (value == -1)
        throw new IOException("Expected null character not found.");

      return DecodeName(buffer.y());
    }

    private long ReadOctalField(long headerOffset, long fieldOffset, int length)
    // returns an octal number at a specific offset within a header
    {
      long value = 0;
      long position = headerOffset + fieldOffset;

      T.Sb(position);

      // Spaces and NULs anywhere in the field are skipped, and the digits that remain are read as
      // one number; for example " 0000644\0" gives 6*64+4*8+4 = 420.
      for (int index = 0; index < length; index++) {
        byte digit = (byte)T.Q();
        if (digit >= '0' && digit <= '7') {
          value = value * 8 + digit - '0';
        }
        else if (digit != ' ' && digit != 0) {
          throw new hua(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + headerOffset + ", off=" + fieldOffset);
        }
      }
      return value;
    }

    private string ToOctalString(long value)
    // Converts a long to a base 8 string.
    {
      if (value == 0) return "0";

      string result = "";
      long quotient;
      // Digits are produced from least significant to most and prepended each time; for 10 the
      // remainder is 2 with quotient 1, then 1 with quotient 0, giving "12".
      while (value != 0) {
        quotient = value / 8;
        result = ("" + (value - quotient * 8)) + result;
        value = quotient;
      }
      return result;
    }

    private long NextHeaderOffset(long headerOffset, long size)
    // returns the position of the next header based on the specified header and data size
    {
      long next;
      // Data occupies whole 512-byte blocks after the header. A header at 0 with size 100 ends at
      // 612, the remainder is 100, so the next header is at 1024; size 0 gives headerOffset+512.
      long end = headerOffset + 512 + size;
      long remainder = end % 512;
      if (remainder == 0) next = end; else next = end + (512 - remainder);
      // A next offset at or past the archive length means there is no further header, and -1 tells
      // the reading loops to stop.
      if (next >= T.x()) // past the end of the archive
        return -1;
      return next;
    }

    private byte[] BlankIdField(int length)
    // Builds a space-filled numeric field holding 0, terminated by a null.
    {
      byte[] field = new byte[length];
      for (int index = 0; index < length; index++) field[index] = (byte)' ';
      // For length 8 this yields five spaces, '0', a space, then NUL.
      field[length - 3] = (byte)('0');
      field[length - 1] = 0;
      return field;
    }

    private byte[] ToOctalField(long value, int length)
    // Converts a long to a right-justified octal field terminated by a space
    // and returns it in a byte array.
    {
      byte[] field = new byte[length];
      // The field starts as all spaces; the last byte stays a space and the digits are
      // right-aligned just before it, leaving at most length-1 digits (11 for a 12-byte field).
      for (int index = 0; index < length - 1; index++) field[index] = (byte)' ';
      field[length - 1] = (byte)' ';

      string digits = ToOctalString(value);
      if (digits.Length > length - 1)
        throw new IOException("Value too large");
      Array.Copy(huu.AL(digits), 0, field, length - 1 - digits.Length, digits.Length);
      return field;
    }

    private byte[] ToChecksumField(long value)
    // Converts a long to a checksum field (right-aligned, 6 octal digits,
    // followed by null then space) and returns it as a byte array.
    {
      byte[] field = new byte[8];
      for (int index = 0; index < 8; index++) field[index] = (byte)' ';
      // Byte 6 becomes NUL and byte 7 stays a space, so at most six octal digits fit right-aligned
      // before the NUL.
      field[6] = 0;

      string digits = ToOctalString(value);
      if (digits.Length > 6)
        throw new IOException("Checksum too large");
      Array.Copy(huu.AL(digits), 0, field, 6 - digits.Length, digits.Length);
      return field;
    }

    internal long D(byte[] header)
    // Calculates the checksum value for the tar header byte array.
    {
      long sum = 0;
      for (int index = 0; index < header.Length; index++)
        sum += (int)header[index];

      // BuildHeader calls this while the checksum field at 148..155 is still all zeros, so adding
      // 256 (eight spaces of value 32) gives the same sum as if that field held spaces, which is
      // how tar defines the checksum.
      return sum + 256; // checksum field counted as eight spaces
    }

    private byte[] ToBinaryField(long value)
    // Converts a long to a GNU tar base-256 numeric field.
    {
      byte[] field = new byte[12];
      // The leading 128 followed by three zero bytes is the marker that IsBinaryField looks for
      // when reading.
      field[0] = 128;
      field[1] = field[2] = field[3] = 0;
      for (int index = 0; index < 8; index++)
      {
        // The low 8 bytes of the value are stored big-endian in bytes 4 to 11.
        field[11 - index] = (byte)(value & 0xff);
        value >>= 8;
      }
      return field;
    }

    /// <summary>
    /// When no encoding is set in pmx, names are converted with huu.AL; otherwise they are encoded
    /// with pmx, matching DecodeName on the reading side.
    /// </summary>
    private byte[] EncodeName(string name)
    {
      return huu.oS(pmx) ? huu.AL(name) : huu.qs(name, pmx);
    }

    private byte[] BuildHeader(hni entry)
    // Writes a tar header for a file into a byte array.
    {
      // The header starts zero-filled, so unwritten fields and the name padding stay NUL and the
      // checksum field counts as zeros in D(header).
      byte[] header = new byte[512];
      for (int index = 0; index < 512; index++) header[index] = (byte)0;

      byte[] name = EncodeName(entry.s); // name
      // The name field at 0..99 holds at most 99 bytes, leaving room for a terminating NUL.
      if (name.Length > 99) {
        D(103, "Compressed name of file is too long for tar header.");
      }
      Array.Copy(name, 0, header, 0, name.Length); // name
      Array.Copy(entry.qdt, 0, header, 100, 8); // mode
      Array.Copy(BlankIdField(8), 0, header, 108, 8);  // uid
      Array.Copy(BlankIdField(8), 0, header, 116, 8);  // gid
      // 8589934592 is 8^11, the first value that needs more than the 11 octal digits a 12-byte
      // field allows; from that value on the base-256 form is used.
      if (entry.C < 8589934592L) {  // size fits into the octal field
        Array.Copy(ToOctalField(entry.C, 12), 0, header, 124, 12);
      } else {
        byte[] size = ToBinaryField(entry.C); // GNU base-256 field
        Array.Copy(size, 0, header, 124, 12);
      }
      // entry.e is in milliseconds, while the header stores seconds.
      long modified = entry.e / 1000L;  // mtime
      if (modified < 8589934592L) {  // time fits into the octal field
        Array.Copy(ToOctalField(modified, 12), 0, header, 136, 12);
      } else {
        byte[] time = ToBinaryField(modified); // GNU base-256 field
        Array.Copy(time, 0, header, 136, 12);
      }
      // Byte 156 is the type flag, and the link target goes into the 100-byte field at 157. A
      // symlink takes precedence over a hardlink, and '5' is used only when neither link is set.
      if (!entry.q.Equals("")) {
        header[156] = (byte)('2'); // symlink
        byte[] linkName = EncodeName(entry.q);
        if (linkName.Length > 99) {
          D(103, "SymLink name of file is too long for tar header.");
        }
        Array.Copy(linkName, 0, header, 157, linkName.Length);
      } else if (!entry.qdu.Equals("")) {
        header[156] = (byte)('1'); // hardlink
        byte[] linkName = EncodeName(entry.qdu);
        if (linkName.Length > 99) {
          D(103, "HardLink name of file is too long for tar header.");
        }
        Array.Copy(linkName, 0, header, 157, linkName.Length);
      } else if (entry.X) header[156] = (byte)('5'); // directory
      // The checksum is computed only after every other field is filled in, and then written over
      // the still-zero field at 148.
      long checksum = D(header);

      Array.Copy(ToChecksumField(checksum), 0, header, 148, 8); // checksum

      return header;
    }

    public override hyB hY()
    // get files
    {
      return V;
    }

    protected internal override void hG()
    // open
    {
      // A compressed archive is only flagged as open (o) here. A plain archive on disk is closed,
      // and its last-modified time is remembered in qeb so that hq and ArchiveChanged can notice
      // later changes.
      if (qdw || d) {
        o = true;
      } else if (pnc == null) {
        T.v();

        qea = true;

        qeb = new hyM(base.F).j();
      }
    }

    protected internal void D()
    // close
    {
      // When hG set qea and nothing reopened the archive since, only the flag is cleared;
      // otherwise T is closed and o reset. qeb is cleared in both cases.
      if (qea && !o) qea = false; else {
        T.v();
        o = false;
      }
      qeb = 0;
    }

    protected internal override void hq()
    // reopens the archive for reading and rereads the headers if it has changed
    {
      qea = false;
      // When o is set nothing is reopened. A caller-supplied stream (pnc) is just rewound.
      // Otherwise T is reopened on the temporary tar for compressed archives, or on F.
      if (o){}
      else if (!qdw && !d && pnc != null) {
        T.Sb(0);
      } else {
        hyM archive = new hyM(qdw || d ? qdz : base.F);
        T = new hrk(archive, "r");
        // Headers are reread only when they are not already loaded (pmw != 1) and the file's
        // last-modified time differs from the one saved in qeb.
        if (pmw != 1 && qeb != archive.j())
        {
          try {
            ReadHeaders();
          }
          catch (IOException ex) {
            // T is closed before the exception is rethrown, so a failed reread does not leave the
            // archive open.
            T.v();
            throw ex;
          }
        }
      }
    }

    /// <summary>
    /// Same steps as hq, but reads headers with ReadHeadersAsync.
    /// </summary>
    protected internal override async Task hV()
    {
      qea = false;
      if (o){}
      else if (!qdw && !d && pnc != null) {
        T.Sb(0);
      } else {
        hyM archive = new hyM(qdw || d ? qdz : base.F);
        T = new hrk(archive, "r");
        if (pmw != 1 && qeb != archive.j())
        {
          try {
            await ReadHeadersAsync();
          }
          catch (IOException ex) {
            T.v();
            throw ex;
          }
        }
      }
    }

    /// <summary>
    /// When o is set the archive is treated as unchanged; otherwise the file's current
    /// last-modified time is compared with qeb.
    /// </summary>
    private bool ArchiveChanged()
    {
      if (this.o) return false;
      return qeb != new hyM(base.F).j();
    }

    public bool H()
    {
      return d;
    }

    /// <summary>
    /// Changing the bzip2 mode is refused while the component is busy.
    /// </summary>
    public void r(bool value)
    {
      if (c()) D(125, "Component is busy.");
      d = value;
    }

    public int g()
    {
      return qdx;
    }

    public void w(int value)
    {
      if (c()) D(125, "Component is busy.");
      qdx = value;
    }

    public bool F()
    {
      return l;
    }

    public void y(bool value)
    {
      // Only false can be stored, since any attempt to enable permissions throws error 131 first.
      if (value) throw new hua(131, "Tar permissions not supported in .NET.");
      l = value;
    }

    public string I()
    {
      return qdy;
    }

    public void t(string value)
    {
      qdy = value;
    }

    private void WriteEntry(int index, hap output)
    // writes a single entry to the archive
    {
      string path = ((hns)V[index]).WY();
      hni header = new hni();
      header.s = w(((hns)V[index]).Wh());
      hap source;
      byte[] mode;
      byte[] headerBytes;
      byte[] buffer;
      int count;
      int padding;
      byte[] zeros;
      int position;
      // A non-empty symlink (WG) or hardlink (Wb) target makes this a link entry, which is written
      // as a header with size 0 and the current time and has no data.
      if (!((hns)V[index]).WG().Equals("") || !((hns)V[index]).Wb().Equals("")) // link entry
      {
        header.C = 0;
        header.e = hyC.n();
        header.q = ((hns)V[index]).WG();
        header.qdu = ((hns)V[index]).Wb();
        byte[] linkHeader = BuildHeader(header);
        if (output != null) {
          output.Cm(linkHeader);
        }
        if (pnl) {
          H(linkHeader, linkHeader.Length, base.F, pnm);
        }
      } else {
        // skip is a one-element array so that E can change the decision made from c(path, index)
        // and the root check.
        bool[] skip = new bool[] {
          c(path, index)
        };
        // An entry whose relative path leaves the root folder is always skipped and reported with
        // code 136.
        if (!Se(index)) {
          skip[0] = true;
          n("File has relative path outside the root folder.", 136, index, ((hik)V[index]).Wh(), true);

        }
        E(index, skip);
        if (skip[0]) {
          return;
        }

        hyM file = new hyM(path);
        source = ((hns)V[index]).Wo(); // stream
        mode = ((hns)V[index]).Wq(); // mode
        if (mode != null) {
          header.qdt = mode;
        }
        // A directory gets size 0 and the directory flag; a supplied stream gives its own length
        // and the entry's time; otherwise the file's size and last-modified time are used.
        if (file.Cl()) {
          // directories have no data
          header.C = 0;
          header.l();
          header.X = true;
          header.e = file.j();
        } else if (source != null) {
          header.C = source.Ch();
          header.e = hye.l(((hns)V[index]).Wf());
        } else {
          header.C = file.t(); // size
          header.e = file.j(); // last modified
        }
        // Negative times are clamped to 0, because ToOctalString would not produce valid octal
        // digits for them.
        if (header.e < 0) {
          header.e = 0;
        }
        ((hns)V[index]).v(header.C);
        ((hns)V[index]).p(header.C);

        // The existence check is made only when no stream was supplied for the entry.
        if (source == null && !file.M())
          throw new hua(111, "File not found: " + path);

        headerBytes = BuildHeader(header); // write the local file header
        if (output != null) {
          output.Cm(headerBytes);
        }
        // Header bytes are reported to progress only for plain tar output; for gzip or bzip2 the
        // compressor receives this object as its callback instead.
        if (!qdw && !d && pnl) {
          H(headerBytes, headerBytes.Length, base.F, pnm);
        }

        // A directory entry is complete once its header is written.
        if (file.Cl()) {
          return; // a directory consists of its header only
        }

        buffer = new byte[hiu.R];
        count = 0;
        if (source == null)
          source = new hao(path);
        // padding tracks how many bytes are still needed to reach the next 512-byte boundary.
        // After a 700-byte read it becomes 512-((512+700)%512)=324, and after 100 more bytes it
        // becomes 512-((512-324+100)%512)=224; both times the total plus padding is 1024.
        for (padding = 0; (count = source.i(buffer, 0, hiu.R)) != -1 && !pmy; padding = 512 - ((512 - padding + count) % 512))
        {
          pnm += count;
          if (!pnl) {
            H((byte[])null, 0, base.F, pnm);
          }
          else if (!qdw && !d) {
            H(buffer, count, base.F, pnm);
          }
          if (output != null) output.a(buffer, 0, count);
          y(0);
        }
        source.Cm();
        // When the data ended exactly on a boundary the formula gives 512, which means no padding
        // is needed; an empty file keeps padding at 0.
        if (padding == 512)
          padding = 0; // already aligned
        zeros = new byte[padding];
        for (position = 0; position < padding; position++) zeros[position] = (byte)0;
        if (output != null) {
          output.Cm(zeros);
        }
        if (!qdw && !d && pnl) {
          H(zeros, padding, base.F, pnm);
        }
        x(index);
      }
    }

    /// <summary>
    /// Follows the same steps as WriteEntry but reads and writes asynchronously; a link entry
    /// returns right after its header.
    /// </summary>
    private async Task WriteEntryAsync(int index, hap output)
    // writes a single entry to the archive
    {
      hns item = (hns)V[index];
      string path = item.WY();

      hni header = new hni();
      header.s = w(item.Wh());

      bool[] skip;
      hyM file;
      hap source;

      byte[] mode;
      byte[] headerBytes;
      byte[] buffer;
      int count;
      int padding;
      byte[] zeros;
      int position;
      if (!item.WG().Equals("") || !item.Wb().Equals("")) // link entry
      {
        header.C = 0;
        header.e = hyC.n();
        header.q = item.WG();
        header.qdu = item.Wb();
        byte[] linkHeader = BuildHeader(header); // write the local file header
        if (output != null) {
          output.Cm(linkHeader);
        }
        if (pnl) {
          H(linkHeader, linkHeader.Length, base.F, pnm);
        }
        return;
      }
      skip = new bool[]{
        c(path, index)
      };
      if (!Se(index)) {
        skip[0] = true;
        n("File has relative path outside the root folder.", 136, index, ((hik)V[index]).Wh(), true);

      }
      E(index, skip);
      if (skip[0]) {
        return;
      }

      file = new hyM(path);
      source = item.Wo(); // stream

      mode = item.Wq(); // mode
      if (mode != null) {
        header.qdt = mode;
      }
      if (file.Cl()) {
        // directories have no data
        header.C = 0;
        header.l();
        header.X = true;
        header.e = file.j();
      } else if (source != null) {
        header.C = source.Ch();
        header.e = hye.l(item.Wf());
      } else {
        header.C = file.t(); // size
        header.e = file.j(); // last modified
      }
      if (header.e < 0) {
        header.e = 0;
      }
      item.v(header.C);
      item.p(header.C);

      if (source == null && !file.M())
        throw new hua(111, "File not found: " + path);

      headerBytes = BuildHeader(header); // write the local file header
      if (output != null) {
        output.Cm(headerBytes);
      }
      if (!qdw && !d && pnl) {
        H(headerBytes, headerBytes.Length, base.F, pnm);
      }
      if (file.Cl()) {
        return; // a directory consists of its header only
      }

      buffer = new byte[hiu.R];
      count = 0;
      if (source == null)
        source = new hao(path);
      for (padding = 0; (count = await source.l(buffer, 0, hiu.R)) != -1 && !pmy; padding = 512 - ((512 - padding + count) % 512)){
        pnm += count;
        if (!pnl) {
          H((byte[])null, 0, base.F, pnm);
        }
        else if (!qdw && !d) {
          H(buffer, count, base.F, pnm);
        }
        if (output != null) {
          await output.LT(buffer, 0, count);
        }
        await TG(0);
      }
      source.Cm();
      if (padding == 512)
        padding = 0; // already aligned
      zeros = new byte[padding];
      for (position = 0; position < padding; position++) zeros[position] = (byte)0;
      if (output != null) {
        output.Cm(zeros);
      }
      if (!qdw && !d && pnl) {
        H(zeros, padding, base.F, pnm);
      }
      x(index);
    }

    private string InnerTarName(string archiveName)
    // name of the tar file stored inside a gzip archive
    {
      // Examples: "" gives "temp.tar", "a.tar.gz" gives "a.tar", "a.tgz" gives "a.tar", and
      // "a.zip" gives "a.zip.temp.tar".
      if (archiveName.Equals("")) return "temp.tar";
      archiveName = Rl(archiveName);
      if (archiveName.EndsWith(".tar.gz", StringComparison.Ordinal)) return huu.E(archiveName, 0, archiveName.Length - 3);
      else if (archiveName.EndsWith(".tgz", StringComparison.Ordinal)) return huu.E(archiveName, 0, archiveName.Length - 4) + ".tar";
      else return archiveName + ".temp.tar";
    }

    public async Task A(string pattern)
    // removes the matching files from the archive.
    {
      if (c()) D(125, "Component is busy.");
      // Deletion rewrites a plain tar only, so both compressed modes are refused before any work
      // starts.
      if (qdw) D(122, ".tar.gz files cannot be deleted from.");
      if (d) D(122, ".bz2 files cannot be deleted from.");

      try {
        pmy = false;
        await he();
        await hV();
        pmw = 2;
        // Entries that are kept are copied into this temporary file, which later replaces the
        // archive.
        hyM tempFile = hyM.D("ipwz", "tmp");
        haq output = new haq(tempFile);
        T.Sb(0);
        byte[] buffer = new byte[1024];
        long entrySize;
        int remaining;
        int count;
        bool remove;
        for (int index = 0; index < V.Count; index++) {
          // Each entry spans from its header to the next entry's header, measured as the
          // difference of data offsets (qds). The last entry runs from its header (qds-512) to the
          // end of the file, so the trailing zero blocks are copied with it.
          entrySize = (index == qdv.Count - 1) ? T.x() - ((hni) qdv[index]).qds + 512 : ((hni) qdv[index + 1]).qds - ((hni) qdv[index]).qds;
          string name = ((hns) V[index]).Wh();
          // An entry is removed when it matches the pattern and does not match the exclusion
          // pattern pjq; removed entries are passed over with T.SK.
          remove = c(name, pattern, false) && !c(name, pjq, false);
          if (remove) {
            // skip this file
            T.SK((int) entrySize);
            continue;
          } else {
            remaining = (int) entrySize; // needed to copy
          }

          // Kept entries are copied in chunks of at most 1024 bytes, and pmy is checked between
          // chunks.
          while (remaining > 0 && !pmy)
          {
            count = remaining < 1024 ? remaining : 1024;
            await T.p(buffer, 0, count);
            await output.LT(buffer, 0, count);
            remaining -= count;
            await TG(0);
          }

          if (pmy)
            break;
        }
        output.Cm();

        // On abort the temporary file is deleted and the archive is left untouched.
        if (pmy) {
          tempFile.A();
          pmy = false;
          pmw = 1;
          return;
        }

        // The archive must be closed before it can be deleted and replaced by the temporary file;
        // it is then reopened and its headers are reread.
        D();

        new hyM(base.F).A();
        tempFile.E(new hyM(base.F));

        T = new hrk(base.F, "r");
        pmw = 1;
        await he();
      } catch (IOException ex) {
        H(ex);
      }
    }

    public async Task H(string filePath, string entryName)
    // Appends a file to the archive.
    {
      if (c()) D(125, "Component is busy.");
      if (qdw) D(121, ".tar.gz files cannot be appended to.");
      if (d) D(121, ".bz2 files cannot be appended to.");

      pmy = false;

      try {
        pnm = 0;
        // pnn gets the file's size, for use as the progress total.
        pnn = new hyM(filePath).t();
        // Headers are loaded again only when they are not loaded or the archive file has changed
        // since it was opened.
        if (pmw != 1 || ArchiveChanged()) {
          await he();
        }
        pmw = 2;
        T = new hrk(base.F, "rw");
        hni header = new hni();
        header.s = entryName;
        hyM file = new hyM(filePath);
        header.e = file.j(); // last modified
        if (header.e < 0) header.e = 0;
        // For a path that Si accepts, the size is 0 and, further down, no data is written after
        // the header.
        if (Si(filePath))
          header.C = 0;
        else
          header.C = file.t();
        if (!(new hyM(filePath).M())) throw new hua(111, "File not found: " + filePath);
        byte[] headerBytes = BuildHeader(header);

        long position = T.x();

        // Scans backward for the last nonzero byte and rounds up to the next block. A last nonzero
        // byte at 1535 gives (1535+512)/512*512 = 1536, and an all-zero or empty archive ends at
        // -1, giving 0. The new header therefore overwrites the end-of-archive zero blocks.
        while (--position >= 0) {
          T.Sb(position);
          if (T.c() != 0)
            break;
        }
        // position now points to the last non-zero byte.

        position = (position + 512) / 512 * 512; // will now overwrite the end-of-archive blocks
        T.Se(position);
        T.Sb(position);

        T.SP(headerBytes);
        if (pnl) H(headerBytes, headerBytes.Length, base.F, pnm);
        if (Si(filePath)) return;

        hao input = new hao(filePath);
        byte[] buffer = new byte[hiu.R];
        int count;

        while ((count = await input.l(buffer, 0, hiu.R)) != -1 && !pmy) {
          pnm += count;
          if (pnl) H(buffer, count, base.F, pnm);
          else H(null, 0, base.F, pnm);

          await T.v(buffer, 0, count);
          await TG(0);
        }
        input.Cm();

        // On abort, T.Se is called again with the saved position, so the archive is returned to
        // the point where the new entry began.
        if (pmy) {
          T.Se(position);
          D();
          pmw = 0;
          return;
        }

        // File sizes that are multiples of 512 give 512 here, which is changed to 0; qec extra
        // zero bytes are added after the padding.
        int padding = (int) (512 - file.t() % 512);
        if (padding == 512) padding = 0;
        byte[] zeros = new byte[padding + qec];
        for (int index = 0; index < padding + qec; index++) zeros[index] = 0;
        T.SP(zeros);
        if (pnl) H(zeros, padding, base.F, pnm);

        D();
        pmw = 0;
        await he();
      } catch (IOException ex) {
        H(ex);
      } finally {
        // Unless headers were reread successfully, the state goes back to 0, including on error or
        // early return.
        if (pmw != 1) pmw = 0;
      }
    }

    public override async Task hP()
    // writes the archive
    {
      if (c()) D(125, "Component is busy.");

      hap output = null;

      // output stays null until set, so the catch block can close only a stream that was actually
      // created.
      try {
        if (!hK()) return;
        pmw = 2;

        hap archive;
        // A caller-supplied stream pnb takes priority; otherwise a file stream is opened on F, or
        // no output is used when F is empty.
        if (pnb != null) archive = pnb; else archive = base.F.Equals("") ? null : new haq(base.F);
        // gzip output receives the inner tar name and the compression level; bzip2 output receives
        // the block size qdx. Either is told to close the stream below it when that stream is
        // owned here (pnb null) or e is set.
        if (qdw) {
          output = new hsG(archive, pmx, pnl ? this : null);
          ((hsG) output).l(InnerTarName(base.F));
          ((hsG) output).x(O());
          ((hsG) output).p(pnb == null || e);
        } else if (d) {
          output = new hiV(archive, qdx, pnl ? this : null);
          ((hiV) output).p(pnb == null || e);
        } else output = archive;

        // Only entries marked in base.n are written, and writing stops once pmy is set.
        for (int index = 0; index < V.Count; index++)
          if (base.n[index] && !pmy)
          {
            await WriteEntryAsync(index, output);
          }

        if (qec > 0) {
          byte[] zeros = new byte[qec];
          for (int index = 0; index < qec; index++) zeros[index] = 0;
          if (output != null) {
            await output.LT(zeros, 0, qec);
          }
          if (!qdw && !d && pnl) H(zeros, qec, base.n(), pnm);
        }

        // The output is closed when it is a compressor, a file opened here, or when e is set; a
        // caller's raw stream is otherwise left open.
        if ((qdw || d || pnb == null || e) && output != null) output.Cm();
      }
      catch (Exception ex) {
        try {
          if ((qdw || d || pnb == null || e) && output != null) output.Cm();
        }
        catch (Exception) {}
        H(ex);
      }
      finally {
        pmw = 0;
      }
      // After an abort, the partly written archive file is deleted; a failure to delete is
      // ignored.
      if (pmy) { // aborted: remove the partial archive
        try {
          new hyM(base.F).A();
        } catch (Exception) {

        }
        await ho();
      }
    }

    /// <summary>
    /// Synchronous counterpart of hP with the same stream setup, closing rules and abort handling.
    /// </summary>
    public override void hb()
    // writes the archive
    {
      if (c()) D(125, "Component is busy.");

      hap output = null;

      try {
        if (!hK()) return;

        pmw = 2;

        hap archive;
        if (pnb != null) archive = pnb; else archive = base.F.Equals("") ? null : new haq(base.F);
        if (qdw) {
          output = new hsG(archive, pmx, pnl ? this : null);
          ((hsG) output).l(InnerTarName(base.F));
          ((hsG) output).x(O());
          ((hsG) output).p(pnb == null || e);
        } else if (d) {
          output = new hiV(archive, qdx, pnl ? this : null);
          ((hiV) output).p(pnb == null || e);
        } else output = archive;

        for (int index = 0; index < V.Count; index++)
          if (base.n[index] && !pmy)
          {
            WriteEntry(index, output);
          }

        if (qec > 0) {
          byte[] zeros = new byte[qec];
          for (int index = 0; index < qec; index++) zeros[index] = 0;
          if (output != null) {
            output.a(zeros, 0, qec);
          }
          if (!qdw && !d && pnl) H(zeros, qec, base.n(), pnm);
        }

        if ((qdw || d || pnb == null || e) && output != null) output.Cm();
      }
      catch (Exception ex) {
        try {
          if ((qdw || d || pnb == null || e) && output != null) output.Cm();
        }
        catch (Exception) {}
        H(ex);
      }
      finally {
        pmw = 0;
      }
      if (pmy) { // aborted: remove the partial archive
        try {
          new hyM(base.F).A();
        } catch (Exception) {

        }
        ha();
      }
    }

    /// <summary>
    /// Progress callback: forwards the counts to pnf and calls y(0). A hua raised there is stored
    /// in qef, and DecompressToTemp rethrows it once decompression has finished.
    /// </summary>
    public void hG(long processed, int percent)
    {
      if (pnf != null) pnf.Xq(null, "", processed, percent);
      try {
        y(0);
      } catch(hua ex) {
        qef = ex;
      }
    }

    public void hi(long processed, int percent)
    {
      if (pnf != null) pnf.Xq(null, "", processed, percent);
      try {
        y(0);
      }
      catch(hua ex) {
        qef = ex;
      }
    }

    private hyM CreateTempFile(string prefix, string suffix)
    // creates a temporary file that is deleted when the component is disposed.
    {
      hyM tempFile = null;
      // Temporary files go to the default location unless a path is set through the TempPath
      // setting.
      if (huu.oS(k())) {
        tempFile = hyM.D(prefix, suffix);
      } else {
        hyM folder = new hyM(k());
        tempFile = hyM.l(prefix, suffix, folder);
      }
      // Every temporary file is recorded in qee, and P deletes them all.
      qee.Add(tempFile);
      return tempFile;
    }

    protected internal override void hi()
    {
      V.Add(new hns());
    }

    private void DecompressToTemp()
    // decompresses the current archive into a temporary tar file.
    {
      hyM tempFile = CreateTempFile("tmp", ".tmp");
      // qdz holds the path of the temporary tar, and ReadHeaders and hq later open T on it.
      qdz = tempFile.w();

      // qef is cleared first so that only errors from this run's progress callbacks are rethrown
      // below.
      qef = null;
      hap source = pnc;
      if (source == null) {
        source = new hao(base.F);
      }

      // The decompressor is kept in qeg or u while it runs, so hz and Wu can forward to it; it is
      // set back to null once finished.
      if (qdw) {
        hnu handler = new hnu(this);
        qeg = new hif(handler, this);
        qeg.SL(source);
        qeg.I();
        qeg.r(qdz);
        qeg.M();
        qeg.Su("");
        qeg = null;
      } else if (d) {
        hnr handler = new hnr(this);
        u = new hir(handler, this);
        u.SL(source);
        u.U();
        u.l(qdz);
        u.Q();
        u.Su("");
        u = null;
      }

      if (qef != null) {
        throw qef;
      }
    }

    /// <summary>
    /// Same sequence as DecompressToTemp, using the asynchronous calls of the decompressors.
    /// </summary>
    private async Task DecompressToTempAsync()
    // decompresses the current archive into a temporary tar file.
    {
      hyM tempFile = CreateTempFile("tmp", ".tmp");
      qdz = tempFile.w();

      qef = null;
      hap source = pnc;
      if (source == null) {
        source = new hao(base.F);
      }

      if (qdw) {
        hnu handler = new hnu(this);
        qeg = new hif(handler, this);
        await qeg.SC(source);
        await qeg.s();
        qeg.r(qdz);
        await qeg.k();
        qeg.Su("");
        qeg = null;
      } else if (d) {
        hnr handler = new hnr(this);
        u = new hir(handler, this);
        await u.SC(source);
        await u.c();
        u.l(qdz);
        await u.M();
        u.Su("");
        u = null;
      }

      if (qef != null) {
        throw qef;
      }
    }

    /// <summary>
    /// Forwards to the base class and then to any decompressor that is running at the moment.
    /// </summary>
    public override async Task hz()
    {
      await base.hz();
      if (qeg != null) await qeg.hz();
      if (this.u != null) await this.u.hz();
    }

    public override void Wu()
    {
      base.Wu();
      if (qeg != null) qeg.Wu();
      if (this.u != null) this.u.Wu();
    }

    private async Task ReadHeadersAsync()
    // reads all entry headers of the archive
    {
      long headerOffset = 0;
      string longFileName = null;
      // A compressed archive is first unpacked into a temporary tar and read from there. If the
      // unpacking was aborted, qdv and V are left as they were.
      if (qdw || d) {
        await DecompressToTempAsync();
        if (pmy) { // extraction was aborted
          return;
        }
        T = new hrk(qdz, "r");
      } else if (pnc != null) {
        T = new hrk(pnc);
      } else {
        T = new hrk(base.F, "r");
      }
      qdv = new hyB();

      // An empty archive has no headers, so the loop is skipped and V ends up empty.
      if (T.x() == 0) {
        headerOffset = -1;
      }
      while (headerOffset != -1) {
        hni header = null;
        try {
          header = await ReadHeaderAsync(headerOffset);
        } catch (hua ex) {
          w(ex.k(), ex.c(), qdv.Count, "");
        }
        // A header that returns null (empty name) or fails is retried once at the next block; two
        // such blocks in a row end the scan, as the zero blocks at the end of a tar do.
        if (header == null) {
          if ((headerOffset = NextHeaderOffset(headerOffset, 0)) == -1)
            break;
          else {
            try {
              header = await ReadHeaderAsync(headerOffset);
            } catch (hua ex) {
              w(ex.k(), ex.c(), qdv.Count, "");
            }
          }
        }
        if (header == null) {
          break;
        }

        // A long-name header ('L') is not added as an entry; its name replaces the name of the
        // next real header.
        if (header.b) {
          longFileName = header.s;
        } else {
          if (!huu.oS(longFileName)) {
            header.s = longFileName;
            longFileName = null;
          }
          qdv.Add(header);
        }

        // The next header lies after this header's data rounded up to 512 bytes; -1 ends the loop.
        headerOffset = NextHeaderOffset(headerOffset, header.C);
      }

      // V is rebuilt so that index i in V matches qdv[i]; header times in seconds are turned into
      // milliseconds.
      V.Clear();
      for (int index = 0; index < qdv.Count; index++) {
        hni entry = (hni) qdv[index];
        V.Add(new hns());
        ((hns) V.w(index)).Q(hye.D(entry.e * 1000));
        ((hns) V[index]).O(w(entry.s));
        ((hns) V[index]).w(M(entry.s));
        ((hns) V[index]).v(entry.C);
        ((hns) V[index]).p(((hns) V[index]).WW());
        ((hns) V[index]).B(0);
        ((hns) V[index]).Rd(entry.qdt);
        ((hns) V[index]).Ra(entry.q);
        ((hns) V[index]).Rl(entry.qdu);
      }
    }

    public override async Task he()
    {
      pmy = false;

      if (c()) {
        D(125, "Component is busy.");
      }
      // Without a supplied stream pnc, a nonempty and existing archive file name is required.
      if (pnc == null && base.F.Equals("")) {
        D(119, "A valid archive filename must be specified.");
      }
      if (pnc == null && !new hyM(base.F).M()) {
        D(119, "Archive does not exist. Please specify a valid archive filename.");
      }

      try {
        if (T != null) {
          D();
        }
        pmw = 1;
        pmy = false;
        await ReadHeadersAsync();
        // After the headers are read the archive is closed again; extraction and hq reopen it as
        // needed.
        D();
      } catch (IOException ex) {
        // On an I/O error the entry list is cleared before the error is passed to H(ex).
        V.Clear();
        base.I();
        H(ex);
      }
    }

    protected internal override async Task<string> q(hus setting)
    {
      // Each setting is matched by name; when setting.y() is true the current value is returned as
      // text, otherwise the value is stored and "" returned.
      if (setting.l("setfilepermissions")) {
        if (setting.y()) {
          return F().ToString() as string;
        } else {
          y(setting.A());
          return "";
        }
      } else if (setting.l("writetoprogressevent")) {
        if (setting.y()) {
          return base.D().ToString() as string;
        } else {
          j(setting.A());
          return "";
        }
      } else if (setting.l("extranullbytes")) {
        if (setting.y()) {
          return qec.ToString() as string;
        } else {
          qec = setting.t();
          return "";
        }
      } else if (setting.l("UseBzip2Compression")) {
        if (setting.y()) {
          return H().ToString() as string;
        } else {
          r(setting.A());
          return "";
        }
      } else if (setting.l("BlockSize")) {
        if (setting.y()) {
          return g().ToString() as string;
        } else {
          w(setting.t());
          return "";
        }
      } else if (setting.l("TempPath")) {
        if (setting.y()) {
          return k() ?? "";
        } else {
          qN(setting.M());
          return "";
        }
      } else if (setting.l("SymlinkAction")) {
        if (setting.y()) {
          return n().ToString() as string;
        } else {
          qH(setting.t());
          return "";
        }
      } else if (setting.l("CompressionLevel")) {
        if (setting.y()) {
          return O().ToString() as string;
        } else {
          t(setting.t());
          return "";
        }
      } else if (setting.l("InvalidCharReplacement")) {
        if (setting.y()) {
          return I() ?? "";
        } else {
          t(setting.M());
          return "";
        }
      } else {
        return await base.q(setting);
      }
    }

    private void ApplyPermissions(int index)
    {
      throw new hua(131, "Tar permissions are not supported in .NET.");
    }

    /// <summary>
    /// Directories are created under h; symlinks and hardlinks are reported with codes 134 and 135
    /// and not extracted; other entries are read through a view of T limited to this entry's data
    /// range.
    /// </summary>
    protected internal override void ST(int index)
    // extracts a single entry
    {
      hni header = (hni)qdv[index];
      if (header.X) { // directory entry
        string directory = h + ((hns) V[index]).WY();
        hyM folder = new hyM(directory);
        folder.Cy();
        if (!folder.Cl())
          D(113, "Failed to create necessary directories.");
      }
      else if (header.q.Length > 0) {
          n("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.s, qed == 0);

      }
      else if (header.qdu.Length > 0) {
          w("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.s);

      }
      else {
      // qds is the data start (header + 512) and C the size, so only this entry's bytes are read.
      hap entryStream = new hud(T, header.qds, header.C);
      l(((hns) V[index]).WY(), ((hns) V[index]).Wh(), entryStream, header.e * 1000, index, (hap) null);
      }

      // ApplyPermissions always throws error 131, so this runs only when l is set.
      if (l) ApplyPermissions(index);
    }

    /// <summary>
    /// Asynchronous counterpart of ST; only the plain file case differs, calling A instead of l.
    /// </summary>
    protected internal override async Task SX(int index)
    // extracts a single entry
    {
      hni header = (hni)qdv[index];
      if (header.X) { // directory entry
        string directory = h + ((hns) V[index]).WY();
        hyM folder = new hyM(directory);
        folder.Cy();
        if (!folder.Cl())
          D(113, "Failed to create necessary directories.");
      }
      else if (header.q.Length > 0) {
          n("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.s, qed == 0);

      }
      else if (header.qdu.Length > 0) {
          w("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.s);

      }
      else {
      hap entryStream = new hud(T, header.qds, header.C);
      await A(((hns) V[index]).WY(), ((hns) V[index]).Wh(), entryStream, header.e * 1000, index, (hap) null);
      }

      if (l) ApplyPermissions(index);
    }

    /// <summary>
    /// Closes T if it is open and drops the parsed headers.
    /// </summary>
    protected internal override void hN()
    {
      if (T != null) D();
      qdv = null;
    }

    /// <summary>
    /// Get and set the temporary folder used by CreateTempFile; an unset value means the default
    /// location.
    /// </summary>
    public string k()
    {
      return i;
    }
    public void qN(string value)
    {
      i = value;
    }

    /// <summary>
    /// qed is the SymlinkAction value; ST passes qed == 0 to n when it finds a symlink.
    /// </summary>
    public void qH(int value)
    {
      qed = value;
    }
    public int n()
    {
      return qed;
    }
  }
}

#pragma warning restore 1591
