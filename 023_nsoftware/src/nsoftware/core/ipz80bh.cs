/*
 * Compresses one file or stream into an archive and extracts entries back, with the path chosen by
 * compressionMethod. With 0, w and g stream chunks through an ipz80a8 writer after writing a
 * comment, a stored name and other header values. On that path q, h and x walk entries through an
 * ipz80b2 reader that is opened lazily and kept in reader; q must read an entry's header before h
 * extracts it, and headerRead records that. With 1, CompressUnix and DecompressUnix run LZW coding
 * with variable-width codes directly on files, reading codes through ipz80aw. dd is set to 2 while
 * compressing and 3 while extracting.
 */
using System;
using System.Collections;

namespace nsoftware.core {
  internal class ipz80bh : ipz80aq, ipz80s {
    /// <summary>
    /// Counts entries extracted since the reader was opened; h passes the value before its
    /// increment to d, and DefaultExtractName uses it in fallback names.
    /// </summary>
    private int entryIndex = 0;
    /// <summary>
    /// True once q has read the current entry's header; h clears it so the next q advances to the
    /// following entry.
    /// </summary>
    private bool headerRead = false;
    private ipz80b2 reader = null;
    /// <summary>
    /// Extraction directory; a(string) keeps it ending in a separator so it can be put directly in
    /// front of fileName.
    /// </summary>
    protected internal string eo = "";
    /// <summary>
    /// 0 selects the ipz80a8/ipz80b2 path and 1 the built-in LZW path; a(int) accepts no other
    /// value.
    /// </summary>
    private int compressionMethod = 0;
    /// <summary>
    /// Optional data to compress; when set it is read instead of fileName, and the self-compression
    /// check compares the archive with ipz80d.d.
    /// </summary>
    private nsoftware.core.j2cs.ipz80f sourceStream = null;
    private string fileComment = "";
    private string storedName = "";
    private string fileName = "";
    private long modifiedTime = 0L;

    public ipz80bh(object owner, object config) : base(config) {
      if (owner is ipz80n) k = (ipz80n)owner;
    }

    public void s(byte[] data, int offset, int count) {
      this.a(data, count, base.u, base.s);
    }

    public string r() {
      return storedName;
    }

    public void c(string value) {
      if (am()) this.a(125, "Component is busy.");
      storedName = w(value);
    }

    public string s() {
      return fileName;
    }

    public void d(string value) {
      // Rejected only while dd is 2, the state w and g hold during compression.
      if (dd == 2) this.a(125, "Component is busy.");
      fileName = z(value);
    }

    public int u() {
      return compressionMethod;
    }

    public void a(int value) {
      // True only for 0 and 1; any other value is ignored without an error and the previous method
      // stays.
      if (!(value == 0 ? false : !(value == 1))) {
        compressionMethod = value;
      }
    }

    /// <summary>
    /// Creates reader only when none is open, preferring the stream in i over the file named by u.
    /// With neither, reader stays null, yet entryIndex and headerRead are still reset. On an
    /// IOException, any half-opened reader is closed and the error is rethrown as ipz80b6.
    /// </summary>
    private void OpenReader() {
      bool flag = !(reader == null);
      if (!flag) {
        try {
          flag = base.i == null;
          if (!flag) {
            reader = new ipz80b2(base.i);
          } else {
            flag = base.u.Length <= 0;
            if (!flag) {
              reader = new ipz80b2(new nsoftware.core.j2cs.ipz80l(base.u));
            }
          }
        } catch (System.IO.IOException ex) {
          try {
            flag = reader == null;
            if (!flag) {
              reader.a0();
            }
          } catch (System.IO.IOException ) {
          }
          throw new ipz80b6((System.Exception)ex);
        }
        entryIndex = 0;
        headerRead = false;
      }
    }

    /// <summary>
    /// Open failures are swallowed here, so a missing archive yields false instead of an exception.
    /// </summary>
    public bool m() {
      try {
        OpenReader();
      } catch (ipz80b6 ) {
      }
      return reader != null ? reader.b() : false;
    }

