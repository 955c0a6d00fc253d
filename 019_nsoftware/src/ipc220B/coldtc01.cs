/*
 * Provides a shared base for archive decompressors, two decompressors built on it, and an
 * in-memory buffer with a helper that feeds compressed chunks to a decompressor. QQT holds the
 * shared state: archive file name or stream, output stream, busy state m, abort flag P, and
 * options changed through wX settings. It sends every event to the target object mlu. A
 * decompressor first opens its input (OpenInput), then reads the header (j or V), then extracts
 * through QQT.i. QQT.i prepares the output file with O(string[], ...), copies data in mlt-sized
 * blocks while reporting progress, checks size and CRC, and finally handles the abort case or sets
 * the file time. Setting a new archive name or stream closes the current input, so the next call
 * reopens it from the new source.
 */
using System;
using System.IO;
namespace ipc220B {
/// <summary>
/// Base class for the components.
/// </summary>
internal abstract class QQT : jGT {
  /// <summary>
  /// A counts nothing in this file; m is the state checked by T(), where 2 and 3 mean busy, 1 is
  /// set after an extraction and 0 by a() and at the end of QQv.M.
  /// </summary>
  protected internal long A = 0;
  protected internal int m = 0;
  protected internal string mlp = "";
  /// <summary>
  /// Abort flag: DS() sets it, qR and the extract methods clear it, and the copy loops in i and
  /// DrainEntry check it.
  /// </summary>
  protected internal bool P = false;
  /// <summary>
  /// Set by the DeleteOnAbort setting; i() uses it to choose what happens to an aborted output
  /// file.
  /// </summary>
  protected internal bool o = true;
  protected internal bool b = true;
  /// <summary>
  /// Set by the CloseStreamAfterExtract setting and passed to the input wrappers, so their closing
  /// follows it.
  /// </summary>
  protected internal bool u = true;
  /// <summary>
  /// Set by the WriteToFile setting; when false, i() opens no output file and only reports
  /// progress.
  /// </summary>
  protected internal bool k = true;
  /// <summary>
  /// Set by the PreserveModifiedTime setting; when true, i() stamps the extracted file with the
  /// entry time.
  /// </summary>
  protected internal bool F = true;
  /// <summary>
  /// Output stream set through p(QEE); qR accepts it instead of an archive file name.
  /// </summary>
  protected internal QEE L = null;
  /// <summary>
  /// Archive stream; the extract code prefers it over the file name in mlz.
  /// </summary>
  protected internal QEE mlq = null;
  /// <summary>
  /// When true, i() compares the bytes copied with input.vg() and reports error 156 if they differ.
  /// </summary>
  protected internal bool mlr = false;
  protected internal string mls = "";
  protected internal bool t = false;
  internal QTj mlu = null;
  /// <summary>
  /// Default answer handed to the overwrite event when the output file already exists.
  /// </summary>
  protected internal bool mlw = true;
  /// <summary>
  /// Default for the ignore flag in B(): when true, reported errors do not throw unless the handler
  /// clears the flag.
  /// </summary>
  protected internal bool g = false;
  /// <summary>
  /// Set by overwritereadonlyfiles; lets O(string[], ...) clear the read-only attribute instead of
  /// reporting error 112.
  /// </summary>
  protected internal bool c = false;
  /// <summary>
  /// Level, kept in the range 0 to 6 by M().
  /// </summary>
  protected internal int X = 4;
  /// <summary>
  /// When true, each copied block is passed to the progress event, and extraction with no file name
  /// still produces output.
  /// </summary>
  protected internal bool J = false;
  /// <summary>
  /// Running byte position used for progress percentages.
  /// </summary>
  protected internal long mlx = 0;
  /// <summary>
  /// Total size used as the divisor for progress; 0 means unknown, so no percentage is computed.
  /// </summary>
  protected internal long mly = 0;
  /// <summary>
  /// Archive file name; an empty value means the stream or bytes source is used instead.
  /// </summary>
  protected internal string mlz = "";

  public QQT(object owner) : base(owner) {

    wR(0);
  }

  protected internal abstract void Di();

  /// <summary>Whether an operation is running.</summary>
  protected internal bool T() {
    // States 0 and 1 are idle; an extraction sets 3 while the data is copied.
    return m == 2 || m == 3;
  }


  /// <summary>The intended blocksize of reads/writes, in bytes.</summary>
  protected internal static int mlt = 4096;


  /// <summary>Builds the attribute flags of a file.</summary>
  protected internal int a(Qkf file, bool isDirectory) {
    // Passes known = true, so isDirectory is trusted and the file is not queried for it.
    return G(file, isDirectory, true);
  }

