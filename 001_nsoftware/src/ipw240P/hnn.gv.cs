/*
 * Parses a tar archive into header records and entry metadata. ReadHeaders picks the source
 * (unpacked temp file, caller stream or archive file), and ReadHeader decodes each 512-byte
 * header, with base-256 or octal numeric fields, link targets, and GNU long-name records. hd
 * checks the archive, closes any open handle, loads headers and closes again.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ipw240p.System.IO.InternalIPWorksStreams;
#pragma warning disable 1591

namespace ipw240p
{
  internal sealed partial class hnn
  {
    private void ReadHeaders()
    // reads all entry headers of the archive
    {
      long headerOffset = 0;
      string longFileName = null;
      if (qdw || d) {
        DecompressToTemp();
        if (pmy) {
            return;
        }
        T = new hrk(qdz, "r");
      } else if (pnc != null) {
        T = new hrk(pnc);
      } else {
        T = new hrk(base.F, "r");
      }
      qdv = new hyB();

      // A zero-length archive yields no entries.
      if (T.x() == 0) {
        headerOffset = -1;
      }
      while (headerOffset != -1) {
        hni header = null;
        try {
          header = ReadHeader(headerOffset);
        } catch (hua ex) {
          w(ex.k(), ex.c(), qdv.Count, "");
        }
        if (header == null) {
          if ((headerOffset = NextHeaderOffset(headerOffset, 0)) == -1)
            break;
          else {
            try {
              header = ReadHeader(headerOffset);
            } catch (hua ex) {
              w(ex.k(), ex.c(), qdv.Count, "");
            }
          }
        }
        if (header == null) {
          break;
        }

       if (header.b) {
         longFileName = header.s;
       } else {
         if (!huu.oS(longFileName)) {
           header.s = longFileName;
           longFileName = null;
         }
         qdv.Add(header);
       }

       headerOffset = NextHeaderOffset(headerOffset, header.C);
      }

      V.Clear();
      // Builds V to line up with qdv index by index, converting times from seconds to
      // milliseconds.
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

    /// <summary>
    /// Checks for the GNU base-256 marker: 128 followed by three zero bytes at the start of the
    /// field.
    /// </summary>
    private bool IsBinaryField(long position) {
      this.T.Sb(position);
      if (this.T.Q() == 128 && (byte)this.T.Q() == 0 && (byte)this.T.Q() == 0 && (byte)this.T.Q() == 0) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads 8 bytes big-endian; for example, six zero bytes then 0x02 0x00 give 512.
    /// </summary>
    private long ReadBinaryField(long position) {
      this.T.Sb(position);
      long value = 0;
      for (int index = 0; index < 8; index++) {
        value <<= 8;
        value |= this.T.Q();
      }
      return value;
    }

    /// <summary>
    /// The long name's data ends in a NUL, so one byte less than the size is read; for C = 20 that
    /// is 19. The length must be non-negative, fit in an int, and not run past the end of the
    /// archive.
    /// </summary>
    private int LongNameLength(hni header) {
      long length = header.C - 1;
      if (length < 0 || length > int.MaxValue || length > this.T.x() - header.qds)
        throw new hua(103, "Unable to read Tar headers.");
      return (int) length;
    }

    private string DecodeName(byte[] bytes) {
      return huu.oS(pmx) ? huu.Ap(bytes) : huu.qV(bytes, pmx);
    }

    /// <summary>
    /// When huu.oS(I()) is true names are returned unchanged; otherwise '*', backslash, '/', ':',
    /// '?', '"', '&lt;', '&gt;' and '|' are each replaced by the string from I().
    /// </summary>
    private string ReplaceInvalidChars(string name) {
      if (huu.oS(I())) {
        return name;
      } else {
        name = name.Replace("*", I());
        string invalid = "" + "\\" + "/" + ":" + "?" + "" + "\"" + "" + "<" + ">" + "|";
        for (int index = 0; index < invalid.Length; index++) {
          name = name.Replace(invalid[index].ToString() ?? "", I());
        }
        return name;
      }
    }

    private hni ReadHeader(long headerOffset) {
      this.T.Sb(headerOffset);

      hni header = new hni();
      // qds is where the data begins, right after the 512-byte header.
      header.qds = headerOffset + 512;
      header.s = ReplaceInvalidChars(ReadNullTerminatedString());

      // An empty name marks a zero block, which the callers treat as a possible end of the
      // archive.
      if (header.s.Equals("")) {
        return null;
      }
      // Size is at 124 and mtime at 136, 12 bytes each; the base-256 value sits in the last 8
      // bytes, after the 4-byte marker.
      if (this.IsBinaryField(headerOffset + 124)) {
        header.C = this.ReadBinaryField(headerOffset + 124 + 4);
      } else {
        header.C = ReadOctalField(headerOffset, 124, 12);
      }
      if (this.IsBinaryField(headerOffset + 136)) {
        header.e = this.ReadBinaryField(headerOffset + 136 + 4);
      } else {
        header.e = ReadOctalField(headerOffset, 136, 12);
      }
      // The checksum field (148..155) is stored but not compared with a computed sum.
      header.D = ReadOctalField(headerOffset, 148, 8);

      this.T.Sb(headerOffset + 156);
      byte type = T.c();
      // Type '2' (50) is a symlink and '1' (49) a hardlink. The target is read from byte 157 up to
      // the first zero, and the mode field is not read for these types.
      if (type == 50) {
        huT linkName = new huT();
        while ((type = this.T.c()) > 0) {
          linkName.M((int) type);
        }
        header.q = this.DecodeName(linkName.y());
      }
      else if (type == 49) {
        huT linkName = new huT();
        while ((type = this.T.c()) > 0) {
          linkName.M((int) type);
        }
        header.qdu = this.DecodeName(linkName.y());
      }
      else {
      // '5' (53) marks a directory and 'L' (76) a long-name record.
      header.X = type == 53;

      header.b = type == 76;

      // The 8-byte mode field at 100 is copied into header.qdt; fewer than 8 bytes read counts as
      // a broken header.
      this.T.Sb(headerOffset + 100);
      if (this.T.c(header.qdt, 0, 8) < 8)
        throw new hua(103, "Unable to read Tar headers.");
      if (type == 76)
      {
        this.T.Sb(header.qds);
        // A long-name record's data holds the name of the next entry, which ReadHeaders applies.
        byte[] nameBytes = new byte[LongNameLength(header)];

        int read = this.T.SS(nameBytes);
        if (read > 0) {
          header.s = this.DecodeName(nameBytes);
        }
      }
      }
      return header;
    }

    /// <summary>
    /// Asynchronous counterpart of ReadHeader, with the same offsets and rules.
    /// </summary>
    private async Task<hni> ReadHeaderAsync(long headerOffset)
    {
      this.T.Sb(headerOffset);

      hni header = new hni();
      header.qds = headerOffset + 512;
      header.s = ReplaceInvalidChars(ReadNullTerminatedString());
      if (header.s.Equals("")) {
        return null;
      }
      if (this.IsBinaryField(headerOffset + 124)) {
        header.C = this.ReadBinaryField(headerOffset + 124 + 4);
      } else {
        header.C = ReadOctalField(headerOffset, 124, 12);
      }
      if (this.IsBinaryField(headerOffset + 136)) {
        header.e = this.ReadBinaryField(headerOffset + 136 + 4);
      } else {
        header.e = ReadOctalField(headerOffset, 136, 12);
      }
      header.D = ReadOctalField(headerOffset, 148, 8);

      this.T.Sb(headerOffset + 156);
      byte type = T.c();

      if (type == 50) {
        huT linkName = new huT();
        while ((type = this.T.c()) > 0) {
          linkName.M((int) type);
        }
        header.q = this.DecodeName(linkName.y());
      }
      else if (type == 49) {
        huT linkName = new huT();
        while ((type = this.T.c()) > 0) {
          linkName.M((int) type);
        }
        header.qdu = this.DecodeName(linkName.y());
      }
      else {
      header.X = type == 53;

      header.b = type == 76;

      this.T.Sb(headerOffset + 100);
      if (await this.T.p(header.qdt, 0, 8) < 8)
        throw new hua(103, "Unable to read Tar headers.");

      if (type == 76)
      {
        this.T.Sb(header.qds);
        byte[] nameBytes = new byte[LongNameLength(header)];

        int read = await this.T.SY(nameBytes);
        if (read > 0) {
          header.s = this.DecodeName(nameBytes);
        }
      }
      }
      return header;
    }

    /// <summary>
    /// Synchronous counterpart of he: the same checks, then ReadHeaders, then close; on an I/O
    /// error the entry list is cleared before the error is passed on.
    /// </summary>
    public override void hd() {
      pmy = false;

      if (c()) {
        D(125, "Component is busy.");
      }
      if (pnc == null && base.F.Equals("")) {
        D(119, "A valid archive filename must be specified.");

      }
      if (pnc == null && !new hyM(base.F).M()) {
        D(119, "Archive does not exist. Please specify a valid archive filename.");

      }

      try {
        if (this.T != null) {
          D();
        }
        pmw = 1;
        pmy = false;
        ReadHeaders();
        D();
      } catch (IOException ex) {
        V.Clear();
        base.I();
        H(ex);
      }
    }
  }
}
#pragma warning restore 1591
