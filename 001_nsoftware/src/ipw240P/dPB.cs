/*
 * Reads and writes compressed archives. Compression streams a source file or stream through a dkI
 * writer into the archive path mud or the stream mtr. Extraction walks the members of an archive
 * through one lazily opened dkS reader and writes each member under the Q directory. The archive
 * source is chosen in a fixed order: the stream mts, then the file mud, then the in-memory
 * archiveData. The fields headerRead and entryIndex track the current member, and base.Q records
 * the busy state. When compressionMethod is 1, every operation goes to the whole-stream dPN
 * routines instead, and each async method has a synchronous twin that follows the same steps.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Windows.Forms;
using nsoftware.IPWorks;

#pragma warning disable

namespace ipw240P {
  #region Uncompress

  internal sealed class dPB : dPu, dWJ {
    /// <summary>
    /// Zero-based index of the current member. OpenReader resets it, each completed extraction
    /// increments it, and GetExtractName and the trailing-data check in QW read it.
    /// </summary>
    private int entryIndex = 0;

    /// <summary>
    /// Set once Qx or Qv has loaded the current member's header, so a repeated call does not read
    /// the next header. It is cleared after each extraction and whenever a fresh reader is opened.
    /// </summary>
    private bool headerRead = false;

    /// <summary>
    /// Created only by OpenReader, and set back to null by CN and QN so that the next open starts
    /// again from the beginning of the archive.
    /// </summary>
    private dkS reader = null; // uncompress compression stream

    /// <summary>
    /// Extraction directory. When X stores a non-empty value, that value always ends in a
    /// separator, so Q + filePath forms a usable path.
    /// </summary>
    protected internal string Q = "";

    private int compressionMethod = 0;

    private dSy inputStream = null;

    private byte[] archiveData = null;

    private byte[] extraData = Md.bfx;

    /// <summary>
    /// When set, a member whose stored name satisfies dxa.RR is given the name from
    /// GetCompressedName instead.
    /// </summary>
    private bool suggestCompressedName = false;

    private string fileComment = "";

    private string fileName = "";

    private string filePath = "";

    private long fileTime = 0;

    /// <summary>
    /// The owner is kept in mtx only when it is a dWM. mtx is later handed to the dPN routines.
    /// </summary>
    public dPB(object owner, object settings) : base(settings) {
      if (owner is dWM) {
        mtx = (dWM)owner;
      }
    }

    public void yf(byte[] buffer, int offset, int count) {
      this.Mr(buffer, count, mud, mub);
    }

    public string Qp() {
      return filePath;
    }

    /// <summary>
    /// A new source path is refused while base.Q is 2, the state QC and QI hold during compression.
    /// </summary>
    public void P(string path) {
      if (base.Q == 2) k(125, "Component is busy.");
      filePath = t(path);
    }

    /// <summary>
    /// Once a header has been read, the size comes from the reader. Otherwise it is the size of the
    /// file at filePath, or -1 when dxL reports that the file does not exist.
    /// </summary>
    public long QE() {
      if (headerRead && reader != null) {
        return reader.k();
      }
      else {
        dxL file = new dxL(Qp());
        if (file.n()) {
          return file.o();
        }
        return -1; // didn't find a size
      }
    }

    /// <summary>
    /// Sources are tried in the order mts, mud, archiveData. If none of them is set, reader stays
    /// null and callers see QD return false. An IOException closes any partly built reader and is
    /// rethrown wrapped in dxQ.
    /// </summary>
    private void OpenReader() {
      if (reader == null) {
        try {
          if (mts != null) {
            reader = new dkS(mts);
            // prevent auto-close if ownership is not being taken
            reader.R(mtp);
          }
          else if (mud.Length > 0) {
            reader = new dkS(new dST(mud));
          }
          else if (archiveData != null && archiveData.Length > 0) {
            reader = new dkS(new dSk(archiveData));
          }
        }
        catch (IOException ex) {
          try {
            if (reader != null) {
              reader.yD();
            }
          }
          catch (IOException) {
          }
          throw new dxQ(ex);
        }

        // These are reset only when a new reader is created, so repeated calls on an open reader
        // keep the current position.
        entryIndex = 0;
        headerRead = false;
      }
    }

    /// <summary>
    /// Errors from opening are swallowed here, so a missing or unreadable archive just yields
    /// false. QW uses this as its loop condition to decide whether another member remains.
    /// </summary>
    public bool QD() {
      try {
        OpenReader();
      }
      catch (dxQ) {
      }
      return reader != null && !reader.b() ? reader.P() : false;
    }

    /// <summary>
    /// Each setting name is read when config.Dj() holds and written otherwise. FileDecompressedSize
    /// is read-only: a write matches none of these branches and falls through to base.H. Writes
    /// handled here return "".
    /// </summary>
    protected internal override Task<string> H(dxV config) {
      if (config.u("writetoprogressevent")) {
        if (config.Dj()) {
          return Task.FromResult<string>(o().ToString() ?? "");
        }
        else {
          i(config.DB());
        }
      }
      else if (config.u("FileComment")) {
        if (config.Dj()) {
          return Task.FromResult<string>(fileComment);
        }
        else {
          fileComment = config.Dy();
        }
      }
      else if (config.u("FileDecompressedSize") && config.Dj()) {
        return Task.FromResult<string>(QE().ToString() ?? "");
      }
      else if (config.u("SuggestCompressedName")) {
        if (config.Dj()) {
          return Task.FromResult<string>(suggestCompressedName.ToString() ?? "");
        }
        else {
          this.suggestCompressedName = config.DB();
        }
      }
      else {
        return base.H(config);
      }
      return Task.FromResult<string>("");
    }

    /// <summary>
    /// reader is nulled in the finally block even when closing it throws, so the next OpenReader
    /// always builds a fresh reader on the new source.
    /// </summary>
    public override void CN(string value) {
      base.CN(value);
      archiveData = null;
      if (reader != null) {
        try {
          reader.yD();
        }
        catch (IOException ex) {
          throw new dxQ(ex);
        }
        finally {
          reader = null;
        }
      }
    }

    /// <summary>
    /// Example: "out" becomes "out" + dPu.mty, while "out/" is kept as it is. An empty path leaves
    /// Q empty, so files are extracted relative to the current directory.
    /// </summary>
    public void X(string path) {
      this.Q = t(path);
      if (!path.Equals("") && !g(path)) this.Q += dPu.mty.ToString();
    }

    /// <summary>
    /// Only '/' and '\\' count as trailing separators. An empty path returns false.
    /// </summary>
    protected internal bool g(string path) {
      if (path.Length == 0) return false;
      char last = path[path.Length - 1];
      return last == '/' || last == '\\';
    }

    /// <summary>
    /// The stored stream replaces the file at filePath as the input for QC and QI. QH clears it.
    /// </summary>
    public async Task q(dSy stream) {
      inputStream = stream;
    }

    public async Task QC() {
      // Compression method 1 bypasses the busy check, the per-file skip event and the writer
      // below.
      if (compressionMethod == 1) {
        await this.CompressUnix();
        return;
      }

      if (s()) {
        k(125, "Component is busy.");
      }
      dSy output = mtr;
      dkI writer = null;
      dSy input = inputStream;
      try {
        if (EH()) {
          // This refuses to write an archive onto its own source file. With a stream input,
          // sourcePath is "", so the check applies only to file sources.
          if (!mud.Equals("")) {
            string archivePath = new dxL(mud).LW();
            string sourcePath = input == null ? new dxL(filePath).LW() : "";
            if (archivePath.Equals(sourcePath)) {
              k(112, "File cannot be compressed to itself.");
            }
          }

          // A one-element array serves as an out flag. If P sets skip[0], the operation returns
          // before any state changes, and finally still leaves base.Q at 1.
          bool[] skip = new bool[1];
          P(0, skip);
          if (skip[0]) {
            return;
          }

          // muc holds the expected total size: the file length, or yE() of the stream, or 0 when
          // yE() throws.
          if (input == null) {
            muc = new dxL(filePath).o();
          }
          else {
            try {
              muc = input.yE();
            }
            catch (Exception) {
              muc = 0;
            }
          }

          base.Q = 2;

          if (output == null) {
            // Without mtr or mud, output stays null and is handed to the writer as null.
            output = mud.Equals("") ? null : new dSx(mud);
          }

          writer = new dkI(output, mtm, W ? this : null);
          if (input == null) {
            input = new dST(filePath);
          }
          if (fileName.Equals("")) fileName = GetCompressedName();
          writer.X(fileComment);
          writer.k(fileName);
          // The source timestamp is recorded only for file inputs, since a caller-supplied stream
          // has no file to query.
          if (inputStream == null) {
            writer.V(new dxL(filePath).q());
          }
          writer.t(I);
          byte[] buffer = new byte[mtw];
          int read;
          // The loop ends at end of input or as soon as mtn is set. mub accumulates the bytes
          // consumed, and Mr is called only when W is false.
          while ((read = await input.BB(buffer, 0, mtw)) > 0 && !mtn) {
            mub += read;
            if (!W) Mr(null, 0, mud, mub);
            await writer.Bj(buffer, 0, read);
            await jr(0);
          }

          input.yD();
          writer.yD();
          // The output is closed only when this method opened it, or when C requests closing a
          // caller-supplied stream.
          if (mtr == null || C) {
            if (output != null) {
              output.yD();
            }
          }

          // After an interrupted run with mto set, the partial archive file is deleted and mtn is
          // cleared.
          if (mtn && mto) {
            new dxL(mud).c();
            mtn = false;
          }

          base.Q = 1;
          u(0);
          await jr(0);
        }
      }
      catch (Exception ex) {
        try {
          if (input != null) input.yD();
          if (writer != null) writer.yD();
          if (output != null) output.yD();
          if (reader != null) reader.yD();
        }
        catch (Exception) {
        }
        e(ex);
      }
      finally {
        base.Q = 1;
      }
    }

    /// <summary>
    /// Any IOException while opening the archive output is reported as code 112, and one while
    /// opening the input as code 111 naming the file. Errors during the copy become code 150. The
    /// output is closed only when this method opened it or C is set, and the input is always
    /// closed.
    /// </summary>
    private async Task CompressUnix() {
      dSy output = mtr;
      if (output == null) {
        try {
          output = new dSx(mud);
        }
        catch (IOException) {
          throw new dxQ(112, "Unable to write to specified archive file.");
        }
      }
      dSy input = inputStream;
      if (input == null) {
        try {
          input = new dST(filePath);
        }
        catch (IOException) {
          throw new dxQ(111, "File " + filePath + " not found.");
        }
      }
      try {
        try {
          muc = input.yE();
        }
        catch (Exception) {
          muc = 0;
        }
        await dPN.g(input, output, mtx, muc);
      }
      catch (IOException ex) {
        throw new dxQ(150, ex.Message);
      }
      finally {
        try {
          if (output != null && (mtr == null || C)) {
            output.yD();
          }
          if (input != null) {
            input.yD();
          }
        }
        catch (IOException) {
        }
      }
    }

    /// <summary>
    /// Extracts every member in turn: QD checks that one remains, Qx loads its header and QS writes
    /// it out.
    /// </summary>
    public async Task QW() {
      ((Md)this).l();
      if (compressionMethod == 1) {
        await ExtractUnixAsync();
        return;
      }

      OpenReader();
      ((Md)this).l();
      try {
        while (QD()) {
          await Qx();
          await QS();
        }
      }
      catch (dxQ ex) {
        // Example: after one member has been written, entryIndex is 1, so an error with code 102
        // is reported through MG as code 154 and the loop ends. The same error on the first member
        // is rethrown.
        if (entryIndex > 0 && ex.b() == 102) {
          MG("Trailing garbage data detected.", 154, entryIndex, "");
        }
        else {
          throw;
        }
      }

      try {
        // Close errors are ignored here because extraction has already completed. The reader field
        // is not nulled.
        if (reader != null) {
          reader.yD();
        }
      }
      catch (IOException) {
      }
    }

    /// <summary>
    /// Extracts only the current member, reading its header first if needed.
    /// </summary>
    public async Task QS() {
      mtn = false;
      if (s()) {
        k(125, "Component is busy.");
      }
      if (mts == null && mud.Equals("") && (archiveData == null || archiveData.Length == 0)) {
        k(119, "A valid archive stream or filename must be specified.");
      }
      if (compressionMethod == 1) {
        await ExtractUnixAsync();
        return;
      }
      try {
        mub = 0;
        // The total size is taken from the length of mud even when the data comes from mts or
        // archiveData.
        muc = new dxL(mud).o();
        OpenReader();
        await Qx();
        base.Q = 3;

        bool[] skip = new bool[1];
        P(entryIndex, skip);
        if (skip[0]) {
          await SkipAsync(reader, 0);
        }
        else {
          // Q is created as a directory through dxL before the member is written.
          if (!Q.Equals("")) new dxL(Q).LV();
          // Example: Q "out/" and filePath "a.txt" give "out/a.txt". With an empty Q, the member
          // is written to filePath as it stands.
          string path = Q.Length > 0 ? Q + filePath : filePath;
          // When O declines to write the member, its bytes are still drained so the reader moves
          // past it.
          if (!await O(path, fileName, reader, reader.q(), 0, false, null)) {
            await SkipAsync(reader, 0);
          }
        }

        // The reader is advanced only when the run was not interrupted. u receives the index
        // before it is incremented.
        if (!mtn) {
          reader.QW();
          reader.l();
          u(entryIndex++);
          await jr(0);
        }

        base.Q = 1;
        // Clearing the flag makes the next Qx read the following member's header.
        headerRead = false;
      }
      catch (Exception ex) {
        try {
          if (reader != null) reader.yD();
        }
        catch (Exception) {
        }
        e(ex);
      }
      finally {
        base.Q = 0;
      }
    }

    /// <summary>
    /// Synchronous twin of QS. It uses Qv, Skip, S and V where QS awaits Qx, SkipAsync, O and jr.
    /// </summary>
    public void QO() {
      mtn = false;
      if (s()) {
        k(125, "Component is busy.");
      }
      if (mts == null && mud.Equals("") && (archiveData == null || archiveData.Length == 0)) {
        k(119, "A valid archive stream or filename must be specified.");
      }
      if (compressionMethod == 1) {
        ExtractUnix();
      }
      else {
        try {
          mub = 0;
          muc = new dxL(mud).o();
          OpenReader();
          Qv();
          base.Q = 3;

          bool[] skip = new bool[1];
          P(entryIndex, skip);
          if (skip[0]) {
            Skip(reader, 0);
          }
          else {
            if (!Q.Equals("")) new dxL(Q).LV();
            string path = Q.Length > 0 ? Q + filePath : filePath;
            if (!S(path, fileName, reader, reader.q(), 0, false, (dSy)null)) {
              Skip(reader, 0);
            }
          }

          if (!mtn) {
            reader.QW();
            reader.l();
            u(entryIndex++);
            V(0);
          }

          base.Q = 1;
          headerRead = false;
        }
        catch (Exception ex) {
          try {
            if (reader != null) reader.yD();
          }
          catch (Exception) {
          }
          e(ex);
        }
        finally {
          base.Q = 0;
        }
      }
    }

    /// <summary>
    /// Drains the rest of the member until end of data or mtn is set. mub is taken from the
    /// reader's Ex(), so the stream must be a dkS.
    /// </summary>
    private async Task SkipAsync(dSy stream, int index) {
      byte[] buffer = new byte[mtw];
      int read;
      while ((read = await stream.BB(buffer, 0, buffer.Length)) > 0 && !mtn) {
        mub = ((dkS)stream).Ex();
        await jr(0);
      }
    }

    private void Skip(dSy stream, int index) {
      byte[] buffer = new byte[mtw];
      int read;
      while ((read = stream.a(buffer, 0, buffer.Length)) > 0 && !mtn) {
        mub = ((dkS)stream).Ex();
        V(0);
      }
    }

    /// <summary>
    /// Loads the header of the current member into fileComment, fileName and filePath. With method
    /// 1 there is no header, so names are derived from mud instead. For example, "data.Z" gives
    /// "data", "data.bin" gives "data.bin.uncompressed", and an in-memory archive gives
    /// "temp.uncompressed".
    /// </summary>
    public async Task Qx() {
      if (s()) {
        k(125, "Component is busy.");
      }
      if (mts == null && mud.Equals("") && (archiveData == null || archiveData.Length == 0)) {
        k(119, "A valid archive filename must be specified.");
      }

      try {
        if (!headerRead) {
          if (compressionMethod == 1) {
            string name = "";
            if (mud.Equals("")) {
              if (archiveData == null || archiveData.Length == 0) {
                // headerRead stays false here, so a later call checks the sources again.
                return; // nothing to open
              }

              name = "temp.uncompressed";
            }
            else {
              name = kk(mud);
              if (name.EndsWith(".Z", StringComparison.Ordinal)) {
                name = dxa.t(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
              }
              else {
                name += ".uncompressed";
              }
            }
            fileName = name;
            filePath = name;
            headerRead = true;
            return;
          }

          OpenReader();
          // When QD reports no further member, the fields keep their previous values but
          // headerRead is still set.
          if (QD()) {
            reader.R(mtm);
            reader.Y();
            fileComment = reader.n();
            fileName = reader.F();
            if (dxa.RR(fileName) && suggestCompressedName) {
              fileName = GetCompressedName();
            }

            filePath = GetExtractName();
            fileTime = reader.q();
          }

          headerRead = true;
        }
      }
      catch (IOException ex) {
        try {
          if (reader != null) reader.yD();
        }
        catch (IOException) {
        }
        reader = null;
        throw new dxQ(ex);
      }
    }

    /// <summary>
    /// Synchronous twin of Qx with identical logic.
    /// </summary>
    public void Qv() {
      if (s()) {
        k(125, "Component is busy.");
      }
      if (mts == null && mud.Equals("") && (archiveData == null || archiveData.Length == 0)) {
        k(119, "A valid archive filename must be specified.");
      }

      try {
        if (!headerRead) {
          if (compressionMethod == 1) {
            string name = "";
            if (mud.Equals("")) {
              if (archiveData == null || archiveData.Length == 0) {
                return; // nothing to open
              }

              name = "temp.uncompressed";
            }
            else {
              name = kk(mud);
              if (name.EndsWith(".Z", StringComparison.Ordinal)) {
                name = dxa.t(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
              }
              else {
                name += ".uncompressed";
              }
            }
            fileName = name;
            filePath = name;
            headerRead = true;
            return;
          }

          OpenReader();
          if (QD()) {
            reader.R(mtm);
            reader.Y();
            fileComment = reader.n();
            fileName = reader.F();
            if (dxa.RR(fileName) && suggestCompressedName) {
              fileName = GetCompressedName();
            }

            filePath = GetExtractName();
            fileTime = reader.q();
          }

          headerRead = true;
        }
      }
      catch (IOException ex) {
        try {
          if (reader != null) reader.yD();
        }
        catch (IOException) {
        }
        reader = null;
        throw new dxQ(ex);
      }
    }

    /// <summary>
    /// Restores every setting to its initial value. Calling CN first also closes any open reader.
    /// </summary>
    public async Task QH() {
      CN("");
      w(false);
      i(false);
      X("");
      base.X("");
      mtn = false;
      compressionMethod = 0;
      inputStream = null;
      archiveData = null;
      extraData = Md.bfx;
      fileComment = "";
      filePath = "";
      fileName = "";
      fileTime = 0;
      headerRead = false;
    }

    /// <summary>
    /// The name is chosen in this order: filePath, then mud without a trailing ".gz" matched
    /// case-insensitively, then mud + ".zipped". The result is passed through kk. Example:
    /// "logs.GZ" becomes "logs". "x.gz" is only four characters long, so it fails the length test
    /// and becomes "x.gz.zipped".
    /// </summary>
    private string GetCompressedName() {
      string name = mud + ".zipped";
      if (!filePath.Equals("")) name = filePath;
      else if (mud.Length > 4) {
        string lower = mud.ToLower(CultureInfo.InvariantCulture);
        if (lower.EndsWith(".gz", StringComparison.Ordinal)) name = dxa.t(mud, 0, mud.Length - 3);
      }
      return kk(name);
    }

    /// <summary>
    /// Prefers the name stored in the header. Otherwise, for mud "data.gz", entry 0 becomes "data"
    /// and entry 2 becomes "data.2". Any other mud yields mud + "." + index + ".unzipped".
    /// </summary>
    private string GetExtractName() {
      string name = mud + "." + entryIndex.ToString() + ".unzipped";
      if (!fileName.Equals("")) name = fileName;
      else if (mud.Length > 4) {
        string lower = mud.ToLower(CultureInfo.InvariantCulture);
        if (lower.EndsWith(".gz", StringComparison.Ordinal)) name = dxa.t(mud, 0, mud.Length - 3) + (entryIndex > 0 ? "." + entryIndex.ToString() : "");
      }
      name = kk(name);
      return name;
    }

    /// <summary>
    /// If base.Q is not 1, the header step runs first so that filePath is set. A caller-supplied
    /// mts is closed only when mtp allows it. Any IOException while opening the input or the output
    /// is reported as code 119.
    /// </summary>
    private async Task ExtractUnixAsync() {
      if (s()) {
        k(125, "Component is busy.");
      }
      if (mud.Equals("") && (archiveData == null || archiveData.Length == 0)) {
        k(119, "A valid archive filename must be specified.");
      }

      if (base.Q != 1) {
        await Qx();
      }

      dSy input = null;
      dSy output = null;
      bool closeInput = true;
      try {
        if (mts != null) {
          input = mts;
          closeInput = mtp;
        }
        else if (!mud.Equals("")) {
          input = new dST(mud);
        }
        else {
          input = new dSk(archiveData);
        }

        output = new dSx(Q + filePath);
      }
      catch (IOException) {
        throw new dxQ(119, "Archive file " + mud + " was not found.");
      }

      try {
        try {
          muc = input.yE();
        }
        catch (Exception) {
          muc = 0;
        }
        await dPN.i(input, output, mtx, muc);
      }
      catch (IOException ex) {
        throw new dxQ(ex);
      }
      finally {
        try {
          if (closeInput && input != null) {
            input.yD();
          }
          if (output != null) {
            output.yD();
          }
        }
        catch (IOException) {
        }
      }
    }

    /// <summary>
    /// Synchronous twin of ExtractUnixAsync, calling Qv and dPN.h.
    /// </summary>
    private void ExtractUnix() {
      if (s()) {
        k(125, "Component is busy.");
      }
      if (mud.Equals("") && (archiveData == null || archiveData.Length == 0)) {
        k(119, "A valid archive filename must be specified.");
      }

      if (base.Q != 1) {
        Qv();
      }

      dSy input = null;
      dSy output = null;
      bool closeInput = true;
      try {
        if (mts != null) {
          input = mts;
          closeInput = mtp;
        }
        else if (!mud.Equals("")) {
          input = new dST(mud);
        }
        else {
          input = new dSk(archiveData);
        }

        output = new dSx(Q + filePath);
      }
      catch (IOException) {
        throw new dxQ(119, "Archive file " + mud + " was not found.");
      }

      try {
        try {
          muc = input.yE();
        }
        catch (Exception) {
          muc = 0;
        }
        dPN.h(input, output, mtx, muc);
      }
      catch (IOException ex) {
        throw new dxQ(ex);
      }
      finally {
        try {
          if (closeInput && input != null) {
            input.yD();
          }
          if (output != null) {
            output.yD();
          }
        }
        catch (IOException) {
        }
      }
    }

    /// <summary>
    /// Appends a new member to an existing archive file. It is refused for method 1, for in-memory
    /// archives and when no archive path is set.
    /// </summary>
    public async Task QI() {
      if (compressionMethod == 1) {
        throw new dxQ(702, "Append is not supported by the UnixCompress compression method.");
      }
      if (archiveData != null && archiveData.Length != 0) {
        k(121, "Append not supported for in-memory archives.");
      }
      if (mud.Length == 0) {
        k(119, "A valid archive filename must be specified.");
      }
      if (s()) {
        k(125, "Component is busy.");
      }

      bool[] skip = new bool[1];
      P(0, skip);
      if (skip[0]) {
        return;
      }

      dSy output = null;
      dkI writer = null;
      dSy input = inputStream;
      try {
        mub = 0;
        if (!mud.Equals("")) {
          string archivePath = new dxL(mud).LW();
          string sourcePath = input == null ? new dxL(filePath).LW() : "";
          if (archivePath.Equals(sourcePath)) {
            k(112, "File cannot be compressed to itself.");
          }
        }

        if (input == null) {
          muc = new dxL(filePath).o();
        }
        else {
          try {
            muc = input.yE();
          }
          catch (Exception) {
            muc = 0;
          }
        }

        base.Q = 2;

        // The current length is recorded so that an interrupted append can be truncated back to
        // it. -1 means the file did not exist beforehand and is deleted instead.
        long originalLength = new dxL(mud).n() ? new dxL(mud).o() : -1;

        // The second argument to dSx opens the archive so that new data is appended after the
        // existing members.
        output = mud.Equals("") ? null : new dSx(mud, true);
        writer = new dkI(output, mtm, W ? this : null);
        if (input == null) {
          input = new dST(filePath);
        }
        if (fileName.Equals("")) {
          fileName = GetCompressedName();
        }
        writer.X(fileComment);
        writer.k(fileName);
        if (inputStream == null) {
          writer.V(new dxL(filePath).q());
        }
        writer.t(I);
        byte[] buffer = new byte[mtw];
        int read;
        while ((read = await input.BB(buffer, 0, mtw)) > 0 && !mtn) {
          mub += read;
          if (!W) Mr(null, 0, mud, mub);
          await writer.Bj(buffer, 0, read);
          await jr(0);
        }

        input.yD();
        writer.yD();
        output.yD();

        if (mtn && mto) {
          // Only the new member is removed; the members the archive held before are kept.
          if (originalLength < 0) new dxL(mud).c();
          else using (System.IO.FileStream fs = new System.IO.FileStream(mud, System.IO.FileMode.Open)) fs.SetLength(originalLength);
          mtn = false;
        }

        base.Q = 1;
        u(0);
      }
      catch (Exception ex) {
        try {
          if (input != null) input.yD();
          if (writer != null) writer.yD();
          if (output != null) output.yD();
          if (reader != null) reader.yD();
        }
        catch (Exception) {
        }
        e(ex);
      }
      finally {
        base.Q = 1;
      }
    }

    /// <summary>
    /// The reader is nulled even when closing it fails, and the failure is rethrown wrapped in dxQ.
    /// </summary>
    protected internal override void QN() {
      if (reader != null) {
        try {
          reader.yD();
        }
        catch (Exception ex) {
          throw new dxQ(ex);
        }
        finally {
          reader = null;
        }
      }
    }
  }

  #endregion
}
