/*
 * Holds the shared state and helpers for archive components: option fields, attribute mapping,
 * error and progress reporting through an optional listener, overwrite checks and per-entry
 * extraction. The State values 2 and 3 count as busy, and every setter that checks IsBusy fails
 * with code 125 while in them. Before writing, ValidateOutput and PrepareOutputFile decide whether
 * a target may be written and whether it is renamed. ExtractEntry, or its async twin, then copies
 * a source into a file or a supplied stream, reports progress, checks size and checksum, and
 * finishes by setting the timestamp or deleting the file. Listener callbacks return their answers
 * through one-element arrays, which the code reads back after each call.
 */
using System;
using System.IO;

namespace XmlEncryption {

internal abstract class ArchiverBase : BaseEncoder {

	protected internal long ProgressOffset = 0;
	/// <summary>
	/// 0 is idle, and IsBusy treats 2 and 3 as busy. Reset and Dispose call ExecuteCore when the
	/// state is not idle.
	/// </summary>
	protected internal int State = 0;
	protected internal string TextEncoding = "";
	protected internal bool Aborted = false;
	protected internal bool DeleteOnAbort = true;
	protected internal bool CloseStreamAfterCompress = true;
	protected internal bool CloseStreamAfterExtract = true;
	/// <summary>
	/// When false, ExtractEntry opens no file even for a non-empty path. Data then reaches only
	/// externalOutput, or progress events in streaming mode.
	/// </summary>
	protected internal bool WriteToFile = true;
	protected internal bool PreserveModifiedTime = true;
	protected internal ByteStream OutputStream = null;
	protected internal ByteStream InputStream = null;
	protected internal bool VerifySize = false;
	protected internal string HashAlgorithm = "";
	protected internal bool CheckForFileLocks = false;
	/// <summary>
	/// 0 means names are case-insensitive and 1 means case-sensitive. Any other value, including
	/// the default 2, follows the platform separator in IsCaseSensitive.
	/// </summary>
	private int caseSensitivity = 2;
	internal IErrorHandler Listener = null;

protected internal bool ConfirmOverwrite = true;
protected internal bool OverwriteAll = false;
protected internal bool OverwriteReadOnly = false;
/// <summary>
/// SetCompression keeps this value in the range 0 to 6.
/// </summary>
protected internal int Compression = 4;
protected internal bool StreamingEnabled = false;
protected internal long BytesDone = 0;
public long GetTotalBytes() { return TotalBytes;}
protected internal long TotalBytes = 0;
public int GetCompression() { return Compression; }
/// <summary>
/// Clamps out-of-range levels instead of rejecting them, so -3 is stored as 0 and 9 as 6.
/// </summary>
public virtual void SetCompression(int level) {
  Compression = level;
  if (Compression < 0) Compression = 0;
  if (Compression > 6) Compression = 6;
}
protected internal string ArchivePath = "";
public void SetOverwriteAll(bool value) {
OverwriteAll = value;
}
public void SetStreamingEnabled(bool value) {
  if (IsBusy()) Fail(125, "Component is busy.");
  StreamingEnabled = value;
}
public bool IsStreamingEnabled() {
  return StreamingEnabled;
}
protected internal void SetEncoding(string encoding) {
  TextEncoding = encoding;
}
public virtual void SetArchivePath(string path) {
  if (IsBusy()) Fail(125, "Component is busy.");
  ArchivePath = path;
}
public string GetArchivePath() {
  return ArchivePath;
}

	private void OnError() {
}

	/// <summary>
	/// Passes useGiven as true, so the caller's isDirectory flag is trusted instead of being read
	/// from the file.
	/// </summary>
	protected internal int GetAttributes(ArchiveFile file, bool isDirectory) {
  return ReadAttributes(file, isDirectory, true);
}