    /// <summary>
    /// Two keys are handled here and the rest go to the base; for each, setting.a() true returns
    /// the current value as text, otherwise the setting's value is stored and an empty string
    /// returned.
    /// </summary>
    protected internal override string at(ipz80ah setting) {
      bool flag = !setting.a("writetoprogressevent");
      if (!flag) {
        flag = !setting.a();
        if (!flag) {
          return "" + aj();
        } else {
          f(setting.d());
          return "";
        }
      } else {
        flag = !setting.a("FileComment");
        if (!flag) {
          flag = !setting.a();
          if (!flag) {
            return fileComment;
          } else {
            fileComment = setting.f();
            return "";
          }
        } else return base.at(setting);
      }
    }

    /// <summary>
    /// reader is nulled in the finally even if closing fails, so the next OpenReader call creates a
    /// new one.
    /// </summary>
    public override void @as(string value) {
      base.@as(value);
      if (reader != null) {
        try {
          try {
            reader.a0();
          } catch (System.IO.IOException ex) {
            throw new ipz80b6((System.Exception)ex);
          }
        } finally {
          reader = null;
        }
      }
    }

    public void a(string directory) {
      // The separator test looks at the raw argument, so an empty directory stays empty and one
      // already ending in / or \ gets nothing added.
      eo = z(directory);
      if (!(directory.Equals("") ? true : e(directory))) eo += ipz80aq.l;
    }

    public string v() {
      return eo;
    }

    protected internal bool e(string path) {
      if (path.Length == 0) return false; else {
        char last = path[path.Length - 1];
        return last == '/' || last == '\\';
      }
    }

    public long f() {
      return nsoftware.core.j2cs.ipz80c.a(modifiedTime);
    }

    public void a(nsoftware.core.j2cs.ipz80f stream) {
      sourceStream = stream;
    }

    public void c(nsoftware.core.j2cs.ipz80f stream) {
      base.i = stream;
    }

    public void b(nsoftware.core.j2cs.ipz80f stream) {
      di = stream;
    }

