/*
 * Base class for archive components that writes archive entries to files or streams. It holds the
 * shared settings, a state field that marks the component busy, the input and output streams,
 * progress counters and an abort flag. Sk runs before an operation to check the output target and
 * create its directories. k and its async twin C then copy each entry's data from a source stream
 * in 4096-byte chunks. Progress, overwrite and error notices go through gpw when it is set. Errors
 * pass through e, mm, d and u, where a handler may suppress a failure instead of throwing jiv.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace ipc220B{
   internal abstract class jCR : ac {
  protected internal abstract void mb();

  /// <summary>
  /// The component counts as busy only while A is 2 or 3; setters and mw refuse with error 125 in
  /// that case.
  /// </summary>
  protected internal bool G() {
    return ((this.A == 2) || (this.A == 3));
  }

  public bool O() {
    return gpn;
  }

  /// <summary>
  /// Fields are read and written directly by subclasses, and the string-named settings in t map
  /// onto several of them.
  /// </summary>
  protected internal long o = 0;
  protected internal int A = 0;
  protected internal string gpm = "";
  protected internal bool gpn = false;
  /// <summary>
  /// Default true: read by k and C after an aborted write, and exposed as the DeleteOnAbort
  /// setting.
  /// </summary>
  protected internal bool gpo = true;
  protected internal bool n = true;
  protected internal bool gpp = true;
  /// <summary>
  /// Exposed as WriteToFile; when true and no target stream is given, k and C create the output
  /// file themselves.
  /// </summary>
  protected internal bool J = true;
  protected internal bool gpq = true;
  protected internal jUN gpr = null;
  protected internal jUN gps = null;
  /// <summary>
  /// When true, k and C compare the bytes copied against source.Eu() and report a mismatch as error
  /// 156.
  /// </summary>
  protected internal bool q = false;
  protected internal string gpt = "";
  protected internal bool gpu = false;
  internal jjW gpw = null;
  /// <summary>
  /// Default overwrite answer offered to the overwrite handler in r before it may change it.
  /// </summary>
  protected internal bool S = true;
  /// <summary>
  /// When true, u treats every reported error as ignored, so d never throws.
  /// </summary>
  protected internal bool gpz = false;
  protected internal bool v = false;
  /// <summary>
  /// Level kept within 0..6 by mb(int), default 4.
  /// </summary>
  protected internal int gqa = 4;
  protected internal bool gqb = false;
  /// <summary>
  /// gqc counts bytes processed for the current entry, and gqd is the total used to compute
  /// percentages in L.
  /// </summary>
  protected internal long gqc = 0;
  protected internal long gqd = 0;
  protected internal string gqe = "";
  /// <summary>
  /// Size of the copy buffer in k and C.
  /// </summary>
  protected internal static int gpv = 4096;
  protected internal static char gpx = jiR.Qh();
  /// <summary>
  /// True when the platform separator from jiR.Qh() is '/'.
  /// </summary>
  protected internal static bool gpy = '/' == jCR.gpx;

  public jCR(Object owner) : base(owner) {
    E(0);
  }

  protected internal int B(jiR file, bool isDirectory) {
    return this.Q(file, isDirectory, true);
  }

  /// <summary>
  /// Builds a bitmask from the file's attributes using the same bit values as
  /// System.IO.FileAttributes (ReadOnly 1, Hidden 2, System 4, Directory 16, Archive 32), which is
  /// why r can cast the mask straight back. For example, a hidden read-only directory gives 16|2|1
  /// = 19. When directoryKnown is false, the isDirectory argument is replaced by file.QD().
  /// </summary>
  protected internal int Q(jiR file, bool isDirectory, bool directoryKnown) {
    int attributes = 0;
    if ( !directoryKnown) {
      isDirectory = file.QD();
    }

    if (isDirectory) {
      attributes |= (int)16;
    }

    FileAttributes fileAttributes = new System.IO.FileInfo(file.U()).Attributes;
    if ((fileAttributes & FileAttributes.Hidden) == FileAttributes.Hidden) {
      attributes |= (int)2;
    }


    if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
      attributes |= (int)1;
    }

    if ((fileAttributes & FileAttributes.Archive) == FileAttributes.Archive) {
      attributes |= (int)32;
    }

    if ((fileAttributes & FileAttributes.System) == FileAttributes.System) {
      attributes |= (int)4;
    }

    return attributes;
  }

  protected internal void r(jiR file, int attributes) {
    file.s((FileAttributes)attributes);
  }

  public string p() {
    return gpt;
  }

  /// <summary>
  /// Always throws; BeforeThrow runs first and currently does nothing.
  /// </summary>
  protected internal void e(int code, String message) {
    this.BeforeThrow();
    throw new jiv(code, message);
  }

  /// <summary>
  /// Always throws: an existing jiv is rethrown as is, and any other exception is wrapped in a new
  /// jiv.
  /// </summary>
  protected internal void mm(System.Exception ex) {
    BeforeThrow();
    if (ex is jiv) {
      throw (jiv)ex;
    }
    else {
      throw new jiv(ex);
    }

  }

  protected internal void d(String message, int code, int index, String fileName) {
    this.u(message, code, index, fileName, false);
  }

  /// <summary>
  /// The one-element array lets the error handler in T change the decision. The error starts as
  /// ignored when gpz or ignore is set, and jiv is thrown only if it is still not ignored after the
  /// handler returns.
  /// </summary>
  protected internal void u(String message, int code, int index, String fileName, bool ignore) {
    bool[] ignoreError = new bool[] {this.gpz || ignore} ;
    T(message, code, index, fileName, ignoreError);
    if ( !ignoreError[0]) {
      throw new jiv(code, message);
    }

  }

  private void BeforeThrow() {
  }

  /// <summary>
  /// Replaces the input with an in-memory stream over data after resetting state through W, and
  /// clears the archive name so the bytes rather than a file are used.
  /// </summary>
  protected internal void mw(byte[] data) {
    if (G()) e(125, "Component is busy.");
    W();
    gps = new jUk(data);
    gqe = "";
  }

  public virtual async Task mi(jUN stream) {
    gps = stream;
  }

  public virtual void mS(jUN stream) {
    gps = stream;
  }

  public virtual async Task<jUN> Y() {
    return gps;
  }

  public virtual jUN I() {
    return gps;
  }

  public virtual async Task mo(jUN stream) {
    gpr = stream;
  }

  public virtual void mv(jUN stream) {
    gpr = stream;
  }

  /// <summary>
  /// Lets subclasses release resources through mb; an IOException is swallowed so the state is
  /// always reset to 0.
  /// </summary>
  protected internal void W() {
    if (this.A != 0) {
      try {
        this.mb();
      }
      catch (System.IO.IOException) {
      }

    }

    this.A = 0;
  }

  /// <summary>
  /// On dispose, mb runs unless akq is already set, and every exception is swallowed so base
  /// disposal still happens.
  /// </summary>
  public override void i(bool disposing) {
    if (disposing && !this.akq) {
      try {
        this.mb();
      }
      catch (System.Exception) {
      }

    }

    base.i(disposing);
  }

  public long e() {
    return gqd;
  }

  public int r() {
    return gqa;
  }

  /// <summary>
  /// Clamps the level, for example 9 becomes 6 and -1 becomes 0.
  /// </summary>
  public virtual void mb(int level) {
    gqa = level;
    if (gqa < 0) gqa = 0;
    if (gqa > 6) gqa = 6;
  }

  public void mn(bool value) {
    this.gpz = value;
  }
  public void mq(bool value) {
    if (G()) e(125, "Component is busy.");
    gqb = value;
  }

  public bool U() {
    return gqb;
  }

  protected internal void mD(String encoding) {
    gpm = encoding;
  }

  public virtual void mA(String archive) {
    if (G()) e(125, "Component is busy.");
    gqe = archive;
  }

  public String d() {
    return gqe;
  }

  public virtual async Task mn() {
    gpn = true;
  }

  public virtual void mq() {
    gpn = true;
  }

  /// <summary>
  /// Decides whether fileName[0] may be written. The array serves as an in/out parameter, because
  /// the overwrite handler in x may rename the target. An existing file is overwritten when the
  /// handler changed the name or left the flag true. A read-only target is unlocked when v is set;
  /// otherwise it is refused through d with error 112. When the file will be replaced rather than
  /// appended to, the target is opened and closed once as a write test; a failure reports 112 and
  /// returns false.
  /// </summary>
  internal bool r(String[] fileName, int index, bool append) {
    bool overwrite = false;
    String original = fileName[0];
    jiR file = new jiR(fileName[0]);
    if ( !file.Y()) {
      overwrite = true;
    }
    else {
      bool[] overwriteFlag = new bool[] {this.S} ;
      this.x(fileName, overwriteFlag);
      overwrite = !original.Equals(fileName[0]) || overwriteFlag[0];
    }

    file = new jiR(fileName[0]);
    // Rechecks existence because the handler may have chosen a different path.
    if (file.Y() & overwrite) {
      if ((file.Q() & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
        if (this.v) {
          file.s((file.Q() & ~FileAttributes.ReadOnly));
          file.r();
        }
        else {
          overwrite = false;
          this.d("File " + fileName[0] + " exists and is readonly.", 112, index, fileName[0]);
        }

      }

    }

    if (overwrite && !append) {
      try {
        jUG testFile = new jUG(fileName[0]);
        testFile.EX();
      }
      catch (System.IO.IOException ex) {
        this.d("Unable to write file: " + jiv.Q(ex), 112, index, fileName[0]);
        return false;
      }

    }

    return overwrite;
  }

  /// <summary>
  /// Clears the progress counter and abort flag before an operation. With no archive name there
  /// must be an output stream or streaming (gqb) enabled, otherwise error 119 is raised. With a
  /// name, the overwrite checks in r may rename it, and parent directories are created only when
  /// writing is allowed.
  /// </summary>
  protected internal virtual bool Sk() {
    if (G()) e(125, "Component is busy.");
    gqc = 0;
    gpn = false;
    if (gqe.Equals("")) {
      if (gpr == null) {
        if ( !gqb) {
          e(119, "No output would be produced. Specify an archive or enable streaming.");
        }

      }

      return true;
    }
    else {
      try {
        String[] names = new String[] {gqe} ;
        bool ok = this.r(names, 0, false);
        gqe = names[0];
        if (ok) {
          mg(gqe);
        }

        return ok;
      }
      catch (System.IO.IOException ex) {
        mm(ex);
        return false;
      }

    }

  }

  /// <summary>
  /// Creates the parent directory of path when it is missing, and raises error 113 if that fails; a
  /// path with no directory part does nothing.
  /// </summary>
  protected internal void mg(String path) {
    String directory = mX(path);
    if ((((System.Object)directory) == null) || (directory.Length == 0)) return;
    jiR dir = new jiR(directory);
    if ( !dir.Y()) {
      bool created = CreateDirectories(directory);
      if ( !created) e(113, "Failed to create necessary directories.");
    }

  }

  private bool CreateDirectories(String path) {
    try {
      String fullPath = new jiR(path).U();
      System.IO.Directory.CreateDirectory(Path.GetFullPath(fullPath));
    }
    catch (System.Exception) {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Copies one entry from source to a file or to target. It returns false when there is nowhere to
  /// write: an empty name without streaming, or an overwrite refused by r. Writing to the archive's
  /// own path is rejected by comparing resolved paths.
  /// </summary>
  internal bool k(String fileName, String entryName, jUN source, long modifiedTime, int index, bool append, jUN target) {
    if (fileName.Equals("") && ! gqb) return false;
    jUN output = target;
    if ( !fileName.Equals("") && this.J && target == null) {
      if ( !gqe.Equals("")) if (new jiR(fileName).U().Equals(new jiR(gqe).U())) throw new IOException("Archive may not be overwritten when decompressing.");
      String[] names = new String[] {fileName} ;
      if ( !this.r(names, index, append)) {
        return false;
      }

      fileName = names[0];
      // The output is opened for appending or replacing according to append, as already checked by
      // r.
      output = (jUN)(new jUQ((jUN)(new jUG(fileName, append))));
    }

    try {
      byte[] buffer = new byte[(int)gpv];
      int count;
      int total = 0;
      int expected = 0;
      if (this.q) expected = source.Eu();
      while ((count = source.b(buffer, 0, buffer.Length)) > 0) {
        // After an abort the loop keeps reading to drain the source but writes and reports
        // nothing.
        if (this.gpn) {
          continue;
        }

        // A jQC source supplies its own position through Su() unless mv() asks for counted bytes.
        if ((source is jQC) && (!mv())) gqc = ((jQC)source).Su();
        else gqc += count;
        // Data is passed to the progress event only when streaming is enabled; otherwise only the
        // counters are sent.
        if (gqb) this.L(buffer, count, entryName, gqc);
        else this.L(null, 0, entryName, gqc);
        total += count;
        if (output != null) output.n(buffer, 0, count);
        this.N(0);
      }

      // With no known total, a final 100 percent notice is sent once the loop ends.
      if (gqd == 0) {
        P(calvoTro.akf, entryName, 0, 100);
      }

      if (this.q && total != expected && !this.gpn) {
        bool[] ignore = new bool[] {false} ;
        String message = "Unexpected EOF in archive.";
        this.T(message, 156, index, fileName, ignore);
        if ( !ignore[0]) {
          this.e(156, message);
        }

      }

    }
    catch (System.Exception ex) {
      // Closes only a file this method opened, never a caller's target, then rethrows through mm.
      try {
        if ((output != null) && (target == null)) output.EX();
      }
      catch (System.Exception) {
      }

      mm(ex);
    }

    try {
      // Sources of type jjR or jCX are left open; closing any other source may raise jiv 127,
      // which is reported as a CRC error unless the operation was aborted.
      if ( !(source is jjR) && !(source is jCX)) source.EX();
    }
    catch (jiv ex) {
      try {
        if ((output != null) && (target == null)) output.EX();
      }
      catch (System.Exception) {
      }

      if (ex.Q() == 127) {
        if ( !gpn) d("The CRC checksum is incorrect.", 127, index, fileName);
      }
      else {
        throw ex;
      }

    }

    // After an abort with gpo set, r is called on the written file; otherwise the modified time is
    // applied when gpq is set, and failure is reported as error 128.
    if ( !fileName.Equals("") && this.J && target == null) {
      output.EX();
      if (gpn && gpo) {
        try {
          new jiR(fileName).r();
        }
        catch (System.Exception) {
        }

      }
      else if (this.gpq) {
        try {
          bool dateSet = new jiR(fileName).L(modifiedTime);
          if ( !dateSet) d("Unable to set file date.", 128, index, fileName);
        }
        catch (System.Exception) {
          d("Unable to set file date.", 128, index, fileName);
        }

      }

    }

    return true;
  }

  /// <summary>
  /// Async form of k with the same checks and results. Any exception from the copy loop is held in
  /// failure and handled after the try, closing only a file this method opened.
  /// </summary>
  internal async Task<bool> C(String fileName, String entryName, jUN source, long modifiedTime, int index, bool append, jUN target) {
    if (fileName.Equals("") && ! gqb) return false;
    jUN output = target;
    if ( !fileName.Equals("") && this.J && target == null) {
      if ( !gqe.Equals("")) if (new jiR(fileName).U().Equals(new jiR(gqe).U())) throw new IOException("Archive may not be overwritten when decompressing.");
      String[] names = new String[] {fileName} ;
      if ( !this.r(names, index, append)) {
        return false;
      }

      fileName = names[0];
      output = (jUN)(new jUQ((jUN)(new jUG(fileName, append))));
    }

    System.Exception failure = null;
    try {
      byte[] buffer = new byte[(int)gpv];
      int count;
      int total = 0;
      int expected = 0;
      if (this.q) expected = source.Eu();
      while ((count = await source.G(buffer, 0, buffer.Length)) > 0) {
        if (this.gpn) {
          continue;
        }

        if ((source is jQC) && (!mv())) gqc = ((jQC)source).Su();
        else gqc += count;
        if (gqb) this.L(buffer, count, entryName, gqc);
        else this.L(null, 0, entryName, gqc);
        total += count;
        if (output != null) await output.Fm(buffer, 0, count);
        await base.A(0);
      }

      if (gqd == 0) {
        P(calvoTro.akf, entryName, 0, 100);
      }

      if (this.q && total != expected && !this.gpn) {
        bool[] ignore = new bool[] {false} ;
        String message = "Unexpected EOF in archive.";
        this.T(message, 156, index, fileName, ignore);
        if ( !ignore[0]) {
          this.e(156, message);
        }

      }

    }
    catch (System.Exception ex) {
      failure = ex;
    }

    if (failure != null) {
      try {
        if ((output != null) && (target == null)) output.EX();
      }
      catch (System.Exception) {
      }

      mm(failure);
    }

    try {
      if ( !(source is jjR) && !(source is jCX)) source.EX();
    }
    catch (jiv ex) {
      try {
        if ((output != null) && (target == null)) output.EX();
      }
      catch (System.Exception) {
      }

      if (ex.Q() == 127) {
        if ( !gpn) d("The CRC checksum is incorrect.", 127, index, fileName);
      }
      else {
        throw ex;
      }

    }

    if ( !fileName.Equals("") && this.J && target == null) {
      output.EX();
      if (gpn && gpo) {
        try {
          new jiR(fileName).r();
        }
        catch (System.Exception) {
        }

      }
      else if (this.gpq) {
        try {
          bool dateSet = new jiR(fileName).L(modifiedTime);
          if ( !dateSet) d("Unable to set file date.", 128, index, fileName);
        }
        catch (System.Exception) {
          d("Unable to set file date.", 128, index, fileName);
        }

      }

    }

    return true;
  }

  /// <summary>
  /// Reads a named setting when setting.O() is true, and otherwise stores the new value and returns
  /// an empty string. Names not handled here fall through to the base class.
  /// </summary>
  protected internal override async Task<String> t(jiT setting) {
    if (setting.G("encoding")) {
      if (setting.O()) return gpm;
      mD(setting.M());
      return "";
    }

    if (setting.G("overwritereadonlyfiles")) {
      if (setting.O()) return v.ToString();
      v = setting.I();
      return "";
    }

    if (setting.G("DeleteOnAbort")) {
      if (setting.O()) return gpo.ToString();
      gpo = setting.I();
      return "";
    }

    if (setting.G("CloseStreamAfterCompress")) {
      if (setting.O()) return n.ToString();
      n = setting.I();
      return "";
    }

    if (setting.G("CloseStreamAfterExtract")) {
      if (setting.O()) return gpp.ToString();
      gpp = setting.I();
      return "";
    }

    if (setting.G("WriteToFile")) {
      if (setting.O()) return J.ToString();
      J = setting.I();
      return "";
    }

    if (setting.G("PreserveModifiedTime")) {
      if (setting.O()) return gpq.ToString();
      gpq = setting.I();
      return "";
    }

    if (setting.G("fileHashAlgorithm")) {
      if (setting.O()) return gpt ?? "";
      gpt = setting.Y();
      return "";
    }

    if (setting.G("CheckForFileLocks")) {
      if (setting.O()) return gpu.ToString();
      gpu = setting.I();
      return "";
    }

    return await base.t(setting);
  }

  /// <summary>
  /// Percent is bytesProcessed scaled by gqd, for example 2048 of 8192 gives 25. A partly filled
  /// buffer is copied to exactly length bytes first. A null buffer with length 0 is passed through
  /// unchanged.
  /// </summary>
  public void L(byte[] data, int length, String name, long bytesProcessed) {
    long percent = 0;
    if (gqd != 0) percent = 100 * bytesProcessed / gqd;
    if (length != 0 && length < data.Length) {
      byte[] chunk = new byte[length];
      System.Array.Copy(data, 0, chunk, 0, length);
      this.P(chunk, name, bytesProcessed, (int)percent);
    }
    else this.P(data, name, bytesProcessed, (int)percent);
  }

  protected internal virtual void P(byte[] data, String name, long bytesProcessed, int percent) {
    if (gpw != null) gpw.Fi(data, name, bytesProcessed, percent);
  }

  /// <summary>
  /// These forwarders do nothing when gpw is null, so the array arguments keep their initial
  /// values.
  /// </summary>
  public void x(String[] fileName, bool[] overwrite) {
    if (gpw != null) gpw.tF(fileName, overwrite);
  }

  public void T(String message, int code, int index, String fileName, bool[] ignore) {
    if (gpw != null) gpw.h(message, code, index, fileName, ignore);
  }

  public void s(int index, bool[] result) {
    if (gpw != null) gpw.tt(index, result);
  }

  public void mh(int index) {
    if (gpw != null) gpw.mm(index);
  }

  /// <summary>
  /// Converts '/' to the platform separator.
  /// </summary>
  protected internal String my(String path) {
    return path.Replace('/', gpx);
  }

  /// <summary>
  /// Any part up to and including the last colon is cut off through jiU.Op, then platform
  /// separators become '/'.
  /// </summary>
  protected internal String ml(String path) {
    int colon = path.LastIndexOf(':');
    if ( !(colon == -1)) path = jiU.Op(path, colon + 1);
    return path.Replace(gpx, '/');
  }

  /// <summary>
  /// Gives the directory part of path. A separator at index 0 keeps just that character. No
  /// separator gives "". A separator right after a colon, as in "C:\a" with separator 2, keeps the
  /// separator (end 3). Otherwise, for "dir/f.txt" the range ends at 3, before the separator.
  /// </summary>
  protected internal String mX(String path) {
    int separator = mu(path);
    if (separator == 0) {
      return jiU.d(path, 0, 1);
    }
    else if (separator == -1) {
      return "";
    }
    else if ((separator > 1) && (path[separator - 1] == ':')) {
      return jiU.d(path, 0, separator + 1);
    }
    else {
      return jiU.d(path, 0, separator);
    }

  }

  /// <summary>
  /// Removes the backslash escape before square brackets.
  /// </summary>
  protected internal String mJ(String path) {
    return path.Replace("\\[", "[").Replace("\\]", "]");
  }

  /// <summary>
  /// Gives the part after the last separator, or the whole path when there is none.
  /// </summary>
  protected internal String mC(String path) {
    int separator = mu(path);
    if (separator == -1) {
      return path;
    }
    else {
      return jiU.Op(path, separator + 1);
    }

  }

  /// <summary>
  /// Takes the later of the last '\\' and last '/', for example 3 for "a/b\\c", or -1 if neither
  /// occurs.
  /// </summary>
  protected internal int mu(String path) {
    int backslash = path.LastIndexOf('\\');
    int slash = path.LastIndexOf('/');
    if (backslash > slash) slash = backslash;
    return slash;
  }

  /// <summary>
  /// Subclasses return true to make k and C count copied bytes instead of reading the jQC position.
  /// </summary>
  protected internal virtual bool mv() {
    return false;
  }
}
}