	/// <summary>
	/// Builds a bitmask with read-only as 1, hidden as 2, system as 4, directory as 16 and archive
	/// as 32. For example, a hidden, read-only directory gives 16|2|1 = 19. These are the same bit
	/// values as System.IO.FileAttributes, which is why SetAttributes can cast the mask straight
	/// back.
	/// </summary>
	protected internal int ReadAttributes(ArchiveFile file, bool isDirectory, bool useGiven) {
  int result = 0;
  if (!useGiven) {
    // Only in this case is the directory flag taken from the file object rather than from the
    // argument.
    isDirectory = file.J();
  }
  if (isDirectory) {
    result |= 16;
  }
  FileAttributes attributes = new FileInfo(file.G()).Attributes;
  if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden) {
    result |= 2;
  }
  if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
    result |= 1;
  }
  if ((attributes & FileAttributes.Archive) == FileAttributes.Archive) {
    result |= 32;
  }
  if ((attributes & FileAttributes.System) == FileAttributes.System) {
    result |= 4;
  }
  return result;
}

	protected internal void SetAttributes(ArchiveFile file, int attributes) {
  file.m((FileAttributes) attributes);
}

	public string GetHashAlgorithm() {
  return HashAlgorithm;
}

	/// <summary>
	/// Always throws, so no caller continues past a call to Fail.
	/// </summary>
	protected internal void Fail(int code, string message) {
  OnError();
  throw new ArchiveException(code, message);
}

	/// <summary>
	/// Rethrows an ArchiveException unchanged and wraps any other exception, so callers only ever
	/// see ArchiveException.
	/// </summary>
	protected internal void ThrowError(Exception ex) {
  OnError();
  if (ex is ArchiveException) throw (ArchiveException) ex;
  throw new ArchiveException(ex);
}

	protected internal void ReportError(string message, int code, int index, string path) {
  ReportErrorChecked(message, code, index, path, false);
}

	/// <summary>
	/// The ignore flag starts as OverwriteAll OR ignore, and the listener may change it. With no
	/// listener the starting value decides: if it is false, the error is thrown; if OverwriteAll is
	/// set, the error is only reported.
	/// </summary>
	protected internal void ReportErrorChecked(string message, int code, int index, string path, bool ignore) {
  bool[] ignoreError = new bool[1];
  ignoreError[0] = OverwriteAll | ignore;
  AskUser(message, code, index, path, ignoreError);
  if (!ignoreError[0]) {
    throw new ArchiveException(code, message);
  }
}

	/// <summary>
	/// Percent uses integer division: 2500 of 10000 bytes gives 25, and a TotalBytes of 0 gives 0.
	/// A positive length shorter than the buffer copies just that prefix, so the listener never
	/// sees stale bytes. A length of 0 passes data through as is, including null.
	/// </summary>
	public void ReportProgress(byte[] data, int length, string name, long bytesDone) {
	long percent = 0;
  if (TotalBytes != 0) percent = (100 * bytesDone) / TotalBytes;
  if ((length != 0) && (length < data.Length)) {
    byte[] part = new byte[length];
    Array.Copy(data, 0, part, 0, length);
    RaiseProgress(part, name, bytesDone, (int) percent);
  }
  else RaiseProgress(data, name, bytesDone, (int) percent);
}

	public ArchiverBase(object owner) : base(owner) {
  By(0);
}

	/// <summary>
	/// With the default setting this returns true only when the separator is '/'.
	/// </summary>
	public bool IsCaseSensitive() {
  if (caseSensitivity == 0) return false;
  else if (caseSensitivity == 1) return true;
  else return '/' == DirectorySeparatorChar;
}
	public virtual async System.Threading.Tasks.Task SetStreamAsync(ByteStream stream) {
	InputStream = stream;
}

	public virtual void SetStream(ByteStream stream) { this.InputStream = stream;  }
	public virtual async System.Threading.Tasks.Task<ByteStream> GetStreamAsync() { return this.InputStream; }
	public virtual ByteStream GetStream() { return this.InputStream; }
	public virtual async System.Threading.Tasks.Task SetOutputStreamAsync(ByteStream stream) {
	OutputStream = stream;
}
	public virtual void SetOutputStream(ByteStream stream) { OutputStream = stream; }
	/// <summary>
	/// Lets ExecuteCore finish or unwind pending work before the state returns to idle.
	/// IOExceptions are swallowed so that Reset itself cannot fail on I/O.
	/// </summary>
	protected internal void Reset() {
  if (State != 0) {
    try {
      ExecuteCore();
    }
    catch (IOException) { }
  }
  State = 0;
}

	/// <summary>
	/// Any exception from ExecuteCore is swallowed here, so disposal always reaches base.Dispose.
	/// </summary>
	public override void Dispose(bool disposing) {
  if (disposing && !base.q) {
    try {
      ExecuteCore();
    }
    catch (Exception) {  }
  }
  base.Dispose(disposing);
}
	protected internal abstract void ExecuteCore();
	public virtual async System.Threading.Tasks.Task AbortAsync() {
	Aborted = true;
}
	public virtual void Abort() { Aborted = true; }
	protected internal bool IsBusy() { 
	return State == 2 || State == 3; } 