    /// <summary>
    /// With method 1 this goes to CompressUnix; otherwise it checks, opens, writes the header
    /// values, then copies the input in ipz80aq.j-byte chunks.
    /// </summary>
    public void w() {
      nsoftware.core.j2cs.ipz80f output;
      ipz80a8 writer;
      nsoftware.core.j2cs.ipz80f input;
      string archivePath;
      string sourcePath;
      bool[] skip;
      byte[] buffer;
      int count;
      bool flag = !(compressionMethod == 1);
      if (!flag) {
        CompressUnix();
      } else {
        flag = !am();
        if (!flag) {
          this.a(125, "Component is busy.");
        }
        output = di;
        writer = null;
        input = sourceStream;
        try {
          try {
            flag = au();
            if (!flag) {
              return;
            }
            // Refuses to compress a file into itself by comparing both paths after ipz80n.f().
            flag = base.u.Equals("");
            if (!flag) {
              archivePath = new nsoftware.core.j2cs.ipz80n(base.u).f();
              if (input != null) {
                sourcePath = ipz80d.d;
              } else {
                sourcePath = new nsoftware.core.j2cs.ipz80n(fileName).f();
              }
              flag = !archivePath.Equals(sourcePath);
              if (!flag) {
                this.a(112, "File cannot be compressed to itself.");
              }
            }
            skip = new bool[1];
            this.a(0, skip);
            flag = !skip[0];
            if (!flag) {
              return;
            }
            flag = !(input == null);
            if (!flag) {
              dk = new nsoftware.core.j2cs.ipz80n(fileName).i();
            } else {
              dk = input.ay();
            }
            dd = 2;
            // Without a caller-supplied di, the archive file u is opened; output stays null when u
            // is empty.
            flag = !(output == null);
            if (!flag) {
              nsoftware.core.j2cs.ipz80e archiveStream;
              if (!base.u.Equals("")) {
                archiveStream = new nsoftware.core.j2cs.ipz80e(base.u);
              } else {
                archiveStream = null;
              }
              output = archiveStream;
            }
            writer = new ipz80a8(output, de, (ipz80s)this);
            flag = !(input == null);
            if (!flag) {
              input = new nsoftware.core.j2cs.ipz80l(fileName);
            }
            flag = !storedName.Equals("");
            if (!flag) {
              storedName = DefaultStoredName();
            }
            writer.b(fileComment);
            writer.a(storedName);
            // Tests sourceStream rather than input, so this extra value taken from the fileName
            // file is written only when the data comes from fileName.
            flag = !(sourceStream == null);
            if (!flag) {
              writer.a(new nsoftware.core.j2cs.ipz80n(fileName).j());
            }
            writer.b(base.q);
            buffer = new byte[ipz80aq.j];
            // Each chunk adds to s, a is called with the new total when r is false, and g(0)
            // follows every write; setting df stops the copy after the current chunk.
            while ((count = input.ax(buffer, 0, ipz80aq.j)) > 0 && !df) {
              base.s = base.s + count;
              flag = base.r;
              if (!flag) {
                this.a((byte[])null, 0, base.u, base.s);
              }
              writer.ap(buffer, 0, count);
              g(0);
            }
            input.a0();
            writer.a0();
            // A di supplied by the caller is closed only when dh is false; an archive opened here
            // is always closed.
            bool keepOpen;
            if (di != null) {
              keepOpen = !dh;
            } else {
              keepOpen = false;
            }
            flag = keepOpen;
            if (!flag) {
              output.a0();
            }
            // A run cut short by df leaves a partial archive; unless dg is set, the archive path
            // is passed to c() and df is cleared for the next call.
            bool keepFile;
            if (df) {
              keepFile = !dg;
            } else {
              keepFile = true;
            }
            flag = keepFile;
            if (!flag) {
              new nsoftware.core.j2cs.ipz80n(base.u).c();
              df = false;
            }
            dd = 1;
            d(0);
            g(0);
          } catch (System.Exception ex) {
            try {
              flag = input == null;
              if (!flag) {
                input.a0();
              }
              flag = writer == null;
              if (!flag) {
                writer.a0();
              }
              flag = output == null;
              if (!flag) {
                output.a0();
              }
              flag = reader == null;
              if (!flag) {
                reader.a0();
              }
            } catch (System.Exception ) {
            }
            this.a(ex);
          }
        } finally {
          dd = 1;
        }
      }
    }

