/*
 * Compresses one file or stream into a bzip2-style archive and decompresses it back, with
 * progress, cancel and overwrite events along the way. Compress reads the source in fixed-size
 * blocks into a dPL writer. Decompress opens a dPg reader over either the caller's stream (mts) or
 * the archive file (mud), then writes the member to a path built by GetOutputPath. The reader in
 * nad is shared state: OpenArchive creates it only when it is null, and QN closes and clears it.
 * base.Q holds a state code: 2 while compressing, 3 while decompressing, 1 once either ends.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace ipw240P {
  internal sealed partial class dPT : dPu, dWJ {
    #region Protected Methods

    /// <summary>
    /// Handles two config keys locally as a get or a set; every other key goes to the base class.
    /// </summary>
    protected internal override async Task<string> H(dxV rxv0) { if (rxv0.u("writetoprogressevent")) {
      if (rxv0.Dj()) return o().ToString()?? ""; else i(rxv0.DB());
      return "";
    }
    if (rxv0.u("MergeExtractedData")) {
      if (rxv0.Dj()) return C.ToString()?? ""; else C = rxv0.DB();
      return "";
    }
    return await CallBaseConfig(rxv0); }
    /// <summary>
    /// Closes the current reader so that the next operation reopens the archive.
    /// </summary>
    public override void CN(string str0) {
    base.CN(str0);
    QN();
    }
    /// <summary>
    /// A new input stream replaces the one the current reader wraps, so that reader is closed.
    /// </summary>
    public override async Task CE(dSy stm) {
    mts = stm;
    QN();
    }
    public override async Task CD(dSy stm) {
    mtr = stm;
    }
    /// <summary>
    /// Clears nad in the finally block, so the reader is dropped even when closing it throws.
    /// </summary>
    protected internal override void QN() {
    if (nad != null) {
      try {
        nad.yD();
      } catch (Exception e) {
        throw new dxQ(e);
      } finally {
        nad = null;
      }
    }
    }
    #endregion Protected Methods

    #region Public Methods

    public async Task b() {
    if (s()) k(125, "Component is busy.");
    mtn = false;
    try {
      await Compress(false);
    } catch (Exception e) {
      throw new dxQ(e);
    }

    }

    /// <summary>
    /// Opens the archive through w before decompressing; base.Q is set to 0 afterwards.
    /// </summary>
    public async Task J() {
    if (s()) k(125, "Component is busy.");
    mtn = false;

    await w();
    await Decompress();
    base.Q = 0;
    }

    public async Task w() {
    if (s()) k(125, "Component is busy.");
    if (mts == null && mud.Equals("")) k(119, "A valid archive filename must be specified.");
    // naa records that the header has been read, so repeated calls skip reopening.
    if (!naa) try {
      OpenArchive();
      try {
        await nad.V();
      } catch (Exception e) {
        throw new dxQ(e);
      }
      naa = true;
    } catch (dxQ e) {
      if (nad != null) {
        // Only a reader opened from the archive file is closed here; a stream supplied by the
        // caller is left open.
        if (mts == null) {
          try {
            nad.yD();
          } catch (Exception e2) {
            throw new dxQ(e2);
          }
        }
        nad = null;
      }
      throw e;
    }

    }

    public void yf(byte[] buf, int off, int len) {
    this.Mr(buf, len, mud, mub);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// mub counts the bytes read so far and muc holds the total source length; both feed progress
    /// reporting.
    /// </summary>
    private async Task Compress(bool append) {
    mub = 0;

    dST repStream = nac;
    dSy resStream = mtr;
    dPL Archive = null;
    long repLen = 0;

    if (repStream != null)
      repLen = repStream.yE();
    try {
      bool[] cancel = new bool[1];
      // The begin event gets a one-element array so the handler can cancel before any file is
      // touched.
      P(0, cancel);
      if (cancel[0])
        return;

      CheckArchivePath(append);

      if (repStream == null) {
        repStream = new dST(f);
        repLen = new dxL(f).o();
      }
      muc = repLen;
      base.Q = 2;

      if (resStream == null) {
        // With no output stream and no archive name, resStream stays null.
        resStream = mud.Equals("") ? null : new dSx(mud, append);
      }

      Archive = new dPL(resStream, W ? this : null, repLen, s);
      byte[] buf = new byte[dPu.mtw];

      int bytesRead;
      // The loop stops at end of input, or once mtn is set between blocks.
      while ((bytesRead = await repStream.BB(buf, 0, dPu.mtw)) > 0 && !mtn) {
        mub += bytesRead;

        if (!W)
          Mr(null, 0, mud, mub);

        await Archive.k(buf, 0, bytesRead);
        await jr(0);
      }
      repStream.yD();
      await Archive.b();
      // A stream the caller supplied through mtr is closed only when base.C is set.
      if (mtr == null || base.C) {
        if (resStream != null) resStream.yD();
      }
      // After an abort with mto set, the partly written archive file is deleted.
      if (mtn && mto) {
        new dxL(mud).c();
        mtn = false;
      }
      u(0);
      await jr(0);

      buf = null;
    } catch (Exception ex) {
      try {
        if (repStream != null) repStream.yD();
        if (resStream != null) resStream.yD();
        if (Archive != null) await Archive.b();
      } catch (Exception) { }
      e(ex);
    } finally {
      base.Q = 1;
    }
    }

    private async Task Decompress() {
    if (mts == null && mud.Equals("")) k(119, "A valid archive stream or filename must be specified.");
    // f is swapped for the output path and restored in finally.
    string tmpDir = f;
    string repFile = GetOutputPath();
    f = repFile;
    try {
      mub = 0;
      OpenArchive();
      muc = nad.X();
      base.Q = 3;

      bool[] overwrite = new bool[1];
      string requested = f;
      P(Q, overwrite);
      // If the event handler changed f, the output path is rebuilt from the new value.
      if (!dxa.sF(f, requested)) repFile = GetOutputPath();

      bool cancel = overwrite[0];

      if (cancel) {
        // A skipped member is still read to the end so the reader stays consistent.
        DrainArchive();
      } else {
        DateTime timestamp = dxI.i(DateTime.Now.Ticks);

        bool writtenToFile = await O(repFile, repFile, nad, timestamp, 0, (Q != 0 && C), null);

        if (!writtenToFile)
          DrainArchive();
      }
      if (!(mtn || cancel)) {
        u(Q);
        await jr(0);
      }

      // Q counts the members processed; GetOutputPath uses it as a numeric prefix.
      Q = Q + 1;
      overwrite = null;
    } catch (Exception ex) {
      try {
        if (nad != null) nad.yD();
        nad = null;
      } catch (Exception) { }
      e(ex);
    } finally {
      f = tmpDir;
      base.Q = 1;
      naa = false;
    }

    }

    private void CheckArchivePath(bool append) {
    if (!mud.Equals("")) {
      string archivePath, sourcePath;
      if (!append) {
        string[] names = new string[1];
        names[0] = mud;
        m(names, 0, false);
        mud = names[0];
      }
      archivePath = new dxL(mud).LW();
      // For a source stream the path is empty, so the self-compression check never matches a path.
      sourcePath = nac == null ? new dxL(f).LW() : "";
      if (archivePath.Equals(sourcePath)) {
        k(112, "File cannot be compressed to itself.");
      }
    }
    }

    private void DrainArchive() {
    if (nad != null) {
      while (nad.yQ() != -1) {
      }
    }
    }

    private void OpenArchive() {
    if (nad == null) {
      try {
        if (mts != null) {
          nad = new dPg(mts, s);
          nad.R(mtp);
        } else if (mud.Length > 0) {
          nad = new dPg(new dST(mud), s);
        }
      } catch (IOException ex) {
        try {
          if (nad != null) nad.yD();
        } catch (Exception) { }
        throw new dxQ(ex);
      }
      // A newly opened reader resets the member counter and the header flag.
      Q = 0;
      naa = false;
    }
    }

    private string GetOutputPath() {
    if (nab.Length == 0 && f.Length == 0) return "";

    string saveWhere = "";

    if (nab.Length > 0) {
      A(nab);
      saveWhere = nab;
    }

    string tmpStr = R(f);

    if (nab.Length == 0 && f.Length > 0)
      saveWhere += f;
    else {
      string fileName = this.kk((tmpStr.Length == 0 && f.Length > 0) ? f : mud);
      // For example, "data.txt.bz2" becomes "data.txt"; the suffix test ignores case.
      if (fileName.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)) fileName = fileName.Substring(0,fileName.Length - 4);

      // When Q is 2 and C is false, "2_" goes before the name, keeping later members apart.
      if ((Q > 0) && !(tmpStr.Length == 0 && f.Length > 0) && !(C))
        saveWhere += Q + "_";
      saveWhere += fileName;
    }

    if (saveWhere.Length == 0)
      saveWhere = "noname";

    return saveWhere;
    }

    //passthrough to base
    private Task<string> CallBaseConfig(dxV rxv0) => base.H(rxv0);

    #endregion Private Methods
  }
}
