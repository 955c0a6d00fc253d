namespace ipz220c {
  internal sealed class DDr : DVw, DOQ, DOe, DOA {
    /// <summary>
    /// Random-access reader over the tar data, either the archive itself or the decompressed
    /// temporary tar; each parser below calls I.H with an absolute offset before reading.
    /// </summary>
    internal DkS I;
    /// <summary>
    /// Parsed DDy headers, index-aligned with base.V after loadEntries; a header's Q is the offset
    /// where that entry's data begins.
    /// </summary>
    internal DGp eei;

    /// <summary>
    /// Set through the SymlinkAction config; YN(int) passes symlinkAction == 0 as the last argument
    /// of o when it meets a symlink entry.
    /// </summary>
    private int symlinkAction;

    public DDr(object listener, object owner) : base(owner) {
      if (listener is DkV) {
        ecn = ((DkV)listener);
      }
      ((DVi)this).I = true;
      symlinkAction = 0;
    }

    /// <summary>
    /// Calls Yh("") and ignores any exception, then calls B on every temp file made by
    /// createTempFile and empties the list.
    /// </summary>
    public override void Yb(bool disposing) {
      try {
        Yh("");
      }
      catch (System.Exception) { }
      foreach (DGO tempFile in tempFiles) tempFile.B();
      tempFiles.Clear();
    }

    public void IM(byte[] data, int offset, int count) {
      N(data, count, ecv, ect);
    }

    private string readNullTerminatedString() {
      Zu buffer = new Zu();
      int value;
      while ((value = I.n()) > 0) {
        buffer.G((byte)(value & 0xff));
      }
      if (value == -1) throw new System.IO.IOException("Expected null character not found.");
      return this.decodeName(buffer.Yb());
    }

    /// <summary>
    /// Parses a tar octal field of length bytes at entryStart+offset: digits 0 to 7 accumulate,
    /// spaces and NUL are skipped wherever they appear, and anything else raises Zy 103. E.g.
    /// "0000144 " gives 1*64+4*8+4 = 100.
    /// </summary>
    private long readOctal(long entryStart, long offset, int length) {
      long result = 0;
      long position = entryStart + offset;


      I.H(position);
      for (int i = 0; i < length; i++) {
        byte digit = ((byte)I.n());
        if (digit >= '0' && digit <= '7') {
          result = result * 8 + (digit - '0');
        } else if (digit != ' ' && digit != '\0') {
          throw new Zy(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + entryStart + ", off=" + offset);
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the octal digits by repeated division, prepending each remainder: 100 gives
    /// remainders 4, 4 and 1, so the result is "144". Zero is handled first because the loop would
    /// otherwise produce an empty string.
    /// </summary>
    private string toOctal(long value) {
      if (value == 0) return "0";

      string result = "";
      long quotient;
      for (; value != 0; value = quotient) {
        quotient = value / 8;
        result = (value - quotient * 8) + result;
      }
      return result;
    }

    /// <summary>
    /// Returns the 512-aligned offset of the next header after a header at headerStart followed by
    /// size data bytes, or -1 when that offset is at or past I.A(). E.g. headerStart 0 and size 100
    /// give end 612 and remainder 100, so next is 1024; size 512 also gives exactly 1024.
    /// </summary>
    private long nextHeaderOffset(long headerStart, long size) {
      long next;
      long end = headerStart + 512 + size;

      long remainder = end % 512;

      if (remainder == 0) next = end;
      else next = end + (512 - remainder);

      if (next >= I.A()) return -1;

      return next;
    }

    /// <summary>
    /// Produces a space-filled field with '0' at length-3 and NUL at the end, so 8 bytes hold five
    /// spaces, '0', a space and NUL. buildHeader uses it for the uid and gid fields.
    /// </summary>
    private byte[] zeroOctalField(int length) {
      byte[] field = new byte[length];
      for (int i = 0; i < length; i++) field[i] = 32;
      field[length - 3] = (byte)48;
      field[length - 1] = (byte)0;
      return field;
    }

    /// <summary>
    /// Right-aligns the octal digits so they end at index length-2, followed by a trailing space;
    /// e.g. octalField(100, 12) puts "144" at bytes 8 to 10. More than length-1 digits raises an
    /// IOException, which is why buildHeader switches to binaryNumberField for large values.
    /// </summary>
    private byte[] octalField(long value, int length) {
      byte[] field = new byte[length];
      string digits;
      for (int i = 0; i < length - 1; i++) field[i] = 32;
      field[length - 1] = (byte)32;

      digits = toOctal(value);
      if (digits.Length > length - 1) throw new System.IO.IOException("Value too large");

      DGV.e(ZG.e(digits), 0, field, length - 1 - digits.Length, digits.Length);
      return field;
    }

    /// <summary>
    /// Lays out the checksum as the tar format expects: up to six octal digits ending at byte 5,
    /// then NUL, then a space. E.g. 2000 is octal 3720 and lands in bytes 2 to 5.
    /// </summary>
    private byte[] checksumField(long checksum) {
      byte[] field = new byte[8];
      string digits;
      for (int i = 0; i < 8; i++) field[i] = ((byte)32);
      field[6] = (byte)0;

      digits = toOctal(checksum);
      if (digits.Length > 6) throw new System.IO.IOException("Checksum too large");

      DGV.e(ZG.e(digits), 0, field, 6 - digits.Length, digits.Length);

      return field;
    }

    /// <summary>
    /// Sums all header bytes as unsigned values and adds 256, the sum of eight spaces, because the
    /// tar checksum counts its own field as spaces. Callers must leave bytes 148 to 155 zero when
    /// calling it, as buildHeader does.
    /// </summary>
    internal long y(byte[] header) {
      long sum = 0;
      for (int i = 0; i < header.Length; i++) sum += header[i];
      return sum + 256;
    }

    /// <summary>
    /// Encodes value in the GNU base-256 form that isBinaryNumber recognises: 0x80 followed by
    /// three zero bytes, then the low 64 bits big-endian in bytes 4 to 11.
    /// </summary>
    private byte[] binaryNumberField(long value) {
      byte[] field = new byte[12];

      field[0] = (byte)128;
      for (int i = 1; i < 4; i++) field[i] = (byte)0;

      //Stuff bytes backwards.
      for (int i = 0; i < 8; i++) {
        field[11 - i] = ((byte)(value & 0xff));
        value >>= 8;
      }
      return field;
    }

    /// <summary>
    /// Uses ZG.e when ZG.tI reports that ece is unset, and ZG.m with ece otherwise; decodeName
    /// mirrors this choice when reading.
    /// </summary>
    private byte[] encodeName(string name) {
      return ZG.tI(ece)
        ? ZG.e(name)
        : ZG.m(name, ece);
    }

    /// <summary>
    /// Assembles a 512-byte tar header from a DDy: the name at 0, the mode bytes from t at 100, uid
    /// and gid at 108 and 116, the size at 124, the modification time at 136, the type flag at 156
    /// and the link name at 157. The checksum is computed last, over a header whose checksum bytes
    /// are still zero.
    /// </summary>
    private byte[] buildHeader(DDy entry) {
      byte[] header = new byte[512];
      byte[] name = this.encodeName(entry.k);
      // Names over 99 bytes are reported with error 103 through s; up to 99 bytes leaves room for
      // a terminating NUL in the 100-byte field.
      if (name.Length > 99) {
        s(103, "Compressed name of file is too long for tar header.");
      }
      DGV.e(name, 0, header, 0, name.Length);

      DGV.e(entry.t, 0, header, 100, 8);

      DGV.e(zeroOctalField(8), 0, header, 108, 8);

      DGV.e(zeroOctalField(8), 0, header, 116, 8);


      // 8589934592 is 8^11, the first value that needs more than 11 octal digits, so larger sizes
      // switch to the base-256 form.
      if (entry.u >= 8589934592L) {
        byte[] size = binaryNumberField(entry.u);
        DGV.e(size, 0, header, 124, 12);
      }
      else {
        DGV.e(octalField(entry.u, 12), 0, header, 124, 12);
      }

      // Divides s by 1000, so writers put milliseconds in s, while readHeader leaves seconds
      // there; e.g. 1500 is stored as 1.
      long modified = entry.s / 1000;
      if (modified >= 8589934592L) {
        byte[] time = binaryNumberField(modified);
        DGV.e(time, 0, header, 136, 12);
      }
      else {
        DGV.e(octalField(modified, 12), 0, header, 136, 12);
      }

      // Type flag: '2' for a symlink, '1' for a hardlink and '5' for a directory; a regular file
      // keeps the zero byte, which the tar format reads as a normal file.
      if (!entry.I.Equals("")) {
        header[156] = (byte)'2';
        byte[] symlink = this.encodeName(entry.I);

        if (symlink.Length > 99) {
          s(103, "SymLink name of file is too long for tar header.");
        }
        DGV.e(symlink, 0, header, 157, symlink.Length);
      }
      else if (!entry.eef.Equals("")) {
        header[156] = (byte)'1';
        byte[] hardlink = this.encodeName(entry.eef);
        if (hardlink.Length > 99) {
          s(103, "HardLink name of file is too long for tar header.");
        }
        DGV.e(hardlink, 0, header, 157, hardlink.Length);
      }
      else if (entry.eeg) header[156] = (byte)'5';


      long checksum = y(header);
      DGV.e(this.checksumField(checksum), 0, header, 148, 8);
      return header;
    }

    public override DGp Ya() {
      return base.V;
    }

    /// <summary>
    /// When set, loadEntries decompresses to a temp tar before reading, YK wraps its output in a
    /// DOp stream, and W and tR are refused.
    /// </summary>
    private bool gzipCompression = false;
    public bool G() {
      return gzipCompression;
    }
    public void J(bool value) {
      if (base.V()) s(125, "Component is busy.");
      gzipCompression = value;
    }

    private bool bzip2Compression = false;

    public bool Q() {
      return bzip2Compression;
    }
    public void W(bool value) {
      if (base.V()) s(125, "Component is busy.");
      bzip2Compression = value;
    }

    /// <summary>
    /// Passed to DVu when bzip2Compression is set; the default is 9, and it can be set through the
    /// BlockSize config.
    /// </summary>
    private int blockSize = 9;

    public int y() {
      return blockSize;
    }
    public void Q(int value) {
      if (base.V()) s(125, "Component is busy.");
      blockSize = value;
    }

    private bool keepOpen = false;

    private bool setFilePermissions = false;
    public bool r() {
      return setFilePermissions;
    }
    /// <summary>
    /// Only false is accepted; true raises Zy 131.
    /// </summary>
    public void B(bool value) {
      if (value) throw new Zy(131, "Tar permissions not supported in .NET.");
      setFilePermissions = value;
    }
    /// <summary>
    /// When non-empty, readHeader passes every parsed name through replaceInvalidChars, which uses
    /// this string as the replacement.
    /// </summary>
    private string invalidCharReplacement = "";
    public string e() {
      return invalidCharReplacement;
    }
    public void i(string value) {
      invalidCharReplacement = value;
    }

    /// <summary>
    /// gzip decompressor, held only while decompressToTempTar runs so that Mq can reach it; een is
    /// the temp tar path.
    /// </summary>
    internal DVt eeu = null;
    internal string een = "";
    /// <summary>
    /// bzip2 decompressor, held the same way as eeu; eet holds a Zy caught in Ib or IS until
    /// decompressToTempTar rethrows it.
    /// </summary>
    internal DVX T = null;
    internal Zy eet = null;

    /// <summary>
    /// Writes one base.V entry to output, which may be null so that only N receives the data. Link
    /// entries get just a zero-size header; all other entries go through the skip checks, then the
    /// header, the data in DVi.ecm chunks, and zero padding up to a 512-byte multiple.
    /// </summary>
    private void writeEntry(int index, DGm output) {
      DDe entry = (DDe)base.V[index];
      string fullPath = entry.y(); //fullPath
      DDy header = new DDy();
      header.k = ((DVi)this).r(entry.r()); //name
      bool insideRoot;
      // Symlink and hardlink entries carry no data, so their size is 0 and their time is taken
      // from DGV.V.
      if (!entry.cu().Equals("") || !entry.L().Equals("")) {
        //linked files have size 0
        header.u = 0;
        header.s = DGV.V();
        header.I = entry.cu();
        header.eef = entry.L();
        byte[] linkHeader = buildHeader(header);
        if (output != null) {
          output.YD(linkHeader);
        }
        if (ecs) {
          N(linkHeader, linkHeader.Length, ecv, ect);
        }
      }
      else {
        // skip starts from Ip's result and is forced to true for a path outside the root, which
        // also reports error 136 through o; B can still change the value.
        bool[] skip = new bool[] { this.Ip(fullPath, index) };
        insideRoot = A(index);
        if (!insideRoot)
        {
          skip[0] = true;
          o("File has relative path outside the root folder.", 136, index, ((DVS)base.V[index]).r(), true);
        }
        B(index, skip);
        if (skip[0]) {
          return;
        }


        DGO file = new DGO(fullPath);
        DGm source = entry.cn();
        
        byte[] permissions = entry.cc();
        if (permissions != null) {
          header.t = permissions;
        }

        // When file.L() is true the entry takes the directory form: size 0 and eeg, which gives
        // type '5', and no data is written after the header.
        if (file.L()) 
        {
          header.u = 0;
          header.P();
          header.eeg = true;
          header.s = file.r();
        }
        else if (source != null) {
          header.u = source.Yp();
          header.s = DGD.MZ(entry.V());
        }
        else {
          header.u = file.V();
          header.s = file.r();
        }

        if (header.s < 0) {
          header.s = 0;
        }


        // Both entry sizes are set to the data length written in the header, and the padding below
        // follows from the same data.
        entry.d(header.u);
        entry.f(header.u);

        // The existence check applies only when no stream was supplied; a missing file raises Zy
        // 111.
        if (source == null && !file.n()) {
          throw new Zy(111, "File not found: " + fullPath);
        }

        byte[] headerBytes = buildHeader(header);
        if (output != null) {
          output.YD(headerBytes);
        }
        // With gzip or bzip2 the raw header is not fed to N here; the compression stream is handed
        // this object in YK when ecs is set.
        if (!gzipCompression && !bzip2Compression && ecs) {
          N(headerBytes, headerBytes.Length, ecv, ect);
        }
        if (file.L()) {
          return;
        }

        byte[] buffer = new byte[DVi.ecm];
        int read = 0;
        if (source == null) {
          source = new DGX(fullPath);
        }
        int padding = 0;
        // Reads until Iv returns -1. Setting Y stops the loop, but the padding for the bytes
        // already written is still emitted.
        while ((read = source.Iv(buffer, 0, DVi.ecm)) != -1) {
          if (Y)
            break;
          ect += read;
          // Without ecs, N still receives the running total ect with no data, so progress is
          // reported.
          if (!ecs) {
            N(null, 0, ecv, ect);
          }
          else if (!gzipCompression && !bzip2Compression) {
            N(buffer, read, ecv, ect);
          }
          if (output != null) {
            output.Iq(buffer, 0, read);
          }
          // Padding is derived from the running total, since 512 - padding is the total modulo 512;
          // it reaches 512 when the data ends exactly on a boundary, and that case is reset to 0
          // below.
          padding = 512 - ((512 - padding) + read) % 512;
          this.V(0); //Fire progress
        }
        source.Yb();
        if (padding == 512) {
          padding = 0;
        }
        byte[] paddingBytes = new byte[padding];
        for (int i = 0; i < padding; i++) {
          paddingBytes[i] = (byte)0;
        }

        if (output != null) {
          output.YD(paddingBytes);
        }

        if (!gzipCompression && !bzip2Compression && ecs) {
          N(paddingBytes, padding, ecv, ect);
        }

        this.L(index);
      }
    }

    /// <summary>
    /// Derives a name for the DOp stream from the archive name without its path: "x.tar.gz" gives
    /// "x.tar", "x.tgz" gives "x.tar", "x.bin" gives "x.bin.temp.tar", and an empty path gives
    /// "temp.tar".
    /// </summary>
    private string tempTarName(string path) {
      if (path.Equals("")) return "temp.tar";
      else {
        path = this.HQ(path);
        if (path.EndsWith(".tar.gz", System.StringComparison.Ordinal)) return ZG.H(path, 0, path.Length - 3);
        else if (path.EndsWith(".tgz", System.StringComparison.Ordinal)) return ZG.H(path, 0, path.Length - 4) + ".tar";
        else return path + ".temp.tar";
      }
    }

    /// <summary>
    /// Deletes the entries whose names match pattern and do not match base.I by copying every other
    /// entry's bytes to a temp file, which then takes the archive's place. Compressed archives are
    /// refused with error 122.
    /// </summary>
    public void tR(string pattern) {
      if (base.V()) s(125, "Component is busy.");
      if (gzipCompression) s(122, ".tar.gz files cannot be deleted from.");

      if (bzip2Compression) s(122, ".bz2 files cannot be deleted from.");



      try {
        Y = false;
        // Yh reloads the entries and closes I, and YR then reopens I, or rewinds a supplied
        // stream, before copying starts at offset 0.
        Yh();
        YR();
        // ecd is still 1 from Yh when YR runs, so YR does not reload; 2 then marks the delete as
        // running.
        ecd = 2;
        DGO tempFile = DGO.Q("ipwz", "tmp");
        DGi tempStream = new DGi(tempFile);

        I.H(0);

        byte[] buffer = new byte[1024];
        // Each entry's byte span is the gap between consecutive data offsets Q, which covers its
        // header, data and padding. The last entry runs to the end of the file, so trailing zero
        // blocks are copied with it; e.g. Q values 512 and 2048 give the first entry 1536 bytes.
        for (int i = 0; i < base.V.Count; i++) {
          long length;
          if (i == (eei.Count - 1))
            length = I.A() - ((DDy)eei[i]).Q + 512;
          else
            length = ((DDy)eei[i + 1]).Q -
            ((DDy)eei[i]).Q;

          string name = ((DDe)base.V[i]).r();
          bool remove = this.x(name, pattern, false) && !this.x(name, base.I, false);
          if (remove) {
            // For a removed entry, the long span is passed to I.e in steps no larger than
            // int.MaxValue.
            long toSkip = length;
            while (toSkip > 0) {
              int step = (int)System.Math.Min(toSkip, (long)int.MaxValue);
              I.e(step);
              toSkip -= step;
            }
          }
          else {
            long remaining = length;
            while (remaining > 0) {
              int chunk = remaining < 1024 ? (int)remaining : 1024;
              I.x(buffer, 0, chunk);
              if (Y)
                break;
              tempStream.Iq(buffer, 0, chunk);
              remaining -= chunk;
              this.V(0); //FireProgress
            }
            // On cancel the temp stream is closed, B is called on the temp file, and Y and ecd are
            // reset; the archive itself has not been changed at this point.
            if (Y) {
              tempStream.Yb();
              tempFile.B();
              Y = false;
              ecd = 1;
              return;
            }
          }
        }
        tempStream.Yb();

        this.k();
        new DGO(ecv).B();
        tempFile.u(new DGO(ecv));
        I = new DkS(ecv, "r");
        ecd = 1;
        Yh();
      }
      catch (System.IO.IOException ex) {
        this.H(ex);
      }
    }

    protected internal override void YN() {
      if (gzipCompression || bzip2Compression) {
        keepOpen = true;
      }
      else if (ecl == null) {
        I.d();
        closedEarly = true;
        archiveTimestamp = new DGO(ecv).r();
      }
    }

    /// <summary>
    /// Records that YN already called I.d, so that the next k only clears this flag instead of
    /// calling I.d a second time.
    /// </summary>
    private bool closedEarly = false;
    /// <summary>
    /// Value saved by YN and compared with the file's current value by YR and needsReload; k sets
    /// it back to 0.
    /// </summary>
    private long archiveTimestamp = 0;

    /// <summary>
    /// Calls I.d unless YN already did so: the first k after YN only clears closedEarly. When
    /// keepOpen is set, I.d is called and keepOpen is cleared.
    /// </summary>
    protected internal void k() {
      if (closedEarly && !keepOpen) closedEarly = false;
      else {
        I.d();
        keepOpen = false;
      }
      archiveTimestamp = 0;
    }
    protected internal override void YR() {
      closedEarly = false;
      if (keepOpen) {


      }
      else if ((!gzipCompression && !bzip2Compression) && ecl != null) {
        I.H(0);
        return;
      }
      else {
        DGO archive = new DGO(((!gzipCompression && !bzip2Compression) ? ecv : een));
        I = new DkS(archive, "r");
        if (ecd != 1) { //Not doing a delete - So check we need to skip
          if (archiveTimestamp != archive.r()) {
            try {
              loadEntries();
            }
            catch (System.IO.IOException ex) {
              I.d();
              throw ex;
            }
          }
        }
      }
    }

    /// <summary>
    /// True when the archive's DGO.r value no longer equals the one saved by YN; it is false while
    /// keepOpen is set.
    /// </summary>
    private bool needsReload() { //Check we need to skip
      if (keepOpen) return false;
      return !(archiveTimestamp == new DGO(ecv).r());
    }

    /// <summary>
    /// Zero bytes written after the last entry; 1024 is two 512-byte blocks, the tar end-of-archive
    /// marker. It can be set through the extranullbytes config.
    /// </summary>
    private int extraNullBytes = 1024;

    public void W(string file, string name) {
      if (base.V()) s(125, "Component is busy.");
      if (gzipCompression) s(121, ".tar.gz files cannot be appended to.");

      if (bzip2Compression) s(121, ".bz2 files cannot be appended to.");



      Y = false;
      try {
        ect = 0;
        ecu = new DGO(file).V();
        // The list is reloaded unless a load just happened (ecd 1) and the file is unchanged; eei
        // is needed below to find the end of the last entry's data.
        if (ecd != 1 || needsReload())
          Yh();
        ecd = 2;
        I = new DkS(ecv, "rw");

        DDy header = new DDy();
        header.k = name;


        DGO source = new DGO(file);
        header.s = source.r();
        if (header.s < 0) header.s = 0;

        if (this.Sr(file)) {
          header.u = 0;
          header.eeg = true;
        }
        else {
          header.u = source.V();
        }

        if (!new DGO(file).n()) throw new Zy(111, "File not found: " + file);

        byte[] headerBytes = buildHeader(header);


        // Scans backwards for the last non-zero byte, then rounds up to the next 512 boundary and
        // truncates there, but not before the end of the last entry's padded data. This drops the
        // end-of-archive zero blocks before the new header is written.
        long end = I.A();
        while (--end >= 0) {
          I.H(end);
          byte value = I.u();
          if (value != 0) {
            break;
          }
        }
        // E.g. a last non-zero byte at 1500 gives (1500+512)/512*512 = 1536, and an all-zero
        // archive leaves end at -1, which gives 0.
        end = (end + 512) / 512 * 512;
        if (eei != null && eei.Count > 0) {
          DDy last = (DDy)eei[eei.Count - 1];
          // Keeps the last entry's data even when its final bytes are zeros: Q 512 and size 100
          // give (512+100+511)/512*512 = 1024.
          long dataEnd = (last.Q + last.u + 511) / 512 * 512;
          if (end < dataEnd) end = dataEnd;
        }
        I.m(end);

        I.H(end);
        I.o(headerBytes);
        if (ecs) N(headerBytes, headerBytes.Length, ecv, ect);
        if (this.Sr(file)) {
          I.o(new byte[extraNullBytes]);
          this.k();
          ecd = 0;
          Yh();
          return; // it was a folder, we already reserved and wrote the header
        }
        DGX input = new DGX(file);
        byte[] buffer = new byte[DVi.ecm];
        int read = 0;
        while ((read = input.Iv(buffer, 0, DVi.ecm)) != -1) {
          if (Y)
            break;
          ect += read;
          if (ecs)
            N(buffer, read, ecv, ect);
          else {
            N(null, 0, ecv, ect);
          }
          I.Q(buffer, 0, read);
          this.V(0); //Fire DoProgress
        }
        input.Yb();

        if (Y) { 
          I.m(end); //cancels and reverts the change
          this.k();
          ecd = 0;

          return; 
        }

        // E.g. size 100 gives 412 padding bytes; size 1024 gives 512, which is reset to 0.
        int padding = (int)(512 - header.u % 512);
        if (padding == 512) padding = 0;

        byte[] paddingBytes = new byte[padding + extraNullBytes];
        for (int i = 0; i < padding + extraNullBytes; i++) paddingBytes[i] = 0;

        I.o(paddingBytes);
        // Only the padding bytes are fed to N, not the trailing extraNullBytes zeros.
        if (ecs) N(paddingBytes, padding, ecv, ect);

        this.k();
        ecd = 0;
        Yh();
      }
      catch (System.IO.IOException ex) {
        this.H(ex);
      }
      finally {
        // ecd returns to 0 even after an exception, unless it is 1.
        if (ecd != 1) ecd = 0;
      }
    }

    /// <summary>
    /// Writes every entry whose ebu flag is set into a new archive: to eck if it is set, else to a
    /// new file at ecv, else to a null target so that only N receives data. gzip or bzip2 wrap the
    /// target, and the wrapper's Q is told whether the target should be closed along with it.
    /// </summary>
    public override void YK() {
      if (base.V()) s(125, "Component is busy.");
      DGm output = null;
      try {
        if (!Yc()) return;
        ecd = 2;
        DGm target;
        if (eck != null) target = eck;
        else target = ecv.Equals("") ? null : new DGi(ecv);
        if (gzipCompression) {
          DOp gzipStream = new DOp(target, ece, (DOQ)(ecs ? this : null));
          output = gzipStream;
          gzipStream.B(this.tempTarName(ecv));
          gzipStream.i(base.f());
          gzipStream.Q(eck == null || ecg);
        }
        else if (bzip2Compression) {
          DVu bzip2Stream = new DVu(target, blockSize, ecs ? this : null);
          output = bzip2Stream;
          bzip2Stream.Q(eck == null || ecg);
        }
        else {
          output = target;
        }
        for (int i = 0; i < base.V.Count; i++) {
          // Once Y is set, the remaining entries are skipped.
          if (ebu[i] && !Y) this.writeEntry(i, output);
        }
        // The end-of-archive zeros go through the compressor when one is used, so they end up
        // inside the compressed data.
        if (extraNullBytes > 0) {
          byte[] nullBytes = new byte[extraNullBytes];
          if (output != null) {
            output.Iq(nullBytes, 0, extraNullBytes);
          }
          if (!gzipCompression && !bzip2Compression && ecs) N(nullBytes, extraNullBytes, ((DVi)this).C(), ect);
        }
        // The output is closed when it is a compression wrapper, when this method opened the
        // target, or when ecg is set; otherwise a caller's eck stream is left open.
        if ((gzipCompression || bzip2Compression || eck == null || ecg) && output != null) output.Yb();
      }
      catch (System.Exception ex) {
        try {
          if ((gzipCompression || bzip2Compression || eck == null || ecg) && output != null) output.Yb();
        }
        catch (System.Exception) { }
        this.H(ex);
      }
      finally {
        ecd = 0;
      }
      // After a cancel, B is called on the DGO for ecv with any error ignored, and then YZ is
      // called.
      if (Y) {
        try {
          new DGO(ecv).B();
        }
        catch (System.Exception) { }
        YZ();
      }
    }

    /// <summary>
    /// Progress callback from DDu during gzip decompression: it forwards position and percent to
    /// ecn and then calls V(0). A Zy from V(0) is kept in eet and rethrown by decompressToTempTar
    /// after the decompressor returns.
    /// </summary>
    public void Ib(long position, int percent) {
      if (ecn != null) ecn.FireProgress(null, "", position, percent);
      try {
        this.V(0);
      }
      catch (Zy ex) {
        eet = ex;
      }
    }

    /// <summary>
    /// Same as Ib, but called by DDL during bzip2 decompression.
    /// </summary>
    public void IS(long position, int percent) {
      if (ecn != null) ecn.FireProgress(null, "", position, percent);
      try {
        this.V(0);
      }
      catch (Zy ex) {
        eet = ex;
      }
    }

    /// <summary>
    /// Creates the temp file in TempPath when that is set, otherwise through DGO.Q, and records it
    /// so that Yb can call B on it at disposal.
    /// </summary>
    private DGO createTempFile(string prefix, string suffix) {
      DGO tempFile = null;
      if (ZG.tI(f())) {
        tempFile = DGO.Q(prefix, suffix);
      } else {
        DGO directory = new DGO(f());
        //Adding dir named by user.
        tempFile = DGO.G(prefix, suffix, directory);
      }
      tempFiles.Add((object)tempFile);
      return tempFile;
    }
    private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();

    protected internal override void YT() {
      base.V.Add((object)new DDe());
    }

    /// <summary>
    /// Decompresses the archive, read from ecl or else the ecv file, into a temp file whose path
    /// becomes een. gzip uses DVt with a DDu sink and bzip2 uses DVX with a DDL sink. The
    /// decompressor is held in eeu or T while it runs so Mq can reach it, and a Zy captured in eet
    /// by the progress callbacks is thrown at the end.
    /// </summary>
    private void decompressToTempTar() {
      //First create a temp file to store the results.
      DGO tempFile = this.createTempFile("tmp", ".tmp");
      een = tempFile.y();

      eet = null;

      DGm input = ecl;
      if (input == null) {
        input = new DGX(ecv);
      }
      if (gzipCompression) {
        DDu gzipEvents = new DDu(this);
        eeu = new DVt(gzipEvents, this);
        eeu.YZ(input);
        eeu.z();
        eeu.e(een);
        eeu.n();
        eeu.Yh("");
        eeu = null; //GC
      }
      else if (bzip2Compression) {
        DDL bzip2Events = new DDL(this);
        T = new DVX(bzip2Events, this);
        T.YZ(input);
        T.u();
        T.x(een);
        T.r();
        T.Yh("");
        T = null; //GC
      }

      if (eet != null) {
        throw eet;
      }
    }

    public string f() {
      return tempPath;
    }

    private string tempPath = "";
    public void tE(string value) {
      tempPath = value;
    }
    /// <summary>
    /// Takes the archive from bytes: both base states are reset, A receives the data, and ecv is
    /// cleared so no file name remains.
    /// </summary>
    public void tt(byte[] data) {
      if (base.V()) s(125, "Component is busy.");
      try {
        base.e();
        ((DVi)this).e();
        A(data);
        ecv = "";
      }
      catch (System.IO.IOException ex) {
        this.H(ex);
      }
    }

    /// <summary>
    /// Forwards Mq to whichever decompressor is currently held.
    /// </summary>
    public override void Mq() {
      base.Mq();
      if (eeu != null) eeu.Mq();
      if (T != null) T.Mq();
    }

    public void tu(int value) {
      symlinkAction = value;
    }
    public int m() {
      return symlinkAction;
    }

    private void loadEntries() {
      long offset = 0;
      string longName = null;
      if (gzipCompression || bzip2Compression) {
        this.decompressToTempTar(); //make temp tar file to read
        if (Y) {
          return;
        }
        I = new DkS(een, "r");
      }
      else {
        I = ecl != null ? new DkS(ecl) : new DkS(ecv, "r");
      }


      eei = new DGp();

      // An empty file yields no entries.
      if (I.A() == 0) {
        offset = -1;
      }

      while (offset != -1) {

        DDy header = null;
        try {
          header = this.readHeader(offset);
        }
        catch (Zy ex) {
          Q(ex.o(), ex.P(), eei.Count, "");
        }

        // A null header, from an empty name or a Zy reported through Q, gets one retry at the next
        // 512-byte block; a second null ends the walk, matching the two zero blocks that end a
        // tar.
        if ((header == null) && ((offset = this.nextHeaderOffset(offset, 0)) != -1)) {
          try {
            header = this.readHeader(offset);
          }
          catch (Zy ex) {
            Q(ex.o(), ex.P(), eei.Count, "");
          }
        }

        if (header == null) {
          break;
        }

        if (header.eeh) {
          longName = header.k;
        }
        else {
          if (!ZG.tI(longName)) {
            header.k = longName;
            longName = null;
          }
          eei.Add((object)header);
        }

        // Moves past this header's data rounded up to 512 bytes; -1 at the end of the file ends
        // the loop.
        offset = this.nextHeaderOffset(offset, header.u);
      }

      base.V.Clear();

      // Header times are in seconds and are multiplied by 1000 for DGD.jO, and each entry's two
      // sizes are both set from the header size.
      for (int i = 0; i < eei.Count; i++) {
        DDy header = (DDy)eei[i];
        base.V.Add((object)new DDe());
        ((DDe)base.V[i]).n(DGD.jO(header.s * 1000L));
        ((DDe)base.V[i]).A(((DVi)this).r(header.k));
        ((DDe)base.V[i]).Q(this.J(header.k));
        ((DDe)base.V[i]).d(header.u);
        ((DDe)base.V[i]).f(((DDe)base.V[i]).k());
        ((DDe)base.V[i]).u(0);
        ((DDe)base.V[i]).gg(header.t); //permissions
        ((DDe)base.V[i]).gw(header.I); //symlink
        ((DDe)base.V[i]).x(header.eef); //hardlink
      }
    }

    /// <summary>
    /// True when the field starts with 0x80 and three zero bytes, the GNU base-256 marker that
    /// binaryNumberField writes.
    /// </summary>
    private bool isBinaryNumber(long position) {
      I.H(position);
      if (I.n() == 128 && //0x80
          (byte)I.n() == 0 &&
          (byte)I.n() == 0 &&
          (byte)I.n() == 0) {
        return true;
      }
      else return false;
    }

    /// <summary>
    /// Reads eight bytes big-endian from position, the number part of a base-256 field; callers
    /// pass the field offset plus 4.
    /// </summary>
    private long readBinaryNumber(long position) {
      I.H(position);

      long value = 0;
      for (int i = 0; i < 8; i++) {
        value <<= 8;
        value |= I.n();
      }
      return value;
    }

    private string decodeName(byte[] data) {
      return ZG.tI(ece)
        ? ZG.u(data)
        : ZG.A(data, ece);
    }

    /// <summary>
    /// Replaces *, \, /, :, ?, ", &lt;, &gt; and | with the replacement string, e.g. "a:b*c" with
    /// "_" gives "a_b_c"; names pass unchanged when no replacement is set.
    /// </summary>
    private string replaceInvalidChars(string name) {
      if (ZG.tI(e())) {
        return name; //Invalid-char replacement symbol is not set.
      }
      else {
        name = name.Replace("*", e());
        string invalidChars = "\\/:?\"<>|";
        for (int i = 0; i < invalidChars.Length; i++) {
          name = name.Replace(invalidChars[i].ToString(), e());
        }
        return name;
      }
    }

    /// <summary>
    /// Parses the header at offset, and sets Q to offset+512, where the entry's data starts. An
    /// empty name returns null, which loadEntries treats as the end of the archive, and the size
    /// and time fields accept either octal or base-256.
    /// </summary>
    private DDy readHeader(long offset) {
      I.H(offset);
      DDy header = new DDy();
      header.Q = offset + 512;
      header.k = this.replaceInvalidChars(this.readNullTerminatedString());
      if (header.k.Equals("")) {
        //End of archive.
        return null;
      }
      else {
        if (this.isBinaryNumber(offset + 124)) {
          header.u = this.readBinaryNumber(offset + 124 + 4);
        }
        else {
          header.u = this.readOctal(offset, 124, 12);
        }

        if (this.isBinaryNumber(offset + 136)) {
          header.s = this.readBinaryNumber(offset + 136 + 4);
        }
        else {
          header.s = this.readOctal(offset, 136, 12);
        }

        header.V = this.readOctal(offset, 148, 8);
        I.H(offset + 156);

        // For types '2' and '1' the link name is read from byte 157 up to the first zero byte; for
        // other types the mode bytes at 100 are read into t.
        byte type = I.u();
        if (type == '2') {
          Zu symlink = new Zu();
          while ((type = I.u()) > 0) {
            symlink.A(type);
          }
          header.I = this.decodeName(symlink.Yb());
        } else if (type == '1') {
          Zu hardlink = new Zu();
          while ((type = I.u()) > 0) {
            hardlink.A(type);
          }
          header.eef = this.decodeName(hardlink.Yb());
        } else {
          // '5' marks a directory, and 'L' marks a GNU long-name header whose data holds the real
          // name of the next entry.
          header.eeg = (type == '5');
          header.eeh = (type == 'L');
          I.H(offset + 100);

          if (I.x(header.t, 0, 8) < 8) throw new Zy(103, "Unable to read Tar headers.");
          if (type == 'L') {
            //GNU extension for long file names in tar files
            if (header.u < 1 || header.u - 1 > I.A() - header.Q || header.u - 1 > int.MaxValue) {
              throw new Zy(103, "Unable to read Tar headers.");
            }
            I.H(header.Q);
            byte[] name = new byte[(int)header.u - 1];	//Entry holds name will be 1 char short.
            int read = I.A(name);
            if (read > 0) {
              header.k = this.decodeName(name);
            }
          }
        }
        return header;
      }
    }

    public override void Yh() {
      Y = false;
      if (base.V()) {
        s(125, "Component is busy.");
      }
      if ((ecl == null && ecv.Equals(""))) {
        s(119, "A valid archive filename must be specified.");
      }
      if (ecl == null && !new DGO(ecv).n()) {
        s(119, "Archive does not exist. Please specify a valid archive filename.");
      }

      try {
        if (I != null)
          this.k();
        ecd = 1;
        Y = false;
        this.loadEntries();
        this.k();
      }
      catch (System.IO.IOException ex) {
        base.V.Clear();
        ((DVi)this).e();
        this.H(ex);
      }
    }

    /// <summary>
    /// Handles this class's config keys: for each key, config.y() true returns the current value as
    /// a string, and false applies the value from config and returns "". Any other key goes to the
    /// base.
    /// </summary>
    protected internal override string Yp(Zb config) {
      if (config.t("setfilepermissions"))
      {
        if (config.y()) return r().ToString();
        else
        {
          B(config.A());
          return "";
        }
      }
      else if (config.t("writetoprogressevent"))
      {
        if (config.y()) return base.m().ToString();
        else
        {
          G(config.A());
          return "";
        }
      }
      else if (config.t("extranullbytes"))
      {
        if (config.y()) return extraNullBytes.ToString();
        else
        {
          extraNullBytes = config.n();
          return "";
        }
      }
      else if (config.t("UseBzip2Compression"))
      {
        if (config.y()) return Q().ToString();
        else
        {
          W(config.A());
          return "";
        }
      }
      else if (config.t("BlockSize"))
      {
        if (config.y()) return y().ToString();
        else
        {
          Q(config.n());
          return "";
        }
      }
      else if (config.t("TempPath"))
      {
        if (config.y())
        {
          return f();
        }
        else
        {
          tE(config.Q());
          return "";
        }
      }
      else if (config.t("SymlinkAction"))
      {
        if (config.y()) return m().ToString();
        else
        {
          this.tu(config.n());
          return "";
        }
      }
      else if (config.t("CompressionLevel"))
      {
        if (config.y())
        {
          return base.f().ToString();
        }
        else
        {
          MO(config.n());
          return "";
        }
      }
      else if (config.t("InvalidCharReplacement"))
      {
        if (config.y())
        {
          return e();
        }
        else
        {
          this.i(config.Q());
          return "";
        }
      }
      else return base.Yp(config);
    }

    private void throwPermissionsNotSupported(int index) {
      throw new Zy(131, "Tar permissions are not supported in .NET.");
    }

    /// <summary>
    /// Extracts entry index. Directories are created under O; symlinks and hardlinks are reported
    /// with errors 134 and 135; regular data is read through a Dbr limited to the entry's Q and
    /// size and passed to C with the time in milliseconds.
    /// </summary>
    protected internal override void YN(int index) {
      DDy header = (DDy)eei[index];
      if (header.eeg) {
        string directory = this.O + ((DDe)base.V[index]).y(); //Directory to create
        DGO folder = new DGO(directory);
        folder.m(); //Making directories if necessary.
        if (!folder.L()) s(113, "Failed to create necessary directories.");
      }
      else if (header.I.Length > 0) {
        o("The current file is a symlink, and extracting symlinked files is not supported on the current platform.",
            134, index, header.k, symlinkAction == 0);
      }
      else if (header.eef.Length > 0) {
        Q("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.",
            135, index, header.k);
      }
      else {
        //read data and write it out
        DGm data = new Dbr(I, header.Q, header.u); //Only need to read this much.

        C(((DDe)base.V[index]).y(), ((DDe)base.V[index]).r(), data, header.s * 1000, index, (DGm)null);
      }

      if (setFilePermissions)
        this.throwPermissionsNotSupported(index); //Throws: not available on the current platform
    }

    protected internal override void MI() {
      if (I != null)
        this.k();
      eei = null;
    }
  }
}