    /// <summary>
    /// Writes fileName, or the stream in i, to u in LZW form: three header bytes, then codes packed
    /// least significant bit first, starting at 9 bits and widening up to 16.
    /// </summary>
    private void CompressUnix() {
      nsoftware.core.j2cs.ipz80f output;
      nsoftware.core.j2cs.ipz80f input;
      int maxCode;
      int codeBits;
      int maxBits;
      int nextCode;
      string prefix;
      long bitBuffer;
      int bitCount;
      Hashtable dictionary;
      long code;
      int current;
      int flushed;
      byte outByte;
      bool flag = !(fileName.Length == 0);
      if (!flag) {
        throw new ipz80b6(115, "No files to compress.");
      }
      output = di;
      flag = !(output == null);
      if (!flag) {
        try {
          output = new nsoftware.core.j2cs.ipz80e(base.u);
        } catch (System.IO.IOException ) {
          throw new ipz80b6(112, "Unable to write to specified archive file.");
        }
      }
      input = base.i;
      flag = !(input == null);
      if (!flag) {
        try {
          input = new nsoftware.core.j2cs.ipz80l(fileName);
        } catch (System.IO.IOException ) {
          throw new ipz80b6(111, "File " + fileName + " not found.");
        }
      }
      try {
        try {
          // DecompressUnix reads the first two bytes big-endian, 31 * 256 + 157 = 8093, and the
          // third as flags: 144 has bit 128 set for block mode and 16 in its low five bits for
          // maxBits.
          output.aj(31);
          output.aj(157);
          output.aj(144);
          maxCode = 512;
          codeBits = 9;
          maxBits = 16;
          // Codes 0 to 255 are single bytes and new entries start at 257, so 256 is never
          // assigned; in block mode the decoder treats 256 as a table reset.
          nextCode = 257;
          prefix = null;
          bitBuffer = 0L;
          bitCount = 0;
          // Keys are byte strings with each byte taken as a char, and values are codes as decimal
          // text, hence int.Parse; single bytes are never stored and are emitted as their own
          // value.
          dictionary = new Hashtable();
          code = 0L;
          current = 0;
          while ((current = input.aw()) != -1) {
            // Checked before each byte: once nextCode passes maxCode, for example at 513, the
            // width grows to 10 bits with maxCode 1024, and this continues up to 16 bits.
            flag = nextCode <= maxCode || !(codeBits < maxBits);
            if (!flag) {
              codeBits++;
              maxCode *= 2;
            }
            // Trace for ABAB: A starts the prefix; B adds AB as 257 and emits 65; A adds BA as 258
            // and emits 66; B extends the prefix to AB; the tail then emits 257.
            flag = ipz80c.a((IDictionary)dictionary, prefix + (char)current) == null;
            if (!flag) {
              prefix += (char)current;
            } else {
              flag = prefix == null;
              if (!flag) {
                // Once nextCode reaches 65536 the table is frozen and no reset code is written;
                // matching continues with the existing entries.
                if (nextCode < (1 << maxBits)) {
                  ipz80c.a((IDictionary)dictionary, prefix + (char)current, "" + (nextCode));
                  nextCode++;
                }
                flag = prefix == null || ipz80c.a((IDictionary)dictionary, prefix) == null;
                if (!flag) {
                  code = int.Parse((string)ipz80c.a((IDictionary)dictionary, prefix));
                } else {
                  code = prefix[0];
                }
                // bitBuffer is 64 bits wide, so it holds up to 32 pending bits plus one code; with
                // 27 pending and 9 more, 36 exceeds 32, four bytes are written and 4 bits remain.
                code <<= bitCount;
                bitBuffer |= code;
                bitCount += codeBits;
                flag = bitCount <= 32;
                if (!flag) {
                  output.ap(a(bitBuffer), 0, 4);
                  bitBuffer >>= 32;
                  bitCount -= 32;
                }
                prefix = "" + (char)current;
              } else {
                prefix = "" + (char)current;
              }
            }
          }
          if (prefix != null) {
            flag = ipz80c.a((IDictionary)dictionary, prefix) == null;
            if (!flag) {
              code = int.Parse((string)ipz80c.a((IDictionary)dictionary, prefix));
            } else {
              code = prefix[0];
            }
            code <<= bitCount;
            bitBuffer |= code;
            bitCount += codeBits;
            flag = bitCount <= 32;
            if (!flag) {
              output.ap(a(bitBuffer), 0, 4);
              bitBuffer >>= 32;
              bitCount -= 32;
            }
          }
          // Writes the leftover bits a byte at a time, low byte first, up to four bytes; bitCount
          // can drop below zero on the last byte, which ends the loop.
          flushed = 0;
          while (bitCount > 0 && flushed < 4) {
            flag = bitCount > 0;
            if (!flag) {
              break;
            }
            outByte = (byte)(bitBuffer & 255L);
            output.aj(outByte);
            bitBuffer >>= 8;
            bitCount -= 8;
            flushed++;
          }
        } catch (System.IO.IOException ex) {
          throw new ipz80b6(150, ex.Message);
        }
      } finally {
        try {
          // Output is kept open only for a caller's di when dh is false; input is closed in every
          // case, including a stream taken from i.
          flag = output == null || (di != null && !dh);
          if (!flag) {
            output.a0();
          }
          flag = input == null;
          if (!flag) {
            input.a0();
          }
        } catch (System.IO.IOException ) {
        }
      }
    }

