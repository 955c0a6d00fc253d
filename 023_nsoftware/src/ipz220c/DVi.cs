/*
 * Base for the archive components: it keeps the shared settings, busy state and streams, and
 * supplies the file helpers that DVX calls. storeInArchive is the common copy step. It opens the
 * output file after checkOverwrite, pumps the input in bufferSize chunks while firing progress,
 * then closes the input, reports CRC and size errors and sets the file time. Errors either throw
 * Zy directly or go through fireError, where the Error handler and ContinueOnError decide whether
 * work continues. Events reach eventSink only when one was supplied, and the bool[] arguments
 * carry the handler's answer back.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace ipz220c{
internal abstract class DVi : ZH {
  // constants
  protected internal static int bufferSize = 4096;
  protected internal static char separator = DGO.z();
  protected internal static bool unixSeparator = '/' == separator;

  // fields
  protected internal long TotalCount = 0;
  /// <summary>
  /// isBusy treats states 2 and 3 as a running operation; DVX sets 2 while compressing and 3 while
  /// extracting.
  /// </summary>
  protected internal int RestoreState = 0;
  protected internal string _Encoding = "";
  protected internal bool Canceled = false;
  protected internal bool _DeleteOnAbort = true;
  protected internal bool _CloseStreamAfterCompress = true;
  protected internal bool _CloseStreamAfterExtract = true;
  protected internal bool _WriteToFile = true;
  protected internal bool _PreserveModifiedTime = true;
  protected internal DGm outputStream = null;
  protected internal DGm inputStream = null;
  protected internal bool _CheckSize = false;
  protected internal string _FileHashAlgorithm = "";
  protected internal bool _CheckForFileLocks = false;
  internal DON eventSink = null;
  protected internal bool _OverwriteExisting = true;
  protected internal bool _ContinueOnError = false;
  protected internal bool _OverwriteReadOnlyFiles = false;
  protected internal int _CompressionLevel = 4;
  protected internal bool _WriteToProgressEvent = false;
  protected internal long StreamCount = 0;
  protected internal long _OrigFileSize = 0;
  protected internal string _ArchiveFile = "";

  //construction/destruction
  public DVi(object aEventTarget) : base(aEventTarget) {
    base.L(0);
  }
  
  protected internal abstract void closeArchive();

  protected internal bool isBusy() {
    return RestoreState == 2 || RestoreState == 3;
  }

  public bool get_PreserveModifiedTime() {
    return _PreserveModifiedTime;
  }

  public bool get_Canceled() {
    return Canceled;
  }

  /* helper methods */
  protected internal int fileAttr(DGO file, bool isDir) {
    return fileAttr(file, isDir, true);
  }
  protected internal int fileAttr(DGO file, bool isDir, bool use_isDir_value) {
    int r = 0;
    // When use_isDir_value is false the directory flag comes from file.L() instead of the
    // argument.
    if(!use_isDir_value) {
      isDir = file.L();
    }
    // The bits match the FileAttributes values (ReadOnly 1, Hidden 2, System 4, Directory 16,
    // Archive 32), so fileSetAttr can cast the mask straight back; a hidden read-only file gives
    // 3.
    if(isDir) {
      r = r | 16;
    }
    FileAttributes attrs = new FileInfo(file.y()).Attributes;
    if ((attrs & FileAttributes.Hidden) == FileAttributes.Hidden)
      r = r | 2;
    if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
      r = r | 1;
    if ((attrs & FileAttributes.Archive) == FileAttributes.Archive)
      r = r | 32;
    if ((attrs & FileAttributes.System) == FileAttributes.System)
      r = r | 4;
    return r;
  }

  protected internal void fileSetAttr(DGO file, int attr) {
    file.Q((FileAttributes) attr);
  }
  
  //properties

  public bool get_WriteToFile() {
    return _WriteToFile;
  } 

  public void set_WriteToFile(bool writeToFile) {
    _WriteToFile = writeToFile;
  }
  
  public String get_FileHashAlgorithm() {
    return _FileHashAlgorithm;
  }

  protected internal void throwError(int code, string msg) {
    // clearContext does nothing, so this only throws Zy with the given code and message.
    clearContext();
    throw new Zy(code,msg);
  }

  protected internal void ExceptionMessage(System.Exception e) {
    clearContext();
    // This never returns normally: a Zy is rethrown as it is and any other exception is wrapped in
    // one, so code after a call is not reached.
    if (e is Zy)
      throw ((Zy)e);
    else
      throw new Zy(e);
  }
  protected internal void fireError(string inMessage, int inErrorCode, int inRestoreState, string inFileName) {
    fireError(inMessage, inErrorCode, inRestoreState, inFileName, false);
  }

  protected internal void fireError(string inMessage, int inErrorCode, int inRestoreState, string inFileName, bool ignoreError){
    // cancel starts as ContinueOnError or ignoreError, and the Error handler may change it. If it
    // ends false the error is thrown; without an eventSink the start value decides.
    bool[] cancel = new bool[] {(_ContinueOnError || ignoreError)};

    fireError(inMessage, inErrorCode, inRestoreState, inFileName, cancel);
    if(!cancel[0]) {
      throw new Zy(inErrorCode, inMessage);
    }

  }

  private void clearContext() {
  }

  protected internal void setInputStream(byte[] rawData) {
    // Byte input replaces any archive file name, after a busy check and resetVars.
    if (isBusy()) throwError(125, "Component is busy.");
    resetVars();
    inputStream = new DGH(rawData);
    _ArchiveFile = "";
  }

  public virtual void setInputStream(DGm _inputStream) {
    inputStream = _inputStream;
  }

  public virtual DGm getInputStream() {
    return inputStream;
  }

  public virtual void setOutputStream(DGm pOutputStream) {
    outputStream = pOutputStream;
  }

  protected internal void resetVars() {
    // Closes the archive only when RestoreState is not 0, ignoring IOExceptions while closing, and
    // then sets the state to 0.
    if (RestoreState != 0){
      try { 
      closeArchive();
      } catch(System.IO.IOException){
      }
    }
    RestoreState = 0;
  }

  public override void Yb(bool aBeingDestroyed) {
    // On destruction the archive is closed, ignoring errors, unless dvq is set; the base cleanup
    // runs in every case.
    if (aBeingDestroyed && !dvq) {
      try {
        closeArchive();
      } catch(System.Exception) {
      }
    }
    base.Yb(aBeingDestroyed);
  }

  public long get_BytesTransferred() {
    return StreamCount;
  }
  public void set_BytesTransferred(long bytesTransferred) {
    StreamCount = bytesTransferred;
  }

  public long get_OrigFileSize() {
    return _OrigFileSize;
  }
  public void set_OrigFileSize(long origFileSize) {
    _OrigFileSize = origFileSize;
  }

  public int get_CompressionLevel() {
    return _CompressionLevel;
  }
  public virtual void set_CompressionLevel(int compressionLevel) {
    // Clamps to the range 0 to 6, so 9 becomes 6 and -2 becomes 0.
    _CompressionLevel = compressionLevel;
    if (_CompressionLevel < 0) _CompressionLevel = 0;
    if (_CompressionLevel > 6) _CompressionLevel = 6;
  }
  
  public void set_ContinueOnError(bool continueOnError) {
    _ContinueOnError = continueOnError;
  }

  public void set_WriteToProgressEvent(bool writeToProgressEvent) {
    if (isBusy()) throwError(125, "Component is busy.");
    _WriteToProgressEvent = writeToProgressEvent;
  }
  
  public bool get_WriteToProgressEvent() {
    return _WriteToProgressEvent;
  }

  protected internal void setEncoding(string encoding) {
    _Encoding = encoding;
  }

  public virtual void set_ArchiveFile(string file) {
    if (isBusy()) throwError(125, "Component is busy.");
    _ArchiveFile = file;
  }

  public string get_ArchiveFile() {
    return _ArchiveFile;
  }

  public virtual void Abort() {
    Canceled = true;
  }

  /// <summary>
  /// filename works in both directions: the Overwrite handler may rename the target, and the final
  /// name is left in filename[0]. The result says whether writing may go ahead.
  /// </summary>
  internal bool checkOverwrite(string[] filename, int index, bool append) {
    bool overwrite = false;
    string original = filename[0];
    DGO file = new DGO(filename[0]);
    // A missing file may always be written. For an existing one the handler starts from
    // _OverwriteExisting, and any rename also counts as permission.
    if (!file.n()) overwrite = true;
    else {
      bool[] allow = new bool[1];
      allow[0] = _OverwriteExisting;
      fireOverwrite(filename, allow);
      overwrite = !original.Equals(filename[0]) || allow[0];
    }
    // The possibly new name is checked again, because a renamed target may itself exist.
    file = new DGO(filename[0]);
    if (file.n() && overwrite) {
      if ((file.x() & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
        // With _OverwriteReadOnlyFiles the read-only flag is cleared and the file is deleted with
        // B(); otherwise writing is refused, and fireError throws unless ContinueOnError is set.
        if (_OverwriteReadOnlyFiles) {
          file.Q(file.x() & ~FileAttributes.ReadOnly);
          file.B();
        }
        else {
          overwrite = false;
          fireError("File " + filename[0] + " exists and is readonly.", 112, index, filename[0]);
        }
      }
    }
    if (overwrite && !append) {
      // Opening and closing a DGi tests that the target can be written; an IOException is reported
      // and yields false.
      try {
        DGi test = new DGi(filename[0]);
        test.Yb();
      }
      catch (System.IO.IOException e) {
        fireError("Unable to write file: " + Zy.i(e), 112, index, filename[0]);
        return false;
      }
    }
    return overwrite;
  }

  protected internal virtual bool checkOutputFile() {
    if (isBusy()) throwError(125, "Component is busy.");
    StreamCount = 0;
    Canceled = false;
    // Without an archive file the output must go to outputStream or to progress events, or error
    // 119 is raised.
    if(_ArchiveFile.Equals("")) {
      if(outputStream == null) {
        if(!_WriteToProgressEvent) {
          throwError(119, "No output would be produced. Specify an archive or enable streaming.");
        }
      }
      return true;
    }
    else {
      try {
        string[] tmpcall = new string[1];
        tmpcall[0] = _ArchiveFile;
        bool canWrite = checkOverwrite(tmpcall,0,false);
        _ArchiveFile = tmpcall[0];
        // The archive's directory is created only when the file may be written.
        if (canWrite) {
          directoryCheck(_ArchiveFile);
        }
        return canWrite;
      }
      catch(System.IO.IOException e){
        ExceptionMessage(e);
        return false;
      }
    }
  }
  // makes sure that the directory part of the given filename exists,
  // and if not that creates it.
  protected internal void directoryCheck(string fileName) {
    string sDirectory = getDirectory(fileName); // get the directory part of the filename
   
    if (sDirectory == null || sDirectory.Length == 0) return;  // no directory part in filename

    DGO zDir = new DGO(sDirectory);

    if (!zDir.n() && !createDirectories(sDirectory)){
      throwError(113,"Failed to create necessary directories.");
    }
  }

  // called from directoryCheck
  private bool createDirectories(string sDirectory) {
    try {
      string sDirectoryOS = new DGO(sDirectory).y();
      // Any failure, including an invalid path, becomes false so that directoryCheck can raise
      // error 113.
      Directory.CreateDirectory(Path.GetFullPath(sDirectoryOS));
    }
    catch(System.Exception) {
      return false;
    }
    return true;
  }
  
  internal bool storeInArchive(string smFileName, string storedName, DGm inputIn, long lastMod, int fileIndex, bool useMergeExtract, DGm outputIn) {
    // With no file name the data can only go to progress events, so without them the entry is not
    // stored and false is returned.
    if (smFileName.Equals("") && !_WriteToProgressEvent)
      return false;
    DGm outputStreamLocal = outputIn;
    // A local file is opened only when writing to files and no output stream was passed;
    // extracting onto the archive itself is refused.
    if (!smFileName.Equals("") && _WriteToFile && outputIn == null){
      if (!_ArchiveFile.Equals(""))
        if ((new DGO(smFileName).y()).Equals(new DGO(_ArchiveFile).y()))
          throw new System.IO.IOException("Archive may not be overwritten when decompressing.");
      string[] tmpcall = new string[1];
      tmpcall[0] = smFileName;
      if (!checkOverwrite(tmpcall, fileIndex, useMergeExtract)) return false; // File will not overwrite, no exception
      smFileName = tmpcall[0];
      // useMergeExtract passes append mode to DGi, so merged entries add to the same file.
      outputStreamLocal = new DGQ(new DGi(smFileName, useMergeExtract));
    }
    try{
      byte[] buffer = new byte[DVi.bufferSize];
      int readLen = 0;
      int writtenTot = 0;
      int total = 0;
      if(_CheckSize)
        total = inputIn.Yp();
      while ((readLen = inputIn.Iv(buffer, 0, buffer.Length)) > 0) {
        // After a cancel the loop keeps reading without writing or reporting, which drains the
        // input.
        if(Canceled) {
          continue;
        }
        // For a DOG input the count is read from YX() instead of summing the bytes read, unless
        // countUncompressed returns true.
        if (inputIn is DOG && !countUncompressed())
          StreamCount = ((DOG)inputIn).YX();
        else
          StreamCount += readLen;
        if (_WriteToProgressEvent) {
          fireProgress(buffer, readLen, storedName, StreamCount);
        }
        else {
          fireProgress(null, 0, storedName, StreamCount);
        }
        writtenTot += readLen;
        if (outputStreamLocal != null)
          outputStreamLocal.Iq(buffer,0,readLen);
        V(0);
      }
      // With a zero original size the loop's percent stays 0, so a single event reports 100
      // directly.
      if(_OrigFileSize == 0) {
        // no data was written out
        fireProgress(ZN.dve, storedName, 0, 100);
      }
      // The size check applies only with _CheckSize and without a cancel. This fireError overload
      // starts cancel at false, so only a handler that sets it avoids error 156.
      if(_CheckSize && writtenTot != total && !Canceled) {
        bool[] cancel = new bool[1];
        string message = "Unexpected EOF in archive.";
        fireError(message, 156, fileIndex, smFileName, cancel);
        if(!cancel[0]) {
          throwError(156, message);
        }
      }
    }catch(Exception e){
      try {
        // Only an output stream opened here is closed; a caller's stream is left open.
        if (outputStreamLocal != null && outputIn == null) outputStreamLocal.Yb();
      }
      catch (System.Exception) {}

      ExceptionMessage(e);
    }
    try {
      // DOk and DVH inputs stay open, so an archive reader survives for its next entry; other
      // inputs are closed here.
      if (!(inputIn is DOk) && !(inputIn is DVH))
        inputIn.Yb();
    }
    catch (Zy e) {
      //closing input did not work
      try {
        if (outputStreamLocal != null && outputIn == null) outputStreamLocal.Yb();
      }
      catch (System.Exception) {}
      // Closing can raise Zy 127 for a bad CRC. That is reported unless canceled and thrown unless
      // errors continue, while any other code is rethrown.
      if (e.P() == 127) {
        if (!Canceled) fireError("The CRC checksum is incorrect.", 127, fileIndex, smFileName);
      }
      else {
        throw e;
      }
    }

    // Only create new file if outputIn is null, no need to set anything in archive
    if (!smFileName.Equals("") && _WriteToFile && outputIn == null) {
      outputStreamLocal.Yb();

      // Delete and quit if canceled
      if(Canceled && _DeleteOnAbort) {
        // A canceled extraction deletes the partial file when _DeleteOnAbort is set and returns
        // true; without that setting the file stays and still gets its time set.
        try {
          new DGO(smFileName).B();
        } catch(System.Exception) {}
        return true;
      }

      // Move on to setting modify time
      if(_PreserveModifiedTime) {
        try {
          // A false result and an exception from s() both raise error 128 through fireError.
          bool ret = new DGO(smFileName).s(lastMod);
          if(!ret) fireError("Unable to set file date.", 128, fileIndex, smFileName); 
        }
        catch(Exception) {
          fireError("Unable to set file date.", 128, fileIndex, smFileName); 
        }
      }
    }
    return true;
    
  }
  
  protected internal override string Yp(Zb propID) {
    if (propID.t("encoding")) {
      // propID.y() decides between returning the current value as text and assigning it from
      // propID; other names go to the base Yp.
      if (propID.y()) return _Encoding; else setEncoding(propID.d());
    }
    else if (propID.t("overwritereadonlyfiles")) {
      if (propID.y()) return _OverwriteReadOnlyFiles.ToString() ?? ""; else _OverwriteReadOnlyFiles = propID.A();
    }
    else if (propID.t("DeleteOnAbort")) {
      if (propID.y()) return _DeleteOnAbort.ToString() ?? ""; else _DeleteOnAbort = propID.A();
    }
    else if (propID.t("CloseStreamAfterCompress")) {
      if (propID.y()) return _CloseStreamAfterCompress.ToString() ?? ""; else _CloseStreamAfterCompress = propID.A();
    }
    else if (propID.t("CloseStreamAfterExtract")) {
      if (propID.y()) return _CloseStreamAfterExtract.ToString() ?? ""; else _CloseStreamAfterExtract = propID.A();
    }
    else if (propID.t("WriteToFile")) {
      if (propID.y()) return _WriteToFile.ToString() ?? ""; else _WriteToFile = propID.A();
    }
    else if (propID.t("PreserveModifiedTime")) {
      if (propID.y()) return _PreserveModifiedTime.ToString() ?? ""; else _PreserveModifiedTime = propID.A();
    }
    else if (propID.t("fileHashAlgorithm")) {
      if (propID.y()) return _FileHashAlgorithm ?? ""; else _FileHashAlgorithm = propID.Q();
    }
    else if (propID.t("CheckForFileLocks")) {
      if (propID.y()) return _CheckForFileLocks.ToString() ?? ""; else _CheckForFileLocks = propID.A();
    } else return base.Yp(propID);
    return "";
  }

  public void fireProgress(byte[] buffer, int length, string operation, long count) {
    long percent = 0;
    // percent is 100 * count / _OrigFileSize in long arithmetic, so 3000 of 12000 gives 25; with a
    // zero size it stays 0.
    if(_OrigFileSize != 0)
      percent = 100 * count/_OrigFileSize;
    // A partly filled buffer is copied into an array of exactly length bytes, so 100 bytes read
    // into a 4096-byte buffer arrive as 100; a length of 0 passes buffer unchanged.
    if(length != 0 && length < buffer.Length){
      byte[] newBuffer = new byte[length];
      DGV.e(buffer, 0, newBuffer, 0, length);
      fireProgress(newBuffer, operation, count, (int)percent);
    }
    else
      fireProgress(buffer, operation, count, (int)percent);
  }

  /// <summary>
  /// This and the Fire methods below do nothing when no eventSink was supplied; the bool[]
  /// arguments let handlers answer back.
  /// </summary>
  protected internal virtual void fireProgress(byte[] buffer, string operation, long count, int percent) {
    if (eventSink != null) eventSink.FireProgress(buffer, operation, count, percent);
  }
  
  public void fireOverwrite(string[] filename, bool[] overwrite) {
    if (eventSink != null) 
      eventSink.FireOverwrite(filename, overwrite);
  }

  public void fireError(string message, int errorCode, int restoreState, string fileName, bool[] cancel) {
    if (eventSink != null) 
      eventSink.FireError(message, errorCode, restoreState, fileName, cancel);
  }

  public void FireBeginFile(int restoreState, bool[] cancel) { 
    if (eventSink != null) 
      eventSink.FireBeginFile(restoreState, cancel);
  }

  public void FireEndFile(int restoreState) { 
    if (eventSink != null)
      eventSink.FireEndFile(restoreState);
  }

  protected internal string resolve(string name) {
    return name.Replace('/', separator);
  }

  protected internal string relativize(string name) {
    // Drops everything through the last ':' via ZG.r, then turns the platform separator into /;
    // for C:\dir\a.txt the ':' is at index 1, so ZG.r starts at 2.
    int index = name.LastIndexOf(':');
    if(!(index == -1))
      name = ZG.r(name, index+1);

    return name.Replace(separator, '/');
  }

  protected internal string getDirectory(string file) {
    int separatorIndex = lastIndexOfFileSeparator(file);

    // Index 0 keeps just the leading separator, and no separator gives empty. A separator right
    // after ':' is kept, so C:\a.txt gives C:\; otherwise the text before the last separator is
    // returned.
    if(separatorIndex == 0) return ZG.H(file, 0, 1);
    else if(separatorIndex == -1) return "";
    else if(separatorIndex > 1 && file[separatorIndex - 1] == ':') return ZG.H(file, 0, separatorIndex+1);
    else return ZG.H(file, 0, separatorIndex);
  }

  protected internal string unescape(string name) {
    // Removes the backslash before [ and ], so \[x\] becomes [x].
    return name.Replace("\\[", "[").Replace("\\]", "]");
  }

  protected internal string stripPath(string name) {
    int separatorIndex = lastIndexOfFileSeparator(name);

    if(separatorIndex == -1) {
      return name;
    }
    else
      return ZG.r(name, separatorIndex+1);
  }

  protected internal int lastIndexOfFileSeparator(string name) {
    int lswindows = name.LastIndexOf('\\');
    int lsunix = name.LastIndexOf('/');

    // The later of \ and / wins; -1 means neither occurs.
    if(lswindows > lsunix) lsunix = lswindows;

    return lsunix;
  }

  protected internal virtual bool countUncompressed() {
    // A true result makes storeInArchive sum the bytes read even for DOG inputs.
    return false;
  }
}
}