public bool IsAborted() {
  return Aborted;
}
/// <summary>
/// files[0] is passed by array so the listener can rename the target. When file.o() is false, the
/// target is written without asking. Otherwise, the listener is asked with confirm starting as
/// ConfirmOverwrite. Writing goes ahead if the name changed or confirm stays true.
/// </summary>
internal bool PrepareOutputFile(string[] files, int index, bool overwrite) {
  bool write = false;
  string original = files[0]; 
  ArchiveFile file = new ArchiveFile(files[0]); 
  if (!file.o()) write = true;
  else {
    bool[] confirm = new bool[1];
    confirm[0] = ConfirmOverwrite;
    ReportFileNames(files, confirm);
    write = (!original.Equals(files[0])) || confirm[0];
  }
  // Rebuilt because files[0] may now name a different target.
  file = new ArchiveFile(files[0]); 
  if ((file.o()) && write) {
    // A read-only target is only touched when OverwriteReadOnly is set. Otherwise the method
    // reports error 112, which throws unless OverwriteAll or the listener ignores it, and the
    // result becomes false.
    if ((file.k() & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
      if (OverwriteReadOnly) {
        file.m(file.k() & (~FileAttributes.ReadOnly));
        file.I();
      }
      else {
        write = false;
        ReportError("File " + files[0] + " exists and is readonly.", 112, index, files[0]);
      }
    }
  }
  // When overwrite is false, the target is opened once as a probe. An IOException then becomes a
  // reported 112 and a false result, instead of failing later in the middle of a copy.
  if (write && !overwrite) {
    try {
      ArchiveOutputStream probe = new ArchiveOutputStream(files[0]);
      probe.VF();
    }
    catch (IOException ex) {
      ReportError("Unable to write file: " + ArchiveException.k(ex), 112, index,
        files[0]);
      return false;
    }
  }
  return write;
}
	/// <summary>
	/// Clears BytesDone and Aborted for a new run. With no ArchivePath, output must go to
	/// OutputStream or streaming, or the call fails with 119. In that case the result is true,
	/// because there is no file to check.
	/// </summary>
	protected internal virtual bool ValidateOutput() {
  if (IsBusy()) Fail(125, "Component is busy.");
  BytesDone = 0;
  Aborted = false;
  if (ArchivePath.Equals("")) {
    if (OutputStream == null) {
      if (!StreamingEnabled) {
        Fail(119, "No output would be produced. Specify an archive or enable streaming.");
      }
    }
    return true;
  }
  else {
    try {
      string[] paths = new string[1];
      paths[0] = ArchivePath;
      bool write = PrepareOutputFile(paths, 0, false);
      // Keeps any new name the listener chose, so later writes go to the renamed archive.
      ArchivePath = paths[0];
      if (write) {
        CreateParentDirectories(ArchivePath);
      }
      return write;
    }
    catch (IOException ex) {
      ThrowError(ex);
      return false;
    }
  }
}
	/// <summary>
	/// For "out/sub/a.zip" the parent is "out/sub". A path with no separator has an empty parent,
	/// so nothing is created. A failed creation ends with error 113.
	/// </summary>
	protected internal void CreateParentDirectories(string path) {
  string parent = GetParentPath(path);
  if ((parent == null) || parent.Length == 0) return;
  ArchiveFile folder = new ArchiveFile(parent);
  if (!folder.o()) {
    bool created = TryCreateDirectory(parent);
    if (!created) Fail(113, "Failed to create necessary directories.");
  }
}
	/// <summary>
	/// Turns any exception from resolving or creating the directory into a false result, which the
	/// caller reports.
	/// </summary>
	private bool TryCreateDirectory(string path) {
  try {
    string fullPath = new ArchiveFile(path).G();
    System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(fullPath));
  }
  catch (Exception) {
    return false;
  }
  return true;
}
	/// <summary>
	/// Returns false when there is no path and streaming is off, or when PrepareOutputFile declines
	/// the target. Output goes to externalOutput when one is given. Otherwise it goes to a new
	/// file, but only for a non-empty path with WriteToFile set; in all other cases output stays
	/// null and nothing is written.
	/// </summary>
	internal bool ExtractEntry(string path, string name, ByteStream source, long modifiedTicks, int index, bool overwrite, ByteStream externalOutput) {
  if (path.Equals("") && !StreamingEnabled) return false;
  else {
    byte[] buffer; 
    int count; 
    int total; 
    int expected;
    bool dateSet;
    ByteStream output = externalOutput;
    if ((!path.Equals("")) && WriteToFile && (externalOutput == null)) {
      // Stops an entry from being extracted onto the archive that is being read.
      if (!ArchivePath.Equals(""))
        if (new ArchiveFile(path).G().Equals(new ArchiveFile(ArchivePath).G())) throw new IOException("Archive may not be overwritten when decompressing.");
      {
        string[] paths = new string[1];
        paths[0] = path;
        if (!PrepareOutputFile(paths, index, overwrite)) {
          return false;
        }
        path = paths[0];
        output = (ByteStream)(Stream)new ForwardingStream((Stream)(ByteStream)new ArchiveOutputStream(path, overwrite));
      }
    }
    {
      try {
        buffer = new byte[BufferSize];
        total = 0;
        expected = 0;
        // The expected size is read only when VerifySize is set; otherwise the size check below is
        // skipped.
        if (VerifySize) expected = source.Vq(); 
        while ((count = source.L(buffer, 0, buffer.Length)) > 0) {
          // After an abort the loop still drains the source to its end, but it stops counting,
          // reporting and writing.
          if (Aborted) {
            continue;
          }
          else {
            // Progress follows the source's position only for a PositionTrackingStream when
            // UsesPositionProgress is false. In every other case it adds the bytes read.
            if (source is PositionTrackingStream && !UsesPositionProgress()) BytesDone = ((PositionTrackingStream) source).RC(); else BytesDone += count;
            // Chunk data reaches the listener only in streaming mode; otherwise only the counters
            // are reported.
            if (StreamingEnabled) ReportProgress(buffer, count, name, BytesDone); else ReportProgress(null, 0, name, BytesDone);
            total += count;
            if (output != null) output.A(buffer, 0, count);
            H(0);
         	} 
        } 
        // With no known total, every earlier event carried 0 percent, so one final event reports
        // 100.
        if (TotalBytes == 0) {
          RaiseProgress(Constants.ajx, name, 0, 100);
        }
        // The ignore flag starts false, so without a listener a size mismatch fails with 156.
        if (VerifySize && total != expected && !Aborted) {
          bool[] ignore = new bool[1];
          string message = "Unexpected EOF in archive.";
          AskUser(message, 156, index, path, ignore);
          if (!ignore[0]) {
            Fail(156, message);
          }
        }
      } catch (Exception ex) {
        // Closes only an output this method opened; a caller's externalOutput is left open. The
        // original error is then rethrown.
        try {
          if (output != null && externalOutput == null) output.VF();
        }
        catch (Exception) {}
        ThrowError(ex);
      }
      try {
        // Closing the source can raise an ArchiveException with code 127. This is reported as a
        // CRC error unless the run was aborted, and any other code is rethrown.
        if (!(source is ArchiveReader) && !(source is NoChecksumStream)) source.VF();
      } catch (ArchiveException ex) {
        try {
          if (output != null && externalOutput == null) output.VF();
        } catch (Exception) { }
        if (ex.H() == 127) {
          if (!Aborted) ReportError("The CRC checksum is incorrect.", 127, index, path);
        } else {
          throw ex;
        }
      }
      // The file is closed before it is deleted or re-dated, so that these steps act on the
      // finished file. A failed date change is reported as 128.
      if ((!path.Equals("")) && WriteToFile && (externalOutput == null)) {
        output.VF();
        if (Aborted && DeleteOnAbort) {
          try {
            new ArchiveFile(path).I();
          } catch (Exception) {}
        }
        else if (PreserveModifiedTime) {
          try {
            dateSet = new ArchiveFile(path).U(modifiedTicks);
            if (!dateSet) ReportError("Unable to set file date.", 128, index, path);
          } catch (Exception) {
            ReportError("Unable to set file date.", 128, index, path);
              }
        }
      }
      return true;
    }
  }
}
	/// <summary>
	/// Follows the same steps and error rules as ExtractEntry, but awaits the reads, writes and the
	/// per-chunk call.
	/// </summary>
	internal async System.Threading.Tasks.Task<bool> ExtractEntryAsync(string path, string name, ByteStream source, long modifiedTicks, int index, bool overwrite, ByteStream externalOutput) {
  if (path.Equals("") && !StreamingEnabled) return false;
  ByteStream output = externalOutput;
  // Computed once so that the closing and timestamp steps at the end match the decision made
  // before the copy.
  bool toFile = !path.Equals("") && WriteToFile && externalOutput == null;
  if (toFile) {
    if (!ArchivePath.Equals("") && new ArchiveFile(path).G().Equals(new ArchiveFile(ArchivePath).G())) {
      throw new IOException("Archive may not be overwritten when decompressing.");
    }
    string[] target = new string[1];
    target[0] = path;
    if (!PrepareOutputFile(target, index, overwrite)) {
      return false;
    }
    path = target[0];
    output = (ByteStream)(Stream)new ForwardingStream((Stream)(ByteStream)new ArchiveOutputStream(path, overwrite));
  }
  try {
    byte[] chunk = new byte[BufferSize];
    int read;
    int received = 0;
    int announced = 0;
    if (VerifySize) announced = source.Vq();
    while ((read = await source.S(chunk, 0, chunk.Length)) > 0) {
      if (Aborted) continue;
      if (source is PositionTrackingStream && !UsesPositionProgress()) {
        BytesDone = ((PositionTrackingStream) source).RC();
      } else {
        BytesDone += read;
      }
      ReportProgress(StreamingEnabled ? chunk : null, StreamingEnabled ? read : 0, name, BytesDone);
      received += read;
      if (output != null) await output.BR(chunk, 0, read);
      await BO(0);
    }
    if (TotalBytes == 0) {
      RaiseProgress(Constants.ajx, name, 0, 100);
    }
    if (VerifySize && received != announced && !Aborted) {
      bool[] skip = new bool[1];
      string eofMessage = "Unexpected EOF in archive.";
      AskUser(eofMessage, 156, index, path, skip);
      if (!skip[0]) {
        Fail(156, eofMessage);
      }
    }
  } catch (Exception failure) {
    try {
      if (output != null && externalOutput == null) output.VF();
    } catch (Exception) { }
    ThrowError(failure);
  }
  try {
    if (!(source is ArchiveReader) && !(source is NoChecksumStream)) source.VF();
  } catch (ArchiveException closeFailure) {
    try {
      if (output != null && externalOutput == null) output.VF();
    } catch (Exception) { }
    if (closeFailure.H() != 127) {
      throw closeFailure;
    }
    if (!Aborted) ReportError("The CRC checksum is incorrect.", 127, index, path);
  }
  if (toFile) {
    output.VF();
    if (Aborted && DeleteOnAbort) {
      try {
        new ArchiveFile(path).I();
      } catch (Exception) { }
    } else if (PreserveModifiedTime) {
      try {
        if (!new ArchiveFile(path).U(modifiedTicks)) ReportError("Unable to set file date.", 128, index, path);
      } catch (Exception) {
        ReportError("Unable to set file date.", 128, index, path);
      }
    }
  }
  return true;
}
	/// <summary>
	/// Each recognised option name either returns its current value as a string or stores the
	/// supplied value and returns an empty string, depending on request.b(). Names that are not
	/// recognised are passed to the base class.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task<string> HandleOptionAsync(PropertyRequest request) {
  if (request.p("encoding")) {
    if (request.b()) {
      return TextEncoding; 
    }
    else {
      SetEncoding(request.H()); return "";
    }
  }
  else if (request.p("overwritereadonlyfiles")) {
    if (request.b()) {
      return OverwriteReadOnly.ToString() ?? "";
    }
    else {
      OverwriteReadOnly = request.c(); return "";
    }
  }
  else if (request.p("DeleteOnAbort")) {
    if (request.b()) {
      return DeleteOnAbort.ToString() ?? "";
    }
    else {
      DeleteOnAbort = request.c(); return "";
    }
  }
  else if (request.p("CloseStreamAfterCompress")) {
    if (request.b()) {
      return CloseStreamAfterCompress.ToString() ?? "";
    }
    else {
      CloseStreamAfterCompress = request.c(); return "";
    }
  }
  else if (request.p("CloseStreamAfterExtract")) {
    if (request.b()) {
      return CloseStreamAfterExtract.ToString() ?? "";
    }
    else {
      CloseStreamAfterExtract = request.c(); return "";
    }
  }
  else if (request.p("WriteToFile")) {
    if (request.b()) {
      return WriteToFile.ToString() ?? "";
    }
    else {
      WriteToFile = request.c(); return "";
    }
  }
  else if (request.p("PreserveModifiedTime")) {
    if (request.b()) {
      return PreserveModifiedTime.ToString() ?? "";
    }
    else {
       PreserveModifiedTime = request.c(); return "";
    }
  }
  else if (request.p("fileHashAlgorithm")) {
    if (request.b()) {
      return HashAlgorithm ?? "";
    }
    else {
      HashAlgorithm = request.W(); return "";
    }
  }
  else if (request.p("CheckForFileLocks")) {
    if (request.b()) {
      return CheckForFileLocks.ToString() ?? "";
    }
    else {
      CheckForFileLocks = request.c(); return "";
    }
  }
  else if (request.p("FilenamesCaseSensitive")) {
    if (request.b()) {
      return caseSensitivity.ToString() ?? "";
    }
    else {
      // The integer is stored without a range check; values other than 0 and 1 fall back to the
      // separator rule in IsCaseSensitive.
      caseSensitivity = (request.o()); return "";
    }
  }
  else {
    string result = await base.HandleOptionAsync(request);
    return result;
    
  }
}

		/// <summary>
		/// Every listener callback does nothing when Listener is null. Answer arrays then keep
		/// their starting values, which decides whether errors throw.
		/// </summary>
		protected internal virtual void RaiseProgress(byte[] data, string name, long bytesDone, int percent) { if (Listener != null) Listener.By(data, name, bytesDone, percent); }
		public void ReportFileNames(string[] files, bool[] confirm) { if (Listener != null) Listener.Bu(files, confirm); }
		public void AskUser(string message, int code, int index, string path, bool[] ignore) { if (Listener != null) Listener.F(message, code, index, path, ignore); }
		public void RequestDecision(int code, bool[] answer) { 
	if (Listener != null) Listener.BD(code, answer);}
	public void ReportStatus(int status) {
  if (Listener != null) Listener.RO(status);
}
	protected internal string ToNativeSeparators(string path) {
  return path.Replace('/', DirectorySeparatorChar);
}
	protected internal string NormalizePath(string path) {
  int colon = path.LastIndexOf(':');
  if (!(colon == -1)) path = StringUtils.sf(path, colon + 1);
  // Converts native separators to '/', so stored names use one form whatever the platform.
  return path.Replace(DirectorySeparatorChar, '/');
}
	protected internal string GetParentPath(string path) {
  int separator = LastSeparatorIndex(path);
  // A path with no separator gives an empty string. The other branches differ only in the end
  // index passed to StringUtils.ms: 1 for a leading separator, separator+1 when a colon comes just
  // before the separator, and otherwise the separator index itself.
  if (separator == 0) return StringUtils.ms(path, 0, 1);
  else if (separator == - 1) return "";
  else if ((separator > 1) && (path[separator-1] == ':')) return StringUtils.ms(path, 0, separator + 1);
  else return StringUtils.ms(path, 0, separator);
}
	/// <summary>
	/// For example, "a\[1\]" becomes "a[1]".
	/// </summary>
	protected internal string UnescapeBrackets(string path) {
  return path.Replace("\\[", "[").Replace("\\]", "]");
}
	/// <summary>
	/// A path with no separator is already a bare name and is returned whole.
	/// </summary>
	protected internal string GetFileNamePart(string path) {
  int separator = LastSeparatorIndex(path);
  if (separator == -1) {
    return path;
  }
  else {
    return StringUtils.sf(path, separator + 1);
  }
}
	/// <summary>
	/// Accepts either separator and takes whichever comes last: "a/b\c" gives 3, and a path with
	/// neither gives -1.
	/// </summary>
	protected internal int LastSeparatorIndex(string path) {
  int backslash = path.LastIndexOf('\\');
  int slash = path.LastIndexOf('/');
  if (backslash > slash) slash = backslash;
  return slash;
}
	/// <summary>
	/// Subclasses that return true make extraction add up the bytes read instead of reading the
	/// source position.
	/// </summary>
	protected internal virtual bool UsesPositionProgress() { return false; }
	/// <summary>
	/// Sets the chunk size for every extraction; each call allocates a new buffer of this size.
	/// </summary>
	protected internal static int BufferSize = 4096;
protected internal static char DirectorySeparatorChar = ArchiveFile.EE();
}
}