    /// <summary>
    /// Returns the low four bytes of value, least significant first: 0x0A0B0C0D gives 0D, 0C, 0B,
    /// 0A.
    /// </summary>
    internal static byte[] a(long value) {
      byte[] result = new byte[4];
      for (int index = 0; index < 4; index++) {
        byte low = (byte)(value & 255L);
        result[index] = low;
        value >>= 8;
      }
      return result;
    }

    /// <summary>
    /// With method 1 the single LZW file is decompressed; otherwise each pass reads a header with q
    /// and extracts it with h until m reports no more entries, then reader is closed.
    /// </summary>
    public void x() {
      ay();
      bool flag = !(compressionMethod == 1);
      if (!flag) {
        DecompressUnix();
      } else {
        OpenReader();
        ay();
        while (m()) {
          q();
          h();
        }
        try {
          flag = reader == null;
          if (!flag) {
            reader.a0();
          }
        } catch (System.IO.IOException ) {
        }
      }
    }

    /// <summary>
    /// Extracts the current entry to eo + fileName, reading its header first if needed; a skip
    /// request from a, or a false result from b, drains the data instead so the reader stays at the
    /// entry's end.
    /// </summary>
    public void h() {
      df = false;
      bool[] skip;
      string target;
      bool flag = !am();
      if (!flag) {
        this.a(125, "Component is busy.");
      }
      flag = base.i != null || !base.u.Equals("");
      if (!flag) {
        this.a(119, "A valid archive stream or filename must be specified.");
      }
      flag = !(compressionMethod == 1);
      if (!flag) {
        DecompressUnix();
      } else {
        try {
          try {
            base.s = 0L;
            dk = new nsoftware.core.j2cs.ipz80n(base.u).i();
            OpenReader();
            q();
            // The finally resets dd to 0, overriding the 1 set after a successful entry.
            dd = 3;
            skip = new bool[1];
            this.a(entryIndex, skip);
            flag = !skip[0];
            if (!flag) {
              SkipData((nsoftware.core.j2cs.ipz80f)reader, 0);
            } else {
              flag = eo.Equals("");
              if (!flag) new nsoftware.core.j2cs.ipz80n(eo).h();
              target = eo.Length > 0 ? eo + fileName : fileName;
              flag = b(target, storedName, reader, reader.f(), 0);
              if (!flag) {
                SkipData((nsoftware.core.j2cs.ipz80f)reader, 0);
              }
            }
            // Only a completed entry advances: d receives the old index (0 for the first entry)
            // while entryIndex moves on by one.
            flag = df;
            if (!flag) {
              reader.az();
              reader.d();
              int index;
              entryIndex = (index = entryIndex) + 1;
              d(index);
              g(0);
            }
            dd = 1;
            headerRead = false;
          } catch (System.Exception ex) {
            try {
              flag = reader == null;
              if (!flag) reader.a0();
            } catch (System.Exception ) {
            }
            this.a(ex);
          }
        } finally {
          dd = 0;
        }
      }
    }

    /// <summary>
    /// Reads and discards the rest of the entry in ipz80aq.j-byte chunks, taking s from the
    /// reader's h(); source must be an ipz80b2 or the cast throws.
    /// </summary>
    private void SkipData(nsoftware.core.j2cs.ipz80f source, int index) {
      byte[] buffer = new byte[ipz80aq.j];
      int count;
      while ((count = source.ax(buffer, 0, buffer.Length)) > 0 && !df) {
        base.s = ((ipz80b2)(object)source).h();
        g(0);
      }
    }