  /// <summary>Builds the attribute flags of a file.</summary>
  protected internal int G(Qkf file, bool isDirectory, bool known) {
    // Each bit equals the System.IO.FileAttributes value of the same meaning: 16 directory, 2
    // hidden, 1 read-only, 32 archive, 4 system. For example, a hidden read-only file gives 3.
    int flags = (int)0;
    if (!known) isDirectory = file.On();
    if (isDirectory) flags |= (int)16;    
    System.IO.FileAttributes attributes = new System.IO.FileInfo(file.x()).Attributes;
    if ((attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) flags |= (int)2;
    if ((attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly) flags |= (int)1;
    if ((attributes & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive) flags |= (int)32;
    if ((attributes & System.IO.FileAttributes.System) == System.IO.FileAttributes.System) flags |= (int)4;
    return flags;
  }


  protected internal void d(int code, string message) {
    BeforeThrow();
    throw new jAv(code, message);
  }

  /// <summary>
  /// A jAv is rethrown unchanged so its code is kept; any other exception is wrapped.
  /// </summary>
  protected internal void G(Exception ex) {
    BeforeThrow();
    if (ex is jAv) throw (jAv)ex;
    throw new jAv(ex);
  }

/// <summary>Reports an error to the target and throws unless it is ignored.</summary>
  protected internal void r(string message, int code, int index, string fileName) {
    B(message, code, index, fileName, false);
  }

  /// <summary>
  /// The flag is passed in a one-element array so the error handler can change it. For example,
  /// with g false and ignore false, the call throws unless the handler sets ignored[0] to true.
  /// </summary>
  protected internal void B(string message, int code, int index, string fileName, bool ignore) {
    bool[] ignored = new bool[] {g || ignore};
    r(message, code, index, fileName, ignored);
    if (!ignored[0]) throw new jAv(code, message);
  }

  private void BeforeThrow() {
  }



/// <summary>Uses the given bytes as the archive.</summary>
  protected internal void O(byte[] data) {
    // Any open input is closed first. The file name is then cleared so the extract code reads from
    // the new byte stream.
    if (T()) d(125, "Component is busy.");
    a();
    mlq = new QEG(data);
    mlz = "";
  }


/// <summary>Sets the archive stream.</summary>
  public virtual void qt(QEE stream) {
    mlq = stream;
  }

/// <summary>Gets the archive stream.</summary>
  public virtual QEE s() {
   return mlq;
  }

/// <summary>Sets the output stream.</summary>
  public virtual void p(QEE stream) {
    L = stream;
  }




/// <summary>Closes the instance.</summary>
  protected internal void a() {
    // Di runs only when the state is not 0, and an IOException from it is swallowed, so the state
    // is always reset to 0.
    if (m != 0) {
      try {
        this.Di();
      } catch (System.IO.IOException) {}
    }
    m = 0;
  }


/// <summary>Disposes the component.</summary>
  public override void wh(bool disposing) {
    // Exceptions from Di are swallowed so that base disposal still runs.
    if (disposing && !kvu) {
      try {
        this.Di();
      } catch (Exception) {}
    }

    base.wh(disposing);
  }


/// <summary>Gets the level.</summary>
  public int O() {
    return X;
  }


/// <summary>Sets the level, limited to 0 to 6.</summary>
  public virtual void M(int level) {
    // Out-of-range values are clamped: 9 becomes 6 and -1 becomes 0.
    X = level;
    if (X < 0) X = 0;
    if (X > 6) X = 6;
  }

/// <summary>Sets whether reported errors are ignored by default.</summary>
  public void Y(bool value) {
    g = value;
  }

/// <summary>Sets whether the extracted data is passed to the progress event.</summary>
  public void I(bool value) {
    // Cannot change while busy, because i() reads J on every block.
    if (T()) d(125, "Component is busy.");
    J = value;
  }

/// <summary>Gets whether the extracted data is passed to the progress event.</summary>
  public bool K() {
    return J;
  }

/// <summary>Sets the encoding.</summary>
  protected internal void W(string encoding) {
    mlp = encoding;
  }

/// <summary>Assigns a filename to read as archive for decompression.</summary>
  public virtual void qA(string fileName) {
    if (T()) d(125, "Component is busy.");
    mlz = fileName;
  }

/// <summary>Gets the filename of the archive.</summary>
  public string x() {
    return mlz;
  }

/// <summary>Sets flag to abort compression or extraction.</summary>
  public virtual void DS() {
    P = true;
  }

  /// <summary>
  /// Decides whether the file in fileName[0] may be written. The name is passed in an array so the
  /// overwrite event can rename it. A file that does not exist is always written. For an existing
  /// file, the event gets mlw as its default, and a changed name counts as a write even if
  /// overwrite stays false. Returns false when the target is refused or cannot be opened.
  /// </summary>
  internal bool O(string[] fileName, int index, bool append) {
    bool write = false;
    string original = fileName[0];
    Qkf file = new Qkf(fileName[0]);
    if (!file.Y()) write = true;
    else {
      bool[] overwrite;
      {
        overwrite = new bool[1];
        overwrite[0] = mlw;
        x(fileName, overwrite);
      }

      // Renaming means a different file will be written, so overwrite does not matter in that
      // case.
      write = !original.Equals(fileName[0]) || overwrite[0];
    }

    // A new Qkf is built because the event may have changed the name.
    file = new Qkf(fileName[0]);
    if (file.Y() && write) {
      if ((file.G() & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly) {
        // With c set, the read-only attribute is cleared; otherwise error 112 is reported, which
        // throws unless it is ignored.
        if (c) {
          file.O(file.G() & ~System.IO.FileAttributes.ReadOnly);
          file.I();
        }

        else {
          write = false;
          r("File " + fileName[0] + " exists and is readonly.", 112, index, fileName[0]);
        }

      }

    } 

    // When not appending, the file is opened with QEX and closed at once. An IOException here is
    // reported as error 112 and makes the method return false.
    if (write && !append) {
        try {
          new QEX(fileName[0]).vP();
        } catch (System.IO.IOException ex) {
          r("Unable to write file: " + jAv.d(ex), 112, index, fileName[0]);
          return false;
        }

    }

    return write;
  }



  /// <summary>
  /// Prepares an operation that writes to mlz. Progress and the abort flag are reset first. With no
  /// file name, an output stream or progress streaming (J) is required, otherwise error 119 is
  /// raised. Otherwise mlz takes any name chosen in the overwrite event, and its directories are
  /// created.
  /// </summary>
  protected internal virtual bool qR() {
    if (T()) d(125, "Component is busy.");
    mlx = 0;
    P = false;
    if (mlz.Equals("")) {
      if (L == null) {
        if (!J) d(119, "No output would be produced. Specify an archive or enable streaming.");
      }

      return true;
    }

    try {
      string[] fileName = new string[1];
      fileName[0] = mlz;
      bool writable;
      writable = O(fileName, 0, false);
      mlz = fileName[0];
      if (writable) e(mlz);
      return writable;
    } catch (System.IO.IOException ex) {
      G(ex);
      return false;
    }

  }


/// <summary>Takes a filename and creates the directory structure if need be.</summary>
  protected internal void e(string fileName) {
    // An empty directory means a bare file name, so there is nothing to create.
    string directory = OG(fileName);
    if (directory == null || directory.Length == 0) return;
    Qkf folder = new Qkf(directory);
    if (!folder.Y()) {
      bool created = false;
      created = CreateDirectories(directory);
      if (!created) d(113, "Failed to create necessary directories.");
    }

  }

  private bool CreateDirectories(string directory) {
    try {
      string path = new Qkf(directory).x();
      // The full path is created in one call; any exception makes the caller raise error 113.
      System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(path));
    } catch (Exception) {
      return false;
    }

    return true;
  }


/// <summary>Decompresses the specified stream to a file or a given stream.</summary>
  internal bool i(string fileName, string entryName, QEE input, long fileTime, int index, bool append, QEE target) {
    // With no file name and no progress streaming, the data would go nowhere.
    if (fileName.Equals("") && !J) return false;    
    QEE output = target;
    if (!fileName.Equals("") && k && target == null) {
      // Paths are compared after Qkf.x, so two spellings of the same file still match.
      if (!mlz.Equals("")) //we may not overwrite the archive we are decompressing from
        if (new Qkf(fileName).x().Equals(new Qkf(mlz).x()))
          throw new System.IO.IOException("Archive may not be overwritten when decompressing.");
      string[] names = new string[1];
      names[0] = fileName;
      if (!O(names, index, append)) return false;
      fileName = names[0];

      // Append mode keeps the earlier data, as QQQ does when it merges later streams into one
      // file.
      output = new QEH(((QEE) new QEX(fileName, append)));
    }

    try {
      byte[] buffer = new byte[mlt];
      int read;
      int total = 0;
      int expected = 0;
      if (mlr) expected = input.vg();
      while ((read = input.Fl(buffer, 0, buffer.Length)) > 0) {
        // Once aborted, the loop still reads to the end of the input but discards the data.
        if (P) {
          continue;
        }

        // A QTi input reports its own position through qC unless DE() is true; otherwise the read
        // counts are summed.
        if (input is QTi && !this.DE()) mlx = ((QTi)input).qC();
        else mlx += read;
        if (J) this.p(buffer, read, entryName, mlx);
        else this.p(null, 0, entryName, mlx);
        total += read;
        if (output != null) output.Fk(buffer, 0, read);
        wk(0);
      }

      // With an unknown total, one 100% event with empty data marks the end.
      if (mly == 0) Fy(jAQ.A, entryName, 0, 100);
      if (mlr && total != expected && !P) {
        bool[] ignored;
        {
          string message;
          message = "Unexpected EOF in archive.";
          ignored = new bool[1];
          r(message, 156, index, fileName, ignored);
        }

        if (!ignored[0]) d(156, "Unexpected EOF in archive.");
      }

    } catch (Exception ex) {
      // Only an output opened here is closed, because a target stream belongs to the caller.
      try {
        if (output != null && target == null) output.vP();
      } catch (System.Exception) {}

      G(ex);
    }


    try {
      // QQz and QQC inputs are left open for their decompressor to handle. Closing any other input
      // can raise jAv code 127, which is reported as a CRC error unless aborted; other codes are
      // rethrown.
      if (!(input is QQz) && !(input is QQC)) input.vP();
    } catch (jAv ex) {
      try {
        if (output != null && target == null) output.vP();
      } catch (System.Exception) {}

      if (ex.W() == 127) {
        if (!P) r("The CRC checksum is incorrect.", 127, index, fileName);
      }

      else throw ex;
    }


    // output is not null here, because the same condition opened it above.
    if (!fileName.Equals("") && k && target == null) {
      output.vP();
      // When aborted with DeleteOnAbort on, the file is passed to Qkf.I and no date is set.
      if (P && o) {
        try {
          new Qkf(fileName).I();
        } catch (System.Exception) {}
      }

      else if (F) {
        try {
          bool dateSet;
          dateSet = new Qkf(fileName).p(fileTime);
          // A false result and an exception both report error 128, which throws unless it is
          // ignored.
          if (!dateSet) r("Unable to set file date.", 128, index, fileName);
        } catch (System.Exception) {
          r("Unable to set file date.", 128, index, fileName);
        }
      }

    }

    return true;
  }


  /// <summary>
  /// Each branch returns the current value as text when setting.H() is true, and stores the new
  /// value otherwise. Booleans turn into "True" or "False". Unknown names go to the base class, and
  /// a successful set returns "".
  /// </summary>
  protected internal override string wX(jAT setting) {
    if (setting.B("encoding")) {
      if (setting.H()) return mlp;
      W(setting.N());
    }
    else if (setting.B("overwritereadonlyfiles")) {
      if (setting.H()) return c + "";
      c = setting.Y();
    }
    else if (setting.B("DeleteOnAbort")) {
      if (setting.H()) return o + "";
      o = setting.Y();
    }
    else if (setting.B("CloseStreamAfterCompress")) {
      if (setting.H()) return b + "";
      b = setting.Y();
    }
    else if (setting.B("CloseStreamAfterExtract")) {
      if (setting.H()) return u + "";
      u = setting.Y();
    }
    else if (setting.B("WriteToFile")) {
      if (setting.H()) return k + "";
      k = setting.Y();
    }
    else if (setting.B("PreserveModifiedTime")) {
      if (setting.H()) return F + "";
      F = setting.Y();
    }
    else if (setting.B("fileHashAlgorithm")) {
      if (setting.H()) return mls ?? "";
      mls = setting.O();
    }
    else if (setting.B("CheckForFileLocks")) {
      if (setting.H()) return t + "";
      t = setting.Y();
    }
    else return base.wX(setting);
    return "";

  }


  /// <summary>
  /// For example, position 2048 with mly 8192 gives 25%. A short block is copied so listeners see
  /// exactly length bytes. The length != 0 test also keeps data.Length from being read when data is
  /// null.
  /// </summary>
  public void p(byte[] data, int length, string fileName, long position) {
    long percent = 0;
    if (mly != 0) percent = 100 * position / mly;
    if (length != 0 && length < data.Length) {
      byte[] part = new byte[length];
      Qko.W(data, 0, part, 0, length);
      Fy(part, fileName, position, (int)percent);
    }

    else Fy(data, fileName, position, (int)percent);
  }

  /// <summary>
  /// The event calls below do nothing when no target is set, so the array arguments keep their
  /// defaults.
  /// </summary>
  protected internal virtual void Fy(byte[] data, string fileName, long position, int percent) {
    if (mlu != null) mlu.Fl(data, fileName, position, percent);
  }

  public void x(string[] fileName, bool[] overwrite) {
    if (mlu != null) mlu.Eo(fileName, overwrite);
  }

  public void r(string message, int code, int index, string fileName, bool[] ignore) {
    if (mlu != null) mlu.FS(message, code, index, fileName, ignore);
  }

  public void K(int index, bool[] skip) {
    if (mlu != null) mlu.Ev(index, skip);
  }

  public void U(int index) {
    if (mlu != null) mlu.qE(index);
  }


/// <summary>Replaces forward slashes with the separator of the system.</summary>
  protected internal string d(string path) {
    return path.Replace('/', q);
  }

/// <summary>Strips anything up to the last ':' and uses forward slashes.</summary>
  protected internal string x(string path) {
    int colon = path.LastIndexOf(':');
    if (!(colon == -1)) path = jAU.QC(path, colon + 1);
    return path.Replace(q, '/');
  }


/// <summary>Returns the directory portion of the specified file.</summary>
  protected internal string OG(string path) {
    // Three cases are handled apart: a slash at index 0 keeps only the first character; no slash
    // gives ""; and a slash right after ':' at index 2 or later, as in "C:\f", keeps the slash.
    int slash = Op(path);
    if (slash == 0) return jAU.U(path, 0, 1);
    else if (slash == -1) return "";
    else if (slash > 1 && path[slash - 1] == ':') return jAU.U(path, 0, slash + 1);
    else return jAU.U(path, 0, slash);
  }

/// <summary>Converts \[ and \] to [ and ].</summary>
  protected internal string OO(string text) {
    return text.Replace("\\[", "[").Replace("\\]", "]");
  }


/// <summary>Strips the directory from the path.</summary>
  protected internal string On(string path) {
    // Gives back the part after the last separator, or the whole path when there is none.
    int slash = Op(path);
    if (slash == -1) {
      return path;
    }

    else {
      return jAU.QC(path, slash + 1);
    }

  }


/// <summary>Returns the position of the last slash or back-slash.</summary>
  protected internal int Op(string path) {
    // Both separators are checked so that mixed paths work; the result is -1 when neither is
    // present.
    int backSlash = path.LastIndexOf('\\');
    int slash = path.LastIndexOf('/');
    if (backSlash > slash) slash = backSlash;
    return slash;
  }



  protected internal virtual bool DE() {
    return false;
  }

  protected internal static char q = Qkf.OM();
  /// <summary>
  /// True only on systems whose separator is '/'.
  /// </summary>
  protected internal static bool mlv = '/' == q;

}




/// <summary>
/// Decompresses bzip2 archives.
/// </summary>
internal sealed class QQQ : QQT, QTU {
  /// <summary>
  /// Counts the streams extracted from the current input; OpenInput resets it, and later streams
  /// get a name prefix or are appended.
  /// </summary>
  private int entryIndex = 0;
  /// <summary>
  /// Only stored and returned through the BlockSize setting.
  /// </summary>
  private int blockSize = 9;
  private bool headerRead = false;
  /// <summary>
  /// When true, later streams are appended to the first output file instead of getting an index
  /// prefix.
  /// </summary>
  private bool mergeData = false;
  private string outputFile = "";
  private string outputDirectory = "";
  private QEE outputStream = null;
  private QQC bzipInput = null;
  private byte[] emptyData = jAQ.A;

  /// <summary>
  /// Only a QTQ target is used; any other target leaves mlu null, so events are not raised.
  /// </summary>
  public QQQ(object target, object owner) : base(owner) {

    if (target is QTQ) {
      mlu = (QTQ)target;
    }

  }

  protected internal override string wX(jAT setting) {
    if (setting.B("writetoprogressevent")) {
      if (setting.H()) return K() + "";
      I(setting.Y());
    }
    else if (setting.B("BlockSize")) {
      if (setting.H()) return blockSize + "";
      blockSize = setting.e();
    }
    else if (setting.B("MergeExtractedData")) {
      if (setting.H()) return mergeData + "";
      mergeData = setting.Y();
    }
    else return base.wX(setting);
    return "";
  }

  /// <summary>Sets the output file name.</summary>
  public void Q(string fileName) {
    // Only state 2 is refused here. Separators become the system separator.
    if (m == 2) d(125, "Component is busy.");
    outputFile = d(fileName);
  }

  /// <summary>
  /// Closes the current input so the next OpenInput reopens from the new file.
  /// </summary>
  public override void qA(string fileName) {
    base.qA(fileName);
    this.Di();
  }

  public override void qt(QEE stream) {
    // Closes the current input so the new stream is used on the next open.
    mlq = stream;
    this.Di();
  }

  /// <summary>Extracts the archive.</summary>
  public void L() {
    if (T()) {
      d(125, "Component is busy.");
    }

    P = false;
    this.j();
    Extract();
    if (this.p()) {
      m = 0;
    }

    else {
      m = 1;
      if (bzipInput != null) bzipInput.vP();
    }

  }

  /// <summary>
  /// Any failure to close is wrapped in jAv, but the field is cleared either way.
  /// </summary>
  protected internal override void Di() {
    if (bzipInput != null) {
      try {
        bzipInput.vP();
      } catch (Exception ex) {
        throw new jAv(ex);
      } finally {
        bzipInput = null;
      }
    }

  }

  /// <summary>
  /// Opening failures are ignored; without an input the result is false.
  /// </summary>
  public bool p() {
    try {
      OpenInput();
    }
    catch (jAv) {}

    return bzipInput != null ? bzipInput.O() : false;
  }

  /// <summary>Reads the header of the archive.</summary>
  public void j() {
    if (T()) {
      d(125, "Component is busy.");
    }

    if (mlq == null && mlz.Equals("")) {
      d(119, "A valid archive filename must be specified.");
    }

    if (!headerRead) {
      try {
        OpenInput();
        if (this.p()) {
          bzipInput.a();
        }

        headerRead = true;
      }
      catch (jAv ex) {
        if (bzipInput != null) {
          if (mlq == null) {
            bzipInput.vP();
          }

          bzipInput = null;
        }

        throw ex;
      }
    }

  }

  /// <summary>
  /// Forwards a data block to the progress event, using the archive name and the current position.
  /// </summary>
  public void to(byte[] data, int offset, int length) {
    this.p(data, length, mlz, mlx);
  }

  /// <summary>
  /// Extracts one stream. A temporary output name is set, and the finally block restores it
  /// together with state 1 and headerRead false, so the next L() reads the header again. The skip
  /// event may change outputFile, and if it does the name is built again. An abort or skip
  /// suppresses the end event.
  /// </summary>
  private void Extract() {
    if (mlq == null && mlz.Equals("")) {
      d(119, "A valid archive stream or filename must be specified.");
    }

    string savedOutput = outputFile;
    string fileName = BuildOutputName();
    outputFile = fileName;
    try {
      mlx = 0;
      OpenInput();
      // The total size for the percentage comes from the input, and is used by p(byte[], ...).
      mly = bzipInput.N();
      if (this.p()) {
        bzipInput.Q(false);
      }

      m = 3;
      bool[] skip = new bool[1];
      string requested = outputFile;
      K(entryIndex, skip);
      if (!jAU.Qt(outputFile, requested)) fileName = BuildOutputName();
      bool skipped = skip[0];
      if (skipped) {
        DrainInput();
      }

      else {
        long fileTime = QkR.G(DateTime.Now.Ticks);
        // The current time, passed through QkR.G, is used as the file time. Append is used only
        // for streams after the first when merging.
        if (!i(fileName, fileName, bzipInput, fileTime, 0, entryIndex != 0 && mergeData, null)) {
          // When nothing was written, the rest of the stream is still read so that the input ends
          // up past this stream.
          DrainInput();
        }

      }

      if (!P && !skipped) {
        U(entryIndex);
        wk(0);
      }

      entryIndex++;
    }
    catch (Exception ex) {
      try {
        if (bzipInput != null) bzipInput.vP();
        bzipInput = null;
      }
      catch (Exception) {}

      G(ex);
    }
    finally {
      outputFile = savedOutput;
      m = 1;
      headerRead = false;
    }

  }

  /// <summary>
  /// Reads one byte at a time until -1 to consume the rest of the stream.
  /// </summary>
  private void DrainInput() {
    if (bzipInput != null) {
      while (bzipInput.vD() != -1) {
      }
    }

  }

  /// <summary>
  /// A stream takes priority over a file name. With neither, bzipInput stays null and later calls
  /// on it fail. The entry index and header flag reset only when a new input is created.
  /// </summary>
  private void OpenInput() {
    if (bzipInput == null) {
      try {
        if (mlq != null) {
          bzipInput = new QQC(mlq);
          bzipInput.s(u);
        }

        else if (mlz.Length > 0) {
          Qkf archive = new Qkf(mlz);
          bzipInput = new QQC((QEE)new QES(mlz), archive.W());
        }

      }
      catch (System.IO.IOException ex) {
        try {
          if (bzipInput != null) {
            bzipInput.vP();
          }
        }
        catch (Exception) {}

        throw new jAv((Exception)ex);
      }

      entryIndex = 0;
      headerRead = false;
    }

  }

  /// <summary>
  /// Builds the output name. With no directory and no file name it returns "", which writes nothing
  /// unless streaming. For example, with outputDirectory "out/", no outputFile, mlz
  /// "data/log.txt.bz2" and entryIndex 1, the result is "out/" + "1_" + "log.txt", giving
  /// "out/1_log.txt". If the result would be empty, "noname" is used.
  /// </summary>
  private string BuildOutputName() {
    if (outputDirectory.Length == 0 && outputFile.Length == 0) return "";
    string name = "";
    if (outputDirectory.Length > 0) {
      // The directory is created before any name is returned.
      e(outputDirectory);
      name = outputDirectory;
    }

    string directory = OG(outputFile);
    if (outputDirectory.Length == 0 && outputFile.Length > 0) {
      name += outputFile;
    }

    else {
      bool fileOnly = directory.Length == 0 && outputFile.Length > 0;
      string fileName = On(fileOnly ? outputFile : mlz);
      // The suffix test ignores case, so ".BZ2" is stripped as well.
      if (fileName.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bz2", System.StringComparison.Ordinal)) {
        fileName = jAU.U(fileName, 0, fileName.Length - 4);
      }

      if (entryIndex > 0 && !fileOnly && !mergeData) {
        name = name + entryIndex + "_";
      }

      name += fileName;
    }

    if (name.Length == 0) name = "noname";
    return name;
  }
}




/// <summary>
/// Used to get actual decompressed data.
/// </summary>
internal sealed class QQi {
  private System.IO.MemoryStream memory = null;
  private QQU buffer = null;
  private Qiv source = null;
  private QiU decompressor = null;
  private int mode = 4;
  public QQi() {
  }
    /// <summary>
    /// The first call wraps the chunk in a QQU and builds the decompressor over it. Later calls
    /// append to that buffer, so the decompressor keeps reading as data arrives. This must be
    /// called before O, which uses the decompressor.
    /// </summary>
    public void G(byte[] data, int offset, int count) {
      try {
        if (buffer == null) {
          buffer = new QQU(jAU.Q(data, offset, count));
          decompressor = new QiU((QEE)buffer);
          decompressor.qw(true);
          decompressor.qS(true);
        }
        else {

          buffer.Fk(data, offset, count);
        }

      }
      catch (System.IO.IOException ex) {
        throw new jAv((Exception) ex);
      }


    }
    /// <summary>
    /// Returns what the decompressor's Fl returns; an IOException becomes jAv.
    /// </summary>
    public int O(byte[] data, int offset, int count) {
      try {
        return decompressor.Fl(data, offset, count);
      }
      catch (System.IO.IOException ex) {
        throw new jAv((Exception) ex);
      }


    }
  /// <summary>
  /// Closes whichever of source and decompressor exist; an IOException becomes jAv.
  /// </summary>
  public void G() {
    try {
          if (source != null) {
            source.vP();
          }

          if (decompressor != null) {
            decompressor.vP();
          }

    }
    catch (System.IO.IOException ex) {
      throw new jAv((Exception) ex);
    }
  }
}




/// <summary>
/// In-memory byte buffer that is written to and read from.
/// </summary>


internal sealed class QQU : QEE {


    /// <summary>The amount of bytes previously read.</summary>
  internal int P = 0;
  internal byte[] m = null;


  /// <summary>
  /// The given array is stored by reference as the initial unread contents.
  /// </summary>
  public QQU(byte[] data) {
    m = data;

  }

  /// <summary>
  /// Appends the whole array.
  /// </summary>
  public override void oC(byte[] data) {
    Fk(data, 0, data.Length);
  }
  public override void Fk(byte[] data, int offset, int count) {
    // The array grows by count bytes; all current bytes are copied over so the unread part is
    // kept.
    int end = m.Length;
    // For example, with 10 bytes stored and 5 written, the new array has 15 bytes and the new data
    // fills indexes 10 to 14.
    byte[] copy = new byte[end + count];
    Qko.W(m, 0, copy, 0, end);
    m = copy;

    // New data is added after the last stored byte, so bytes not yet read are kept.
    Qko.W(data, offset, m, end, count);

  }



  /// <summary>
  /// Once more than 65536 bytes have been read, the consumed prefix is dropped and P restarts at 0.
  /// This keeps memory bounded. For example, 70000 bytes with P at 65537 leave 4463. The return
  /// value is 0 to 255, or -1 at the end.
  /// </summary>
  public override int vD() {
    if (P > 65536) {
      byte[] rest = new byte[m.Length - P];
      Qko.W(m, P, rest, 0, m.Length - P);
      m = rest;
      P = 0;
    }

    return P < m.Length ? m[P++] & 0xFF : -1;
  }




  public override int ow(byte[] data) {
    return Fl(data, 0, data.Length);
  }

  /// <summary>
  /// Copies one byte at a time. A null array skips bytes but still counts them. At the end it
  /// returns 0, not -1.
  /// </summary>
  public override int Fl(byte[] data, int offset, int count) {
    int read = 0;
    int value = -1;
    for (; read < count; read++) {
      value = vD();
      if (value == -1) {
        break;
      }

      if (data != null) {
        data[offset + read] = (byte)value;
      }

    }

    return read;

  }

}



/// <summary>
/// Decompresses gzip archives.
/// </summary>
internal sealed class QQv : QQT, QTU {
  private int entryIndex = 0;
  private bool headerRead = false;
  private QQz zipInput = null;
  /// <summary>
  /// Output directory prefix, joined directly to the output name.
  /// </summary>
  protected internal string mmt = "";
  /// <summary>
  /// The value 1 selects the GUnzip path in M and the name-only header in V.
  /// </summary>
  private int archiveType = 0;
  private QEE outputStream = null;
  /// <summary>
  /// Archive bytes, used when there is neither a stream nor a file name.
  /// </summary>
  private byte[] archiveData = null;
  private byte[] emptyData = jAQ.A;
  private bool suggestName = false;
  private string fileComment = "";
  private string storedName = "";
  private string outputName = "";
  private long fileTime = 0;

  /// <summary>
  /// Only a QTv target is used; any other target leaves mlu null.
  /// </summary>
  public QQv(object target, object owner) : base(owner) {

    if (target is QTv) {
      mlu = (QTv)target;
    }

  }

  public void to(byte[] data, int offset, int length) {
    this.p(data, length, mlz, mlx);
  }

  /// <summary>Gets the output file name.</summary>
  public string d() {
    return outputName;
  }

  /// <summary>Sets the output file name.</summary>
  public void G(string fileName) {
    if (m == 2) d(125, "Component is busy.");
    outputName = d(fileName);
  }

/// <summary>The total size of the decompressed data, or the size of the output file before the header is read.</summary>
  public long L() {
    if (headerRead) {
      return zipInput.Y();
    }

    else {
      Qkf file = new Qkf(d());
      if (file.Y()) return file.W();
      else return -1;
    }

  }

  /// <summary>
  /// Sources are tried in order: stream, then file name, then bytes; u sets the stream-closing
  /// behaviour.
  /// </summary>
  private void OpenInput() {
    if (zipInput == null) {
      try { 
        if (mlq != null) {
        zipInput = new QQz(mlq);
        zipInput.qS(u);
        }

        else if (mlz.Length > 0) {
        zipInput = new QQz(new QES(mlz));
        }

        else if (archiveData != null && archiveData.Length != 0) {
        zipInput = new QQz(new QEG(archiveData));
        }

      }

      catch (System.IO.IOException ex) {
        try {
        if (zipInput != null) {
          zipInput.vP();
        }

        }

        catch (System.IO.IOException) {}

        throw new jAv((Exception) ex);
      }


      entryIndex = 0;
      headerRead = false;
    }
  }

  public bool c() {
    try {
      OpenInput();
    }
    catch (jAv) {}

    // zipInput.B() is asked only when the input exists and zipInput.G() is false.
    return !(zipInput == null || zipInput.G()) ? zipInput.B() : false;
  }

  protected internal override string wX(jAT setting) {
    if (setting.B("writetoprogressevent")) {
      if (setting.H()) return K() + "";
      I(setting.Y());
    }
    else if (setting.B("FileComment")) {
      if (setting.H()) return fileComment;
      fileComment = setting.O();
    }
    else {

      // FileDecompressedSize can only be read; setting it passes through to the base class.
      if (setting.B("FileDecompressedSize") && setting.H()) {
        return L() + "";
      }

      if (setting.B("SuggestCompressedName")) {
        if (setting.H()) return suggestName + "";
        suggestName = setting.Y();
      }
      else return base.wX(setting);
    }

    return "";
  }

  /// <summary>
  /// Clears the byte source and closes the current input, so the next open uses the new file.
  /// </summary>
  public override void qA(string fileName) {
    base.qA(fileName);
    this.archiveData = null;
    if (zipInput != null) {
      try {
        zipInput.vP();
      }
      catch (System.IO.IOException ex) {
        throw new jAv((Exception) ex);
      }
      finally {
        zipInput = null;
      }
    }

  }

  /// <summary>Extracts the archive to the output file.</summary>
  public void M() {
    P = false;
    if (T()) {
      d(125, "Component is busy.");
    }

    if (mlq == null && mlz.Equals("") && (archiveData == null || archiveData.Length == 0)) {
      d(119, "A valid archive stream or filename must be specified.");
    }


    if (archiveType == 1) {
      GUnzip();
    }

    else {
      try {
        mlx = 0;
        // The progress total is the size of the archive file named in mlz.
        mly = new Qkf(mlz).W();

        OpenInput();

        V();

        m = 3;
        bool[] skip;
        {
          skip = new bool[1];
          K(entryIndex, skip);
        }

        if (skip[0]) {
          DrainEntry(zipInput, 0);
        }

        else {
          // When mmt is set, Qkf.Op is called on it before the path is built.
          if (!mmt.Equals("")) new Qkf(mmt).Op();
          string target;
          if (mmt.Length > 0) target = mmt + outputName;
          else target = outputName;
          if (!i(target, storedName, zipInput, zipInput.L(), 0, false, null)) {
            DrainEntry(zipInput, 0);
          }

        }


        if (!P) {
          // These calls on the input run only when not aborted, before the end event, which uses
          // the index and then increments it.
          zipInput.Dv();
          zipInput.W();
          U(entryIndex++);
          wk(0);
        }

        m = 1;
        headerRead = false;
      }
      catch (Exception ex) {
        try {
          if (zipInput != null) zipInput.vP();
        }

        catch (System.Exception) {}

        zipInput = null;
        G(ex);
      }

      finally {
        m = 0;
      }

    }

  }

  /// <summary>
  /// Reads blocks and updates the progress position from QQz.qC until the end of input or an abort;
  /// the input must be a QQz.
  /// </summary>
  private void DrainEntry(QEE input, int index) {
    byte[] buffer = new byte[mlt];
    int read;
    while ((read = input.Fl(buffer, 0, buffer.Length)) > 0 && !P) {
      mlx = ((QQz)input).qC();
      wk(0);
    }

  }



  /// <summary>Reads the header of the archive and sets the output names.</summary>
  public void V() {  
    if (T()) {
      d(125, "Component is busy.");
    }

    if (mlq == null && mlz.Equals("") && (archiveData == null || archiveData.Length == 0)) {
      d(119, "A valid archive filename must be specified.");
    }

    try {
      if (!headerRead) {

        if (archiveType == 1) {
          
          string name = "";
          if (mlz.Equals("")) {
            if (archiveData == null || archiveData.Length == 0) {
              return;
            }

            name = "temp.uncompressed";
          }

          else {
            name = On(mlz);
            if (name.EndsWith(".Z", System.StringComparison.Ordinal)) {
              name = jAU.U(name, 0, name.LastIndexOf(".Z", System.StringComparison.Ordinal));
            }

            else {
              name += ".uncompressed";
            }

          }

          storedName = name;
          outputName = name;

          headerRead = true;
          return;
        }

        OpenInput();
        if (c()) {
          // The encoding from the encoding setting is applied before the header fields are read.
          zipInput.Q(mlp);
          zipInput.r();
          fileComment = zipInput.Q();

          storedName = zipInput.s();
          // SuggestCompressedName is used only when the SuggestCompressedName setting is on.
          if (jAU.vw(storedName) && suggestName) {
            storedName = SuggestCompressedName();
          }

          outputName = SuggestOutputName();

          fileTime = zipInput.L();
        }

        headerRead = true;
      }
    }
    catch (System.IO.IOException ex) {
      try {
        if (zipInput != null) zipInput.vP();
      }
      catch (System.IO.IOException) {}

      // A failed header read discards the input so that the next call reopens it.
      zipInput = null;
      throw new jAv((Exception) ex);
    }


  }

  /// <summary>
  /// A set output name wins. Otherwise ".gz" is removed from the archive name, ignoring case, when
  /// the name is longer than 4 characters; failing that, ".zipped" is added. Only the file name is
  /// kept. For example, "logs/app.log.GZ" gives "app.log".
  /// </summary>
  private string SuggestCompressedName() {
    string name = mlz + ".zipped";
    if (!outputName.Equals("")) name = outputName;
    else if (mlz.Length > 4) {
        string lower;
        lower = mlz.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (lower.EndsWith(".gz", System.StringComparison.Ordinal)) name = jAU.U(mlz, 0, mlz.Length - 3);
    }

    return On(name);
  }

  /// <summary>
  /// A stored name wins. Otherwise the archive name without ".gz" is used, with ".n" added for
  /// later entries. For example, "x/data.gz" at index 0 gives "data". But "a.gz" is only 4
  /// characters long, so it becomes "a.gz.0.unzipped".
  /// </summary>
  private string SuggestOutputName() {    //called in readheader
    string name = mlz + "." + entryIndex + ".unzipped";
    if (!storedName.Equals("")) name = storedName;
    else if (mlz.Length > 4) {
        string lower;
        lower = mlz.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (lower.EndsWith(".gz", System.StringComparison.Ordinal)) name = jAU.U(mlz, 0, mlz.Length - 3) +
            (entryIndex > 0 ? "." + entryIndex : "");
    }

    name = On(name);
    return name;
  }

  /// <summary>
  /// Copies the whole input to mmt + outputName through QQb.Q, which reports to mlu. The header is
  /// read first unless the state is 1. A supplied stream is closed only when u is set; a file or
  /// byte input is always closed. The total is the input's vg() size, or 0 when that fails.
  /// </summary>
  private void GUnzip() {

      if (T()) {
      d(125, "Component is busy.");
    }

    if (mlz.Equals("") && (archiveData == null || archiveData.Length == 0)) {

        d(119, "A valid archive filename must be specified.");
    }

    if (!(m == 1)) {
      V();
    }


    QEE input = null;
    QEE output = null;
    bool closeInput = true;
    try {

      if (mlq != null) {
        input = mlq;
        closeInput = u;
      }

      else if (!mlz.Equals("")) {
        input = new QES(mlz);
      }

      else {
        input = new QEG(archiveData);
      }

      output = new QEX(mmt + outputName);
    }
    catch (System.IO.IOException) {
      // An IOException while opening the input or the output is reported as this error 119.
      throw new jAv(119, "Archive file " + mlz + " was not found.");
    }


    try {
    
      try {
      
        mly = input.vg();
      }

      catch (Exception) {
        mly = 0;
      }

      QQb.Q(input, output, mlu, mly);
    }
    catch (System.IO.IOException ex) {
      throw new jAv((Exception) ex);
    }
    finally {
      try {
        if (closeInput && input != null) {
          input.vP();
        }

        if (output != null) {
          output.vP();
        }

      }
      catch (System.IO.IOException) {}


    }
  }

  /// <summary>
  /// Any failure to close is wrapped in jAv, but the field is cleared either way.
  /// </summary>
  protected internal override void Di() {
    if (zipInput != null) {
      try {
        zipInput.vP();
      } catch (System.Exception ex) {
        throw new jAv(ex);
      } finally {
        zipInput = null;
      }
    }

  }
}
}
