/*
 * Compresses one source into an archive and extracts the entries of an archive, tracking progress
 * and busy state through the DVi base. Compression reads the stream given by LoadStream, or else
 * the file _fileName, in bufferSize chunks and feeds them to a DVC writer aimed at outputStream or
 * the archive file. Extraction goes through openArchive, which builds a DVH reader over
 * inputStream or the archive file, then prepareArchive, then extractEntry, which names the output
 * with getOutputFileName and copies the entry through storeInArchive. The reader, fileIndex and
 * archiveOpened are shared across these calls, and RestoreState is 2 while compressing and 3 while
 * extracting.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.ComponentModel;

using ipz220c;

namespace ipz220c{
internal sealed class DVX : DVi, DOQ {
  //properties
  private int _BlockSize = 9;
  private bool _MergeExtractedData = false;

  //variables
  private int fileIndex  = 0;
  private bool archiveOpened = false;
  private string _fileName = "";
  private string _extractPath = "";
  private DGm fileInputStream = null;
  private DVH archive = null;
  private byte[] _StreamData = ZN.dve;
  
  
  //construction/destruction
  public DVX(object bi, object cp) : base(cp) {
    if (bi is DOb) {
     eventSink = (DOb)bi;
    }
  }
  
  //methods
  protected internal override string Yp(Zb propID) {
    if (propID.t("writetoprogressevent")) {
      // In each branch propID.y() decides between returning the current value as text and
      // assigning it from propID; names not matched here go to DVi.Yp.
      if (propID.y()) return get_WriteToProgressEvent().ToString() ?? ""; else set_WriteToProgressEvent(propID.A());
    } else if (propID.t("BlockSize")) {
      if (propID.y()) return _BlockSize.ToString() ?? ""; else _BlockSize = propID.n();
    } else if (propID.t("MergeExtractedData")) {
      if (propID.y()) return _MergeExtractedData.ToString() ?? ""; else _MergeExtractedData = propID.A();
    } else return base.Yp(propID);
    return "";
  }

  public String get_FileName() {
    return _fileName;
  } 

  public void set_FileName(string name) {
    // Only a running compression (state 2) blocks this; any / in the name becomes the platform
    // separator.
    if (RestoreState == 2) throwError(125, "Component is busy.");
    _fileName = resolve(name);
  }
  
  public void setFileInputStream(DGm newInput) {
    fileInputStream = newInput;
  }

  public override void set_ArchiveFile(string file) {
    base.set_ArchiveFile(file);
    closeArchive();
  }

  public void Load(byte[] rawData) {
    if (isBusy()) throwError(125, "Component is busy.");
    resetVars();
    // Load feeds extraction through inputStream and clears the archive file name; LoadStream
    // instead feeds compression through fileInputStream.
    setInputStream(rawData);
    _ArchiveFile = "";
  }

  public void LoadStream(byte[] b) {
    if (isBusy()) throwError(125, "Component is busy.");
    resetVars();
    DGm inputStream = new DGH(b);
    // Keeps the bytes so GetStreamData can hand them back; GetStreamData returns ZN.dve when this
    // is null.
    _StreamData = b;
    setFileInputStream(inputStream);
  }

  public byte[] GetStreamData() {
    if (_StreamData == null) return ZN.dve; else return _StreamData;
  }

  public override void setInputStream(DGm newInput) {
    inputStream = newInput;
    // Dropping the current reader makes the next openArchive build a new one over this stream.
    closeArchive();
  }
  
  public String get_ExtractPath() {
    return _extractPath;
  }

  public void set_ExtractPath(string outputPath) {
    _extractPath = resolve(outputPath);
    // An empty path stays empty; a path not already ending in / or \ gets the platform separator,
    // so out becomes out plus the separator.
    if(!outputPath.Equals("") && !isDirectoryEnd(outputPath))
      _extractPath = _extractPath + DVi.separator.ToString();
  }

  public void Compress() {
    if(isBusy()) {throwError(125, "Component is busy.");}  
    Canceled = false;
    compress(false);
  }

  public void CompressAppend() {
    if(isBusy()) {throwError(125, "Component is busy.");}
    Canceled = false;
    compress(true);
  }

  public void Decompress() {
    base.r();
    openArchive();
    base.r();
    Canceled = false;
    // Each pass extracts one entry; DecompressNext nulls archive after the last entry, which ends
    // the loop.
    while (hasMoreEntries()) {
      prepareArchive();
      DecompressNext();
      if (archive == null) break;
    }
    try {
      if (archive != null)
        archive.Yb();
    } catch (System.Exception) {}
  }

  public void DecompressNext() {
    if (isBusy()) {throwError(125, "Component is busy.");}
    Canceled = false;
    prepareArchive();
    extractEntry();
    // State 0 leaves the archive open for a further DecompressNext; after the last entry the state
    // is 1 and the reader is closed and dropped.
    if (hasMoreEntries()) {
      RestoreState = 0; 
    }
    else {
      RestoreState = 1;
      if (archive != null) archive.Yb();
      archive = null;
    }
  }

  public void Reset() {
    set_ArchiveFile("");
    set_ContinueOnError(false);
    set_WriteToProgressEvent(false);
    set_ExtractPath("");
    setEncoding("");
    Canceled = false;
    archiveOpened = false;
    fileIndex = 0;
    fileInputStream = null;
    _fileName = "";
    _BlockSize = 9;
    _StreamData = ZN.dve;
  }
  
  protected internal override void closeArchive() {
    if (archive != null) {
      try {
        // The reader is dropped in finally even when closing fails, and such a failure reaches the
        // caller as Zy.
        archive.Yb();
      } catch (System.Exception e) {
        throw new Zy(e);
      } finally {
        archive = null;
      }
    }
  }

  public bool hasMoreEntries() {
    try {
      // Opening failures are swallowed here, so a missing or unreadable archive just reports no
      // more entries.
      openArchive();
    } catch (Zy) {}
    return archive != null ? archive.J() : false;
  }

  public void prepareArchive() {
    if (isBusy()) throwError(125, "Component is busy.");
    if (inputStream == null && _ArchiveFile.Equals("")) {
      throwError(119, "A valid archive filename must be specified.");
    }
    if (!archiveOpened) {
      try {
        openArchive();
        if (hasMoreEntries()) archive.k();
        archiveOpened = true;
      } catch (Zy e) {
        // On failure a reader opened from a file is closed, while a caller's stream is left open;
        // in both cases the reader is dropped before the error is rethrown.
        if (archive != null) {
          if (inputStream == null) archive.Yb();
          archive = null;
        }
        throw e;
      }
    }
  }

  public void IM(byte[] buffer, int offset, int length) {
    // compress hands this object to DVC only when _WriteToProgressEvent is set, and in that mode
    // its read loop fires no progress itself; this method forwards the given buffer with the
    // archive name and the current StreamCount.
    fireProgress(buffer, length, _ArchiveFile, StreamCount);
  }

  private void compress(bool append) {
    StreamCount = 0;
    DGm input = fileInputStream;
    DGm outputstream = outputStream;
    DVC compressor = null;
    try {
      // A BeginFile handler can set cancel[0] to skip the whole compression; the finally block
      // still returns the state to 1.
      bool[] cancel = new bool[1]; 
      FireBeginFile(0, cancel);
      if (cancel[0]) return;
    
      checkArchiveFile(append);
    
      if (input == null)
        input = new DGX(_fileName);
      _OrigFileSize = input.Yp();
      RestoreState = 2;
      // For an append to an existing file this records its length, so a canceled run can be cut
      // back to it; the value -1 means the file is deleted instead.
      long originalLength = append && File.Exists(_ArchiveFile) ? new FileInfo(_ArchiveFile).Length : -1L;
  
      if (outputstream == null) {
        outputstream = _ArchiveFile.Equals("") ? null 
                                : new DGi(_ArchiveFile, append);
      }
      compressor = new DVC(outputstream, _BlockSize, _WriteToProgressEvent ? this : null);
      byte[] buffer = new byte[DVi.bufferSize];
      int readlen;
      // Reading stops at the end of the input or as soon as Abort sets Canceled.
      while ((readlen = input.Iv(buffer, 0, DVi.bufferSize)) > 0 && !Canceled)
      {
        StreamCount += readlen;
        if (!_WriteToProgressEvent) {
          fireProgress(null, 0, _ArchiveFile, StreamCount);
        }
        compressor.Ij(buffer, 0, readlen);
        V(0);
      }
      input.Yb();
      compressor.W();

      // An output stream supplied by the caller is closed only when _CloseStreamAfterCompress is
      // set; a file opened here is always closed.
      if ((outputStream == null) || _CloseStreamAfterCompress) {
        if (outputstream != null)
          outputstream.Yb();
      }
      // Deleting a partial archive relies on _ArchiveFile, so a stream-only target is not removed.
      // After an append only the appended data is removed.
      if (Canceled && _DeleteOnAbort) {
        if (originalLength < 0) new DGO(_ArchiveFile).B();
        else using (FileStream fs = new FileStream(_ArchiveFile, FileMode.Open)) fs.SetLength(originalLength);
        Canceled = false;
      }
      FireEndFile(0);
      V(0);
    } 
    catch (System.Exception e){
      try {
        if (input != null) input.Yb();
        if (outputstream != null) outputstream.Yb();
        if (compressor != null) compressor.W();
      }
      catch(System.Exception){}
      ExceptionMessage(e);
    } finally {
      RestoreState = 1;
    }
    
  }

  private void extractEntry() {
    if (inputStream == null && _ArchiveFile.Equals("")){
      throwError(119, "A valid archive stream or filename must be specified.");
    }
	
    // _fileName temporarily holds the output name so the BeginFile handler can see and change it;
    // finally restores the caller's value.
    string oldFileName = _fileName;
    string outputName = getOutputFileName();
    _fileName = outputName;
    try {
      StreamCount = 0;
       
      openArchive();
      
      _OrigFileSize = archive.u();
      if (hasMoreEntries())
        archive.k(false);
      RestoreState = 3;
      bool[] cancel = new bool[1]; 
      string nameBefore = _fileName;
      FireBeginFile(fileIndex, cancel);
      // When ZG.H reports that the handler changed _fileName, the output name is rebuilt from the
      // new value.
      if (!ZG.H(_fileName, nameBefore)){
        outputName = getOutputFileName();
      }
      bool aCancel = cancel[0];
      // A canceled or unwritten entry is still read through, so the reader stays positioned at the
      // next entry.
      if (aCancel) 
        skipEntry();
      else {
      
        long ct = DGD.MZ(System.DateTime.Now.Ticks);
      
        // Entries after the first are appended to the same output when _MergeExtractedData is set;
        // the current time from DGD.MZ becomes the modification time.
        if(!storeInArchive(outputName, outputName, archive, ct, 0, fileIndex != 0 && _MergeExtractedData, null))
          skipEntry();
      }
    
      if(!Canceled && !aCancel) {
        FireEndFile(fileIndex);
        V(0);
      }
      
      fileIndex++;
    }catch(System.Exception e){
      try {
           
        if (archive != null) archive.Yb();
        archive = null;
      }
      catch(System.Exception) {}
      ExceptionMessage(e);
    } finally {
      _fileName = oldFileName;
      RestoreState = 1;
      // archiveOpened is cleared after every entry so prepareArchive runs its setup again before
      // the next one.
      archiveOpened = false;
    }
  }

  //private methods
  private bool isDirectoryEnd(string name)
  {
    if (name.Length == 0) return false;
    char lastChar = name[name.Length - 1];
    return lastChar == '/' || lastChar == '\\';
  }

  private void checkArchiveFile(bool append) {
    if (!_ArchiveFile.Equals("")) {
      string archivePath, sourcePath;
      if (!append) {
        string[] tmpcall = new string[1];
        tmpcall[0] = _ArchiveFile;
        // Without append, the overwrite check may rename the target through the Overwrite event,
        // and the new name is written back to _ArchiveFile.
        checkOverwrite(tmpcall, 0, false);
        _ArchiveFile = tmpcall[0];
      }
      archivePath = new DGO(_ArchiveFile).y();
      sourcePath = fileInputStream == null ? new DGO(_fileName).y() : "";
      // Both paths come from DGO.y(); with a source stream the source path is empty, so the check
      // only triggers for file sources.
      if (archivePath.Equals(sourcePath)) {
        throwError(112, "File cannot be compressed to itself.");
      }
    }
  }

  private void skipEntry() {
    if (archive != null) {
      // Reads until YS() returns -1, discarding the rest of the current entry.
      while (archive.YS() != -1) { }
    }
  }

  private void openArchive() {
    // Runs only when there is no reader. A stream source wins over the file name, and with neither
    // the reader stays null; fileIndex and archiveOpened are reset in every case.
    if (archive == null){
      try {
        if (inputStream != null) {
          archive = new DVH(inputStream);
          archive.x(_CloseStreamAfterExtract);
        }
        else if (_ArchiveFile.Length > 0) {
          DGO file = new DGO(_ArchiveFile);
          archive = new DVH(new DGX(_ArchiveFile), file.V());
        }
      }
      catch (System.IO.IOException e) {
        try {
          if (archive != null) {
            archive.Yb();
          }
        }
        catch (System.Exception) { }
        throw new Zy(e);
      }
      fileIndex = 0;
      archiveOpened = false;
    }
  }


  private string getOutputFileName() {
    // Without an extract path or a file name this returns empty, which storeInArchive skips unless
    // progress streaming is on.
    if((_extractPath.Length == 0) && (_fileName.Length == 0))
      return "";
    string combined = "";
    if(_extractPath.Length > 0) {
      directoryCheck(_extractPath);
      combined = _extractPath;
    }
    
    string fileDirectory = getDirectory(_fileName);
    if(_extractPath.Length == 0 && _fileName.Length > 0) {
     combined = combined + _fileName;
    }
    else {
      // A bare file name is used as the entry name; otherwise the name comes from the archive
      // file, and entries after the first get an index prefix unless merging. With extract path
      // out, archive data/log.txt.bz2 and fileIndex 1, the result is out, then 1_, then
      // log.txt.bz2 with its .bz2 cut by ZG.H.
      bool nameOnly = (fileDirectory.Length == 0 && _fileName.Length > 0);
      string name = stripPath(nameOnly ? _fileName : _ArchiveFile);
      if (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bz2", System.StringComparison.Ordinal)) name = ZG.H(name,0,name.Length-4);
      if((fileIndex > 0) && !nameOnly && !_MergeExtractedData)
        combined = combined + fileIndex.ToString() + "_";

      combined = combined + name;
    }
    if(combined.Length == 0) combined = "noname";
    return combined;
  }
}
}