    /// <summary>
    /// Reads each entry's header once; later calls return at once until h clears headerRead.
    /// </summary>
    public void q() {
      string name;
      bool flag = !am();
      if (!flag) {
        this.a(125, "Component is busy.");
      }
      flag = base.i != null || !base.u.Equals("");
      if (!flag) {
        this.a(119, "A valid archive filename must be specified.");
      }
      try {
        flag = headerRead;
        if (!flag) {
          flag = !(compressionMethod == 1);
          if (!flag) {
            // Method 1 has no header: both names come from u, and when u is empty it returns
            // without setting headerRead.
            flag = !base.u.Equals("");
            if (!flag) {
              return;
            }
            name = aa(base.u);
            // A name ending in .Z is cut before that suffix; any other name gets .uncompressed
            // appended.
            flag = !name.EndsWith(".Z");
            if (!flag) {
              name = ipz80a0.a(name, 0, name.LastIndexOf(".Z"));
            } else {
              name += ".uncompressed";
            }
            storedName = name;
            fileName = name;
            headerRead = true;
            return;
          }
          OpenReader();
          flag = !m();
          if (!flag) {
            reader.g();
            fileComment = reader.c();
            storedName = reader.e();
            fileName = DefaultExtractName();
            modifiedTime = reader.f();
          }
          headerRead = true;
        }
      } catch (System.IO.IOException ex) {
        try {
          flag = reader == null;
          if (!flag) reader.a0();
        } catch (System.IO.IOException ) {
        }
        reader = null;
        throw new ipz80b6((System.Exception)ex);
      }
    }

    /// <summary>
    /// Falls back in order: fileName, then u without a trailing .gz (only when u is longer than
    /// four characters), then u + .zipped; the result passes through aa.
    /// </summary>
    private string DefaultStoredName() {
      string name = base.u + ".zipped";
      bool flag = fileName.Equals("");
      if (!flag) name = fileName; else {
        flag = base.u.Length <= 4;
        if (!flag) {
          flag = !ipz80a0.a(base.u, base.u.Length - 3).Equals(".gz");
          if (!flag) name = ipz80a0.a(base.u, 0, base.u.Length - 3);
        }
      }
      return aa(name);
    }

    /// <summary>
    /// Same fallback as DefaultStoredName, but based on storedName and with entryIndex appended; u
    /// = a.gz is too short for the .gz rule, so entryIndex 2 gives a.gz.2.unzipped before aa.
    /// </summary>
    private string DefaultExtractName() {
      string name;
      name = base.u + "." + entryIndex + ".unzipped";
      bool flag = storedName.Equals("");
      if (!flag) name = storedName; else {
        flag = base.u.Length <= 4;
        if (!flag) {
          flag = !ipz80a0.a(base.u, base.u.Length - 3).Equals(".gz");
          if (!flag) name = ipz80a0.a(base.u, 0, base.u.Length - 3) + "." + entryIndex;
        }
      }
      name = aa(name);
      return name;
    }

