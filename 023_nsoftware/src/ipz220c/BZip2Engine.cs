/*
 * Compresses one input file or stream through a yL encoder, and extracts one entry through a ye
 * decoder held in bfv. Extraction runs through m: W creates the decoder and sets bfs, then
 * ExtractDataAsync reuses that decoder, writes or drains its data and clears bfs. Setting a new
 * archive path or stream through g or Ic discards the decoder via Il, so the next open builds a
 * new one. C is reset only when a new decoder is created, so later extractions from the same
 * decoder see a higher index. Y is 2 while compressing, 3 while extracting and 1 afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace ipz220c {
  internal sealed partial class BZip2Engine : Qm, rf {
    /// <summary>
    /// Handles configuration messages sent to the component.
    /// </summary>
    protected internal override async Task<string> p(mp message) {
      // Each handled key works both ways: when vb() is true the current value is returned as text,
      // otherwise vg() is stored and an empty string is returned. Any other key goes to the base
      // handler.
      if (message.f("writetoprogressevent")) {
        if (message.vb()) {
          return f().ToString();
        }
        f(message.vg());
        return "";
      }
      if (message.f("MergeExtractedData")) {
        if (message.vb()) {
          return bft.ToString();
        }
        bft = message.vg();
        return "";
      }
      return await base.p(message);
    }

    /// <summary>
    /// The decoder is dropped after the path changes, so a later open reads the new archive.
    /// </summary>
    public override void g(string path) {
      base.g(path);
      Il();
    }

    public override async Task Ic(CA stream) {
      axd = stream;
      Il();
    }

    public override async Task Ih(CA stream) {
      axc = stream;
    }

    /// <summary>
    /// Compresses the input file or stream into the archive.
    /// </summary>
    public new async Task r() {
      // The check comes before awx is reset, so a rejected call leaves a pending cancel flag as it
      // was.
      if (base.r()) {
        k(125, "Component is busy.");
      }
      awx = false;
      try {
        // False means the archive is overwritten rather than appended, and
        // CheckNotCompressedToItself may rewrite O.
        await CompressDataAsync(false);
      }
      catch (Exception ex) {
        throw new mG(ex);
      }
    }

    /// <summary>
    /// Opens the archive and extracts its contents.
    /// </summary>
    public async Task m() {
      if (base.r()) {
        k(125, "Component is busy.");
      }
      awx = false;
      await W();
      await ExtractDataAsync();
      // Y is set to 0 only after a successful extraction. ExtractDataAsync leaves it at 1 when it
      // finishes.
      Y = 0;
    }

    protected internal override void Il() {
      if (bfv != null) {
        try {
          try {
            bfv.Iq();
          }
          catch (Exception ex) {
            throw new mG(ex);
          }
        }
        finally {
          // Runs even when closing fails, so a broken decoder is never reused.
          bfv = null;
        }
      }
    }

    /// <summary>
    /// Opens the archive for reading.
    /// </summary>
    public async Task W() {
      if (base.r()) {
        k(125, "Component is busy.");
      }
      if (axd == null && O.Equals("")) {
        k(119, "A valid archive filename must be specified.");
      }
      // A second call before extraction is a no-op, because bfs stays true until ExtractDataAsync
      // clears it.
      if (bfs) {
        return;
      }
      try {
        OpenDecoder();
        try {
          await bfv.Q();
        }
        catch (Exception ex) {
          throw new mG(ex);
        }
        bfs = true;
      }
      catch (mG ex) {
        if (bfv != null) {
          // Only a decoder built from the archive file is closed here. A decoder over a
          // caller-supplied stream is just released, which leaves that stream open.
          if (axd == null) {
            try {
              bfv.Iq();
            }
            catch (Exception closeEx) {
              throw new mG(closeEx);
            }
          }
          bfv = null;
        }
        throw ex;
      }
    }

    public void F(byte[] data, int offset, int length) {
      y(data, length, this.O, axl);
    }

    private async Task CompressDataAsync(bool append) {
      axl = 0L;
      CA input = bfu;
      CA output = axc;
      yL encoder = null;
      long size = 0L;
      if (input != null) {
        size = input.IY();
      }
      try {
        try {
          // A one-element array lets w hand back a skip flag. A true value ends compression before
          // any output is created.
          bool[] skip = new bool[1];
          w(0, skip);
          if (skip[0]) {
            return;
          }
          CheckNotCompressedToItself(append);
          if (input == null) {
            input = new Cr(this.i);
            size = new mH(this.i).H();
          }
          axm = size;
          Y = 2;
          // Holds -1 unless the call appends to an existing archive. Appending to a 1000-byte
          // archive records 1000.
          long originalLength = append && File.Exists(this.O) ? new FileInfo(this.O).Length : -1L;
          if (output == null) {
            output = this.O.Equals("") ? null : new Ce(this.O, append);
          }
          encoder = new yL(output, K ? this : null, size, bfw);
          byte[] buffer = new byte[Qm.axg];
          int read;
          // The read happens before awx is tested, so after a cancel the chunk just read is
          // dropped and never encoded.
          while ((read = await input.f(buffer, 0, Qm.axg)) > 0 && !awx) {
            axl = axl + read;
            if (!K) {
              y((byte[])null, 0, this.O, axl);
            }
            await encoder.i(buffer, 0, read);
            await qv(0);
          }
          input.Iq();
          await encoder.e();
          // The output is closed when this method opened it (axc null) or when base.F is set.
          // Otherwise a caller-supplied stream stays open.
          if (axc == null || base.F) {
            if (output != null) output.Iq();
          }
          // A cancelled compression deletes the partial archive file only when the second flag is
          // set, then clears the cancel state. After an append only the appended data is removed.
          if (awx && awy) {
            if (originalLength < 0) new mH(this.O).k();
            else using (FileStream fs = new FileStream(this.O, FileMode.Open)) fs.SetLength(originalLength);
            awx = false;
          }
          bb(0);
          await qv(0);
        }
        catch (Exception ex) {
          // Cleanup errors are swallowed so the original exception is what reaches m(ex).
          try {
            if (input != null) {
              input.Iq();
            }
            if (output != null) {
              output.Iq();
            }
            if (encoder != null) {
              await encoder.e();
            }
          }
          catch (Exception) {
          }
          m(ex);
        }
      }
      finally {
        Y = 1;
      }
    }

    private async Task ExtractDataAsync() {
      if (axd == null && this.O.Equals("")) {
        k(119, "A valid archive stream or filename must be specified.");
      }
      string originalName = this.i;
      string outputName = GetOutputFileName();
      // i temporarily holds the output name so w can see and change it. The finally block restores
      // the caller's value.
      this.i = outputName;
      try {
        try {
          axl = 0L;
          OpenDecoder();
          axm = bfv.H();
          Y = 3;
          bool[] skip = new bool[1];
          string requestedName = this.i;
          w(this.C, skip);
          // If w renamed the entry, the output name is rebuilt from the new i.
          if (!mb.u(this.i, requestedName)) outputName = GetOutputFileName();
          bool skipped = skip[0];
          if (skipped) {
            SkipRemainingData();
          }
          else {
            var modified = mC.P(DateTime.Now.Ticks);
            // The merge flag is passed as true only when bft is set and this is not entry 0.
            bool extracted = await Q(outputName, outputName, bfv, modified, 0, this.C != 0 && bft, (CA)null);
            if (!extracted) {
              SkipRemainingData();
            }
          }
          // bb is not reached for cancelled or skipped entries. C still advances in every
          // non-failing case.
          if (!awx && !skipped) {
            bb(this.C);
            await qv(0);
          }
          this.C = this.C + 1;
        }
        catch (Exception ex) {
          try {
            if (bfv != null) bfv.Iq();
            bfv = null;
          }
          catch (Exception) {
          }
          m(ex);
        }
      }
      finally {
        this.i = originalName;
        Y = 1;
        bfs = false;
      }
    }

    private void CheckNotCompressedToItself(bool append) {
      if (!this.O.Equals("")) {
        string archiveFullName, sourceFullName;
        if (!append) {
          string[] names = new string[1];
          names[0] = this.O;
          // The name is passed in a one-element array so Q can replace it before the comparison.
          Q(names, 0, false);
          this.O = names[0];
        }
        archiveFullName = new mH(this.O).e();
        // A stream source gets an empty name, which fails the comparison whenever O is non-empty,
        // so only file sources are checked.
        sourceFullName = bfu == null ? new mH(this.i).e() : "";
        if (archiveFullName.Equals(sourceFullName)) {
          k(112, "File cannot be compressed to itself.");
        }
      }
    }

    private void SkipRemainingData() {
      if (bfv != null) {
        while (true) {
          // Reads until Iv returns -1, so the decoder is left at the end of its data.
          if (bfv.Iv() == -1) {
            break;
          }
        }
      }
    }

    private void OpenDecoder() {
      if (bfv == null) {
        try {
          // A supplied stream takes precedence over O. With neither set, bfv stays null but C and
          // bfs are still reset.
          if (axd != null) {
            bfv = new ye(axd, bfw);
            bfv.i(awz);
          }
          else if (this.O.Length > 0) {
            bfv = new ye(new Cr(this.O), bfw);
          }
        }
        catch (IOException ex) {
          try {
            if (bfv != null) {
              bfv.Iq();
            }
          }
          catch (Exception) {
          }
          throw new mG(ex);
        }
        this.C = 0;
        bfs = false;
      }
    }

    private string GetOutputFileName() {
      // Returns an empty string here rather than the "noname" fallback below.
      if (Q.Length == 0 && this.i.Length == 0) {
        return "";
      }
      string result = "";
      if (Q.Length > 0) {
        z(Q);
        result = Q;
      }
      string directory = this.br(this.i);
      if (Q.Length == 0 && this.i.Length > 0) {
        result += this.i;
      }
      else {
        bool useFileName = directory.Length == 0 && this.i.Length > 0;
        string name = this.by(useFileName ? this.i : this.O);
        // The suffix test ignores case, so "Data.BZ2" matches. The length minus four, the suffix
        // size, is passed to mb.e.
        if (name.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)) {
          name = mb.e(name, 0, name.Length - 4);
        }
        // With C = 2 and bft false, "2_" is added in front of the name.
        if (this.C > 0 && !useFileName && !bft) {
          result = string.Concat(result, this.C.ToString(), "_");
        }
        result += name;
      }
      if (result.Length == 0) result = "noname";
      return result;
    }
  }
}