    /// <summary>
    /// Decodes the LZW file named by u into eo + fileName through ipz80aw; only a file name is
    /// accepted, not a stream; unless dd is 1, q runs first to derive fileName.
    /// </summary>
    private void DecompressUnix() {
      nsoftware.core.j2cs.ipz80f input, output;
      int headerByte;
      int magic;
      int flags;
      bool blockMode;
      int maxBits;
      int codeBits;
      int maxCode;
      bool moreInput;
      byte[] previous;
      byte[][] table;
      int nextCode;
      ipz80aw bits;
      int code;
      byte[] entry;
      bool flag = !am();
      if (!flag) {
        this.a(125, "Component is busy.");
      }
      flag = !base.u.Equals("");
      if (!flag) {
        this.a(119, "A valid archive filename must be specified.");
      }
      flag = dd == 1;
      if (!flag) {
        q();
      }
      input = null;
      output = null;
      try {
        input = new nsoftware.core.j2cs.ipz80l(base.u);
        output = new nsoftware.core.j2cs.ipz80e(eo + fileName);
      } catch (System.IO.IOException ) {
        throw new ipz80b6(119, "Archive file " + base.u + " was not found.");
      }
      try {
        try {
          headerByte = input.aw();
          flag = headerByte >= 0;
          if (!flag) {
            throw new ipz80b6(102, "Unable to read magic number");
          }
          magic = (headerByte & 255) << 8;
          headerByte = input.aw();
          flag = headerByte >= 0;
          if (!flag) {
            throw new ipz80b6(102, "Unable to read magic number");
          }
          magic += headerByte & 255;
          flag = magic == 8093;
          if (!flag) {
            throw new ipz80b6(102, "Invalid input magic number was 0x.");
          }
          flags = input.aw();
          flag = flags >= 0;
          if (!flag) {
            throw new ipz80b6(102, "Unable to read header");
          }
          // Flag byte as read here: bit 128 means block mode, bits 0 to 4 give maxBits (at most
          // 16), and bits 32 and 64 must be clear.
          blockMode = (flags & 128) > 0;
          maxBits = flags & 31;
          flag = maxBits <= 16;
          if (!flag) {
            throw new ipz80b6(102, "Data compressed with " + (maxBits) + " but can only handle 16.");
          }
          flag = (flags & 32) <= 0;
          if (!flag) {
            throw new ipz80b6(102, "Header extension bit set");
          }
          flag = (flags & 64) <= 0;
          if (!flag) {
            throw new ipz80b6(102, "Header bit 6 set");
          }
          codeBits = 9;
          maxCode = 511;
          moreInput = true;
          previous = null;
          // One slot per possible code; slots below 256 stay null because literals are decoded
          // directly.
          table = new byte[1 << maxBits][];
          nextCode = blockMode ? 257 : 256;
          bits = new ipz80aw();
          while (moreInput || bits.b() > codeBits) {
            // When nextCode passes maxCode, the reader first skips to the end of the current group
            // of codeBits bytes, then the width grows: 511 becomes 1023 at 10 bits.
            flag = nextCode <= maxCode || !(codeBits < maxBits);
            if (!flag) {
              bits.c(codeBits);
              bits.a();
              codeBits++;
              maxCode = (1 + maxCode) * 2 - 1;
            }
            // Refills before the read position reaches the last partial group; an empty refill
            // sets moreInput false, and the loop ends once no bits remain.
            flag = !bits.b(codeBits);
            if (!flag) {
              moreInput = bits.a(input);
            }
            flag = moreInput || bits.b() != 0;
            if (!flag) {
              break;
            }
            code = bits.a(codeBits);
            // In block mode, code 256 skips to the group boundary, empties the table and restarts
            // with 9-bit codes, nextCode 257 and no previous string.
            flag = !blockMode || !(code == 256);
            if (!flag) {
              bits.c(codeBits);
              bits.a();
              table = new byte[1 << maxBits][];
              nextCode = 257;
              codeBits = 9;
              maxCode = 511;
              previous = null;
            } else {
              entry = null;
              // A known code above 255 uses its table string; an undefined one after a previous
              // string is the code just being defined, decoded as previous plus its own first byte
              // (A gives AA); anything else is a literal byte.
              flag = !(code > 255 && table[code] != null) || !(table[code].Length > 0);
              if (!flag) {
                entry = table[code];
              } else {
                flag = !(previous != null && code > 255) || table[code] != null && table[code].Length != 0;
                if (!flag) {
                  entry = Append(previous, previous[0]);
                } else {
                  byte[] single = new byte[1];
                  single[0] = (byte)code;
                  entry = single;
                }
              }
              output.u(entry);
              // Every code after the first adds previous plus the first byte of the current
              // string, until the table is full.
              flag = previous == null || !(nextCode < table.Length);
              if (!flag) {
                table[nextCode++] = Append(previous, entry[0]);
              }
              previous = entry;
            }
          }
        } catch (System.IO.IOException ex) {
          throw new ipz80b6((System.Exception)ex);
        }
      } finally {
        try {
          flag = input == null;
          if (!flag) {
            input.a0();
          }
          flag = output == null;
          if (!flag) {
            output.a0();
          }
        } catch (System.IO.IOException ) {
        }
      }
    }

    /// <summary>
    /// Adds a new member to the end of archive u with the method 0 writer, following the steps of
    /// w; method 1 is rejected, di is not used, and output is always closed.
    /// </summary>
    public void g() {
      bool[] skip;
      nsoftware.core.j2cs.ipz80f output;
      ipz80a8 writer;
      nsoftware.core.j2cs.ipz80f input;
      string archivePath;
      string sourcePath;
      byte[] buffer;
      int count;
      bool flag = !(compressionMethod == 1);
      if (!flag) {
        throw new ipz80b6(702, "Append is not supported by the UnixCompress compression method.");
      }
      flag = !(base.u.Length == 0);
      if (!flag) {
        this.a(119, "A valid archive filename must be specified.");
      }
      flag = !am();
      if (!flag) {
        this.a(125, "Component is busy.");
      }
      skip = new bool[1];
      this.a(0, skip);
      flag = !skip[0];
      if (flag) {
        output = null;
        writer = null;
        input = sourceStream;
        try {
          try {
            base.s = 0L;
            flag = base.u.Equals("");
            if (!flag) {
              archivePath = new nsoftware.core.j2cs.ipz80n(base.u).f();
              if (input != null) {
                sourcePath = ipz80d.d;
              } else {
                sourcePath = new nsoftware.core.j2cs.ipz80n(fileName).f();
              }
              flag = !archivePath.Equals(sourcePath);
              if (!flag) {
                this.a(112, "File cannot be compressed to itself.");
              }
            }
            flag = !(input == null);
            if (!flag) {
              dk = new nsoftware.core.j2cs.ipz80n(fileName).i();
            } else {
              dk = input.ay();
            }
            dd = 2;
            // The length is taken before opening so an interrupted append can cut the file back to
            // it; -1 means u did not exist yet.
            long originalLength = System.IO.File.Exists(base.u) ? new System.IO.FileInfo(base.u).Length : -1L;
            nsoftware.core.j2cs.ipz80e archiveStream;
            if (!base.u.Equals("")) {
              archiveStream = new nsoftware.core.j2cs.ipz80e(base.u, true);
            } else {
              archiveStream = null;
            }
            output = archiveStream;
            writer = new ipz80a8(output, de, (ipz80s)this);
            flag = !(input == null);
            if (!flag) {
              input = new nsoftware.core.j2cs.ipz80l(fileName);
            }
            flag = !storedName.Equals("");
            if (!flag) {
              storedName = DefaultStoredName();
            }
            writer.b(fileComment);
            writer.a(storedName);
            flag = !(sourceStream == null);
            if (!flag) {
              writer.a(new nsoftware.core.j2cs.ipz80n(fileName).j());
            }
            writer.b(base.q);
            buffer = new byte[ipz80aq.j];
            while ((count = input.ax(buffer, 0, ipz80aq.j)) > 0 && !df) {
              base.s = base.s + count;
              flag = base.r;
              if (!flag) {
                this.a((byte[])null, 0, base.u, base.s);
              }
              writer.ap(buffer, 0, count);
              g(0);
            }
            input.a0();
            writer.a0();
            output.a0();
            bool keepFile;
            if (df) {
              keepFile = !dg;
            } else {
              keepFile = true;
            }
            flag = keepFile;
            if (!flag) {
              // Only the appended member is removed; the members already in the archive are kept.
              if (originalLength < 0) new nsoftware.core.j2cs.ipz80n(base.u).c();
              else using (System.IO.FileStream fs = new System.IO.FileStream(base.u, System.IO.FileMode.Open)) fs.SetLength(originalLength);
              df = false;
            }
            dd = 1;
            d(0);
          } catch (System.Exception ex) {
            try {
              flag = input == null;
              if (!flag) {
                input.a0();
              }
              flag = writer == null;
              if (!flag) {
                writer.a0();
              }
              flag = output == null;
              if (!flag) {
                output.a0();
              }
              flag = reader == null;
              if (!flag) {
                reader.a0();
              }
            } catch (System.Exception ) {
            }
            this.a(ex);
          }
        } finally {
          dd = 1;
        }
      }
    }

    /// <summary>
    /// Copies prefix and adds value as a new last byte; prefix must be non-null.
    /// </summary>
    private static byte[] Append(byte[] prefix, byte value) {
      byte[] result = new byte[prefix.Length + 1];
      for (int index = 0; index < prefix.Length; index++) {
        result[index] = prefix[index];
      }
      result[prefix.Length] = value;
      return result;
    }

    protected internal override void t() {
    }

  }
}
