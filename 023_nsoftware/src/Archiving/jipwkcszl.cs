/*
 * Wraps single-file compression and decompression in a component. CompressionComponent either
 * streams a file, buffer or source through a CompressionWriter (method 0) or hands it to LzwCodec
 * (method 1). For extraction it walks an ArchiveReader entry by entry through OpenReader,
 * HasNextEntry, ResolveEntry and ExtractEntry. LzwCodec codes variable-width LZW in the Unix
 * compress layout, and BitBuffer supplies the decoder with bit-packed codes. ManifestArchive
 * extends ArchiveBase so that META-INF/ and META-INF/MANIFEST.MF entries exist at the front of the
 * entry list before the base compressor runs. The reader, entryIndex and entryResolved are shared
 * by the extraction methods, so ResolveEntry must run before an entry's names are read.
 */
using System;
using System.IO;
using System.Globalization;
using System.ComponentModel;

namespace Archiving
{
 /// <summary>
 /// Holds the state for one operation: the names and source used when compressing, and the reader
 /// and entry cursor used when extracting. Most public methods report error 125 when d() is true,
 /// before they change that state.
 /// </summary>
 internal sealed class CompressionComponent : ComponentBase, IByteWriter {
  
  /// <summary>
  /// Only a ProgressListener is kept as emx; any other listener object is ignored.
  /// </summary>
  public CompressionComponent(object listener, object owner) : base(owner) {
   if (listener is ProgressListener) {
    emx = (ProgressListener)listener;
   }
  }

  /// <summary>
  /// Zero-based number of the current entry; it advances only when ExtractEntry finishes an entry
  /// without emr being set.
  /// </summary>
  private int entryIndex = 0;
  /// <summary>
  /// True once ResolveEntry has filled the names for the current entry. ExtractEntry clears it so
  /// that the next call moves on, and a newly built reader clears it too.
  /// </summary>
  private bool entryResolved = false;
  private ArchiveReader reader = null;
  protected internal string BaseDirectory = "";
  private int compressionMethod = 0;
  private ArchiveStream2 inputSource = null;
  private byte[] archiveData = null;
  /// <summary>
  /// Restored to ByteConstants.w by Reset; GetBuffer also returns that value in place of null.
  /// </summary>
  private byte[] inputBuffer = ByteConstants.w;
  private bool suggestCompressedName = false;
  private string fileComment = "";
  private string outputFileName = "";
  private string inputFileName = "";
  private long fileTime = 0;

  /// <summary>
  /// IByteWriter callback used when the CompressionWriter is given this component; it passes the
  /// buffer and count to X together with end and the running total enb.
  /// </summary>
  public void WriteChunk(byte[] buffer, int offset, int count) {
   X(buffer, count, end, enb);
  }


  /// <summary>
  /// The name of the output file.
  /// </summary>
  public string GetOutputFileName()  {
    return outputFileName;
  }

  public void SetOutputFileName(string name) {
   if (d()) h(125,"Component is busy.");
    
   outputFileName = G(name);
  }

  /// <summary>
  /// Contains the name of the input file.
  /// </summary>
  public string GetInputFileName()  {
    return inputFileName;
  }

  public void SetInputFileName(string name) {
   if (Y == 2) h(125,"Component is busy.");
   inputFileName = base.e(name);
  }

  /// <summary>
  /// Once an entry is resolved the size comes from the reader; otherwise it is the length of the
  /// input file on disk, or -1 when ArchivePath.p() is false for it.
  /// </summary>
  public long GetUncompressedSize()  {
   if (entryResolved && reader != null) return reader.s();
   else {
    ArchivePath path = new ArchivePath(GetInputFileName());
    if (path.p()) return path.b();
    else return -1L;
   }
  }

  public int GetCompressionMethod()  {
   return compressionMethod;
  }

  public void SetCompressionMethod(int method) {
   // Values other than 0 and 1 are ignored and the previous method stays; 1 sends Compress,
   // ExtractAll, ExtractEntry and ResolveEntry down the LZW path.
   if (method == 0 || method == 1)
    compressionMethod = method;
  }

  /// <summary>
  /// X() runs before the buffer is installed; the buffer is then wrapped in a MemoryByteSource that
  /// becomes inputSource, so Compress reads from memory instead of from inputFileName.
  /// </summary>
  public void SetInputBuffer(byte[] buffer) {
   if (d()) h(125,"Component is busy.");
   X();
   ArchiveStream2 source = new MemoryByteSource(buffer);
   inputBuffer = buffer;
   SetInputSource(source);
  }

  /// <summary>
  /// The in-memory input buffer.
  /// </summary>
  public byte[] GetBuffer()  {
    if (inputBuffer == null) return ByteConstants.w;
    else return inputBuffer;
  }
  

  /// <summary>
  /// Builds the reader lazily, taking sources in priority order: the stream emv, then the file
  /// named by end, then archiveData. If none is available, reader stays null and callers must check
  /// it.
  /// </summary>
  private void OpenReader() {
    // Create the reader and initialize fields.
    if (reader == null) {
      try {
        if (emv != null) {
          reader = new ArchiveReader(emv);
          reader.M(T);
        }
        else if (end.Length > 0)
          reader = new ArchiveReader(new EntryInputStream(end));
        else if (archiveData != null && archiveData.Length != 0)
          // memory supplied by user
          reader = new ArchiveReader(new MemoryByteSource(archiveData));
      }
      catch (IOException ex) {
        // A reader that was partly set up is closed, a second IOException is ignored, and the
        // original error is rethrown wrapped in ArchiveException2.
        try { if (reader != null) reader.EH(); } catch(IOException) { }
        throw new ArchiveException2(ex);
      }
      // The cursor is reset only when a new reader is built; a reader that is still open keeps its
      // position.
      entryIndex = 0;
      entryResolved = false;
    }
  }
    
  /// <summary>
  /// Returns whether another entry is available in the archive.
  /// </summary>
  public bool HasNextEntry() {
    // Errors while opening are swallowed here, so an archive that is missing or unreadable simply
    // reports no further entries.
    try {
      OpenReader();
    } catch(ArchiveException2) { }
    return ((reader != null) && !reader.i()) ? reader.d() : false;
  }

  /// <summary>
  /// Each matched setting returns its current value when query.X() is true and otherwise stores the
  /// new one and returns "". FileDecompressedSize has no setter, so setting it falls through to
  /// base.ED.
  /// </summary>
  protected internal override string ED(PropertyQuery query) {
    if (query.y("writetoprogressevent")) {
      if (query.X()) {
        return e().ToString();
      }
      X(query.t());
    }
    else if (query.y("FileComment")) {
      if (query.X()) {
        return fileComment;
      }
      fileComment = query.y();
    }
    else if (query.y("FileDecompressedSize") && query.X()) {
      return GetUncompressedSize().ToString();
    }
    else if (query.y("SuggestCompressedName")) {
      if (query.X()) {
        return suggestCompressedName.ToString();
      }
      suggestCompressedName = query.t();
    }
    else {
      return base.ED(query);
    }
    return "";
  }

  /// <summary>
  /// The base is closed first and the in-memory archive dropped. reader is nulled in finally, so
  /// even a failed close leaves nothing for OpenReader to reuse.
  /// </summary>
  public override void EH(string value) {
   base.EH(value);
   archiveData = null;
   if (reader != null) {
    try {
     reader.EH();
    }
    catch (IOException ex) {
     throw new ArchiveException2(ex);
    } finally {
     reader = null;     
    }
   }
  }

  /// <summary>
  /// X() runs first; end is then cleared so that OpenReader picks archiveData unless emv is set.
  /// </summary>
  public void SetArchiveBuffer(byte[] buffer) {
   if (d()) h(125,"Component is busy.");
   X();                      
   archiveData = buffer;
   end = "";
  }


 /// <summary>
 /// Appends ComponentBase.emy when the path is not empty and ends in neither '/' nor '\\'; "out"
 /// gets the separator, "out/" is kept as it is. This lets extraction join BaseDirectory and the
 /// entry name directly.
 /// </summary>
 public void SetBaseDirectory(string path) {
  BaseDirectory = base.e(path);
  if (!path.Equals("") && !EndsWithSeparator(path)) BaseDirectory += ComponentBase.emy.ToString();  
 }
 
 /// <summary>
 /// The path under which to decompress the archive entries.
 /// </summary>
 public string GetBaseDirectory() {
  return BaseDirectory;
 }
 
 protected internal bool EndsWithSeparator(string path) {
   if (path.Length == 0) return false;
   else {
    char last = path[path.Length - 1];
    return (last == '/' || last == '\\');
   }
  }   
  
 public long GetFileSize()  {
   return TimeConverter2.v(fileTime);
 }

  /// <summary>
  /// A utility stream containing the data being compressed.
  /// When this has been set, the component treats the contents of the stream
  /// as if it were on disk.
  /// </summary>
  public void SetInputSource(ArchiveStream2 source)  {
    inputSource = source;
  }
   
  /// <summary>
  /// Compresses the input file with the specified compression method.
  /// </summary>
  public void Compress() {
    // Method 1 goes straight to CompressUnixFile, before the busy check and the other checks
    // below.
    if (compressionMethod == 1) { CompressUnixFile(); return; }
    
    if (d()) h(125,"Component is busy.");
    
    ArchiveStream2 output = emu;
    CompressionWriter writer = null;
    ArchiveStream2 input = inputSource;

    try {
      // Nothing is written when al() returns false.
      if (!al()) return;

      // A file cannot be compressed onto itself: the ArchivePath.i() forms of end and of the input
      // file are compared. When an inputSource is set, the input side is "".
      if (!end.Equals("")) {
        string archivePath = (new ArchivePath(end)).i();
        string inputPath = ((input == null) ? (new ArchivePath(inputFileName)).i() : "");
        if (archivePath.Equals(inputPath))
          h(112,"File cannot be compressed to itself.");
      }

      // skip[0] is filled in by G; when it comes back true, nothing is compressed.
      bool[] skip = new bool[1];
      G(0,skip);
      if (skip[0]) return;

      // enc holds the input size for progress: the file length, or the source's Ex() value, with 0
      // when Ex() throws.
      if (input == null) {
       enc = (new ArchivePath(inputFileName)).b();
      } else {
       try{ enc = input.Ex(); } catch (Exception) { enc = 0; }
      }

      // Y is 2 while data is written, and SetInputFileName rejects changes in that state. Y goes
      // back to 1 on success and in finally.
      Y = 2;
      // A caller-supplied emu wins; otherwise the file named by end is created, and if end is
      // empty the writer gets null.
      if (output == null) {
       output = end.Equals("")?null:new FileWriteStream(end);
      }
      
      // When ena is true, output bytes reach WriteChunk through this component; otherwise the loop
      // calls X itself with a null buffer.
      writer = new CompressionWriter(output, emq, ena ? this : null);

      if (input == null) input = new EntryInputStream(inputFileName);

      // The default name is stored in the field, so later operations reuse it.
      if (outputFileName.Equals("")) outputFileName = DefaultOutputName();
      writer.s(fileComment);
      writer.q(outputFileName);
      if (inputSource == null) {
       writer.M((new ArchivePath(inputFileName)).n());
      }

      writer.e(m);
      byte[] buffer = new byte[ComponentBase.J];
      int count;
      // Reads ComponentBase.J bytes at a time until the input ends or emr becomes true; enb counts
      // input bytes, not compressed ones.
      while (((count = input.Bm(buffer,0,ComponentBase.J)) > 0) && !emr) {
        enb += count;
        if (!ena) X(null, 0, end, enb);
        writer.BJ(buffer,0,count);
        Do(0);
      }

      input.EH();
      writer.EH();
      // A caller-supplied emu stays open unless ems is true.
      if (emu == null || ems) output.EH();

      // After a stop with D set, ArchivePath.q() is called on the archive file and emr is cleared.
      if (emr && D) {
        (new ArchivePath(end)).q();
        emr = false;
      }

      Y = 1;

      o(0);
      Do(0);
    } catch (Exception ex) {
      try {
        if (input != null) input.EH();
        if (writer != null) writer.EH();
        if (output != null) output.EH();
        if (reader != null) reader.EH();
      }
      catch (Exception) { }
      v(ex);
    } finally {
      Y = 1;
    }
  }

  private void CompressUnixFile() {
    ArchiveStream2 output = emu;
    ArchiveStream2 input;

    // The output is opened first so that, if the input cannot be opened, the output can be closed
    // before error 111 is thrown.
    if (output == null) {
      try {
        output = new FileWriteStream(end);
      }
      catch (IOException) {
        throw new ArchiveException2(112,"Unable to write to specified archive file.");
      }
    }

    input = inputSource;

    if (input == null) {
      try {
        input = new EntryInputStream(inputFileName);
      }
      catch (IOException)  {
        try {
          // Only an output created here is closed; a caller's emu is left open.
          if (emu == null && output != null) output.EH();
        } catch (IOException) { }
        throw new ArchiveException2(111,"File " + inputFileName + " not found.");
      }
    }
    
    try {
     try{ enc = input.Ex(); } catch (Exception) { enc = 0; }
     LzwCodec.CompressLzw(input,output,emx,enc);
    } catch (IOException ex) {
      throw new ArchiveException2(150,ex.Message);
    } finally {
      try {
        // Same ownership rule as Compress: emu is closed only when ems is true.
        if (output != null && (emu == null || ems))
          output.EH();
        if (input != null)
          input.EH();
      } catch (IOException) { }
    }
  }

  /// <summary>
  /// Decompresses all of the items contained in the archive.
  /// </summary>
  public void ExtractAll() {
    K();
    if (compressionMethod == 1) { DecompressUnixFile(); return; }
    
    OpenReader();
    K();

    try {
      // Each pass resolves and extracts one entry, and ExtractEntry clears entryResolved so that
      // the next ResolveEntry reads the following header.
      while (HasNextEntry()) {
        ResolveEntry();
        ExtractEntry();
      }
    } catch (ArchiveException2 ex) {
      // Error 102 after at least one entry has been extracted is reported through R as code 154
      // with the entry index, and the entries already written are kept. A 102 on the first entry
      // still propagates.
      if (entryIndex > 0 && ex.d() == 102) {
        R("Trailing garbage data detected.",154,entryIndex,"");
      } else {
        throw ex;
        }
    }
    
    try {
      if (reader != null) reader.EH();
    } catch (IOException) { }
  }

  /// <summary>
  /// Decompresses the next compressed item in the archive.
  /// </summary>
  public void ExtractEntry() {

    // Cleared first so that a stop from an earlier operation does not cut this one short.
    emr = false;

    if (d()) h(125,"Component is busy.");
    
    if (emv == null && end.Equals("") && (archiveData==null || archiveData.Length==0)) {
      h(119,"A valid archive stream or filename must be specified.");
    }
    
    if (compressionMethod == 1) { DecompressUnixFile(); return; }
    
    try {
      enb = 0;
      enc = (new ArchivePath(end)).b();

      OpenReader();
      
      ResolveEntry();
      
      // Y is 3 while an entry is being extracted; finally sets it to 0.
      Y = 3;

      bool[] skip = new bool[1];
      G(entryIndex,skip);
      // A skipped entry is still read through to its end so the reader stays positioned at the
      // next entry.
      if (skip[0]) {
        DrainEntry(reader,0);
      } else {

        string path = "";
        // The target is BaseDirectory followed by inputFileName, relying on the separator that
        // SetBaseDirectory added.
        if (!BaseDirectory.Equals(""))
          (new ArchivePath(BaseDirectory)).c();
        path = (BaseDirectory.Length > 0) ? BaseDirectory + inputFileName : inputFileName;
        // When w returns false, the entry data is drained for the same alignment reason.
        bool written = w(path,outputFileName,reader,reader.q(),0,false,null);
        if (!written)
          DrainEntry(reader,0);
      }
      
      // Only an entry that finished without a stop advances entryIndex; o receives the index
      // before the increment.
      if (!emr) { reader.aH(); reader.u(); o(entryIndex++); Do(0); }
      
      Y = 1;
      entryResolved = false;
    } catch (Exception ex) {
      try { if (reader != null) reader.EH(); } catch (Exception) { }
      v(ex);
    } finally {
      Y = 0;
    }
  }

  /// <summary>
  /// Reads and discards the rest of the entry in blocks, updating enb from the reader's aE() for
  /// progress; source must be the ArchiveReader because of the cast.
  /// </summary>
  private void DrainEntry(ArchiveStream2 source, int handle) {
    byte[] buffer = new byte[ComponentBase.J];
    int count;
    while (((count = source.Bm(buffer,0,buffer.Length)) > 0) && !emr) {
      enb = ((ArchiveReader)source).aE();
      Do(0);
    }
  }

  /// <summary>
  /// Sets up the component to work with the current entry of the archive.
  /// </summary>
  public void ResolveEntry() {
    
    if (d()) h(125,"Component is busy.");

    if ((emv == null) && (end.Equals("") && (archiveData==null || archiveData.Length==0))) {
      h(119,"A valid archive filename must be specified.");
    }
    
    try {
      // An entry that is already resolved is left alone, so repeated calls return the same names.
      if (!entryResolved) {
        // Method 1 has no entry header, so the name is derived from vv(end) with a trailing ".Z"
        // removed ("data.txt.Z" gives "data.txt") or ".uncompressed" appended. A buffer source
        // uses "temp.uncompressed", and an empty buffer returns without resolving.
        if (compressionMethod == 1) { // UnixCompress
          string name = "";
          if (end.Equals("")) {
            if (archiveData == null || archiveData.Length == 0) return;
            name = "temp.uncompressed";
          }
          else {
            name = vv(end);
            if (name.EndsWith(".Z", StringComparison.Ordinal))
              name = PathHelper.G(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
            else {
              name += ".uncompressed";
            }
          }
          outputFileName = name;
          inputFileName = name;
          entryResolved = true;
          return;
        }
        OpenReader();
        if (HasNextEntry()) {
          reader.c(emq);
          reader.p();
          // The comment and stored name come from the entry header. When PathHelper.Mq is true for
          // that name, it is replaced by DefaultOutputName only if suggestCompressedName is set.
          fileComment = reader.c();
          outputFileName = reader.e();

          if (PathHelper.Mq(outputFileName)) {
            if (suggestCompressedName) outputFileName = DefaultOutputName();
          }

          // inputFileName becomes the extraction target; DefaultEntryName keeps outputFileName
          // whenever it is non-empty.
          inputFileName = DefaultEntryName();
          fileTime = reader.q();  
        }
        // Set even when no entry remains, in which case the names keep their previous values.
        entryResolved = true;
      }
    }
    catch (IOException ex) {
      // An I/O failure closes and discards the reader, so the next call opens a fresh one from the
      // start.
      try {
        if (reader != null) reader.EH();
      } catch (IOException) { }
      reader = null;
      throw new ArchiveException2(ex);
    }
  }

  /// <summary>
  /// Resets the component to its initial state.
  /// </summary>
  public void Reset() {
    // EH closes the reader and the base state before the fields are cleared, so no open stream
    // survives a reset.
    EH("");
    n(false);
    X(false);
    SetBaseDirectory("");
    L("");
    emr = false;
    compressionMethod = 0;
    inputSource = null;
    archiveData = null;
    inputBuffer = ByteConstants.w;
    fileComment = "";
    inputFileName = "";
    outputFileName = "";
    fileTime = 0;
    entryResolved = false;
  }

  /// <summary>
  /// Prefers inputFileName. Without it, a ".gz" suffix (any case) is cut from end when end is
  /// longer than 4 chars, so "log.gz" gives "log" but "a.gz" gives "a.gz.zipped"; otherwise
  /// ".zipped" is appended. The result goes through vv.
  /// </summary>
  private string DefaultOutputName() {
    string name = end + ".zipped";
    if (!inputFileName.Equals("")) name = inputFileName;
    else if (end.Length > 4) {
      string lower = end.ToLower(CultureInfo.InvariantCulture);
      if (lower.EndsWith(".gz", StringComparison.Ordinal))
        name = end.Substring(0,end.Length-3);
    }
    return vv(name);
  }

  /// <summary>
  /// outputFileName wins if it is set. Otherwise ".gz" is cut from end and entries after the first
  /// get their index, so entry 2 of "log.gz" gives "log.2"; failing that, the name is end plus "."
  /// plus the index plus ".unzipped".
  /// </summary>
  private string DefaultEntryName() {
    string name = end + "." + entryIndex + ".unzipped";
    if (!outputFileName.Equals("")) name = outputFileName;
    else if (end.Length > 4) {
      string lower = end.ToLower(CultureInfo.InvariantCulture);
      if (lower.EndsWith(".gz", StringComparison.Ordinal))
       name = end.Substring(0,end.Length-3) + ((entryIndex>0)?"."+entryIndex:"");
    }    
    name = vv(name);
    return name;
  }
    
  
  private void DecompressUnixFile() {
    if (d()) h(125,"Component is busy.");
    if (end.Equals("") && (archiveData == null || archiveData.Length == 0)) {
      h(119,"A valid archive filename must be specified.");
    }
    // ResolveEntry runs unless Y is 1, so the target name is derived from the archive name.
    if (!(Y == 1)) ResolveEntry();
  
    ArchiveStream2 input = null;
    ArchiveStream2 output = null;
    // Streams opened here are always closed; a caller-supplied emv is closed only when T is true.
    bool mustClose = true;
    try {
      if (emv != null) {
       input = emv;
       mustClose = T;
      }
      else if (!end.Equals(""))
        input = new EntryInputStream(end);
      else
        input = new MemoryByteSource(archiveData);
      output = new FileWriteStream(BaseDirectory + inputFileName);
    }
    catch (IOException) {
      try {
        if (mustClose && input != null) input.EH();
      } catch (IOException) { }
      // Any IOException while opening either the input or the output file is reported as error 119
      // naming the archive.
      throw new ArchiveException2(119,"Archive file " + end + " was not found.");
    }

    try {
     try{ enc = input.Ex(); } catch (Exception) { enc = 0; }
     LzwCodec.Decompress(input,output,emx,enc);
    } catch (IOException ex) {
      throw new ArchiveException2(ex);
    } finally {
      try {
        if (mustClose && (input != null)) input.EH();
        if (output != null) output.EH();
      }
      catch (IOException) {
       //no need to throw exception
      }
    }
  }

  /// <summary>
  /// Appends the input file to an existing archive.
  /// Appending is not supported by the UnixCompress compression method.
  /// </summary>
  public void AppendToArchive() {
    // Checks run in order: method 1, in-memory archive, empty end, then d(), each with its own
    // code.
    if (compressionMethod == 1) { throw new ArchiveException2(702,"Append is not supported by the UnixCompress compression method."); }
    if (archiveData != null && archiveData.Length != 0) h(121,"Append not supported for in-memory archives.");
    if (end.Length == 0) h(119,"A valid archive filename must be specified.");

    if (d()) h(125,"Component is busy.");

    bool[] skip = new bool[1];
    G(0,skip);
    if (skip[0]) return;

    ArchiveStream2 output = null;
    CompressionWriter writer = null;
    ArchiveStream2 input = inputSource;

    try {
      enb = 0;

      if (!end.Equals("")) {
        string archivePath = (new ArchivePath(end)).i();
        string inputPath = (input == null) ? (new ArchivePath(inputFileName)).i() : "";
        if (archivePath.Equals(inputPath))
          h(112,"File cannot be compressed to itself.");
      }

      if (input == null) {
       enc = (new ArchivePath(inputFileName)).b();
      } else {
       try{ enc = input.Ex(); } catch (Exception) { enc = 0; }
      }

      Y = 2;
      // The archive length before appending is kept so that a stop can cut the file back to it; -1
      // means the file did not exist yet.
      long originalLength = (new ArchivePath(end)).p() ? (new ArchivePath(end)).b() : -1L;
      // Unlike Compress, end is opened with the extra true argument, and emu is not used.
      output = end.Equals("")?null:new FileWriteStream(end,true);
      writer = new CompressionWriter(output, emq, ena ? this : null);

      if (input == null) input = new EntryInputStream(inputFileName);

      if (outputFileName.Equals("")) outputFileName = DefaultOutputName();
      writer.s(fileComment);
      writer.q(outputFileName);
      if (inputSource == null) {
       writer.M((new ArchivePath(inputFileName)).n());
      }
      writer.e(m);

      byte[] buffer = new byte[ComponentBase.J];
      int count;
      while (((count = input.Bm(buffer,0,ComponentBase.J)) > 0) && !emr) {
        enb += count;
        if (!ena) X(null, 0, end, enb);
        writer.BJ(buffer,0,count);
        Do(0);
      }
      input.EH();
      writer.EH();
      output.EH();

      if (emr && D) {
        // Only the appended member is removed; the members already in the archive are kept.
        if (originalLength < 0) (new ArchivePath(end)).q();
        else using (FileStream fs = new FileStream(end, FileMode.Open)) fs.SetLength(originalLength);
        emr = false;
      }

      Y = 1;

      o(0);
    } catch (Exception ex) {
      try {
        if (input != null) input.EH();
        if (writer != null) writer.EH();
        if (output != null) output.EH();
        if (reader != null) reader.EH();
      }
      catch (Exception) { }
      v(ex);
    } finally {
      Y = 1;
    }
  }

  /// <summary>
  /// Closes and drops the reader; a close failure is wrapped in ArchiveException2, but reader is
  /// still nulled in finally.
  /// </summary>
  protected internal override void aV() {
    if (reader != null) {
      try {
        reader.EH();
      }
      catch (Exception ex) {
        throw new ArchiveException2(ex);
      }
      finally {
        reader = null;
      }
    }
  }
  
 }

 /// <summary>
 /// LZW compression and decompression in the Unix compress format.
 /// </summary>
 internal sealed class LzwCodec {
  /// <summary>
  /// Writes a three-byte header, then emits codes from 9 to 16 bits wide. The codes are packed
  /// least-significant bit first into endin and flushed four bytes at a time once more than 32 bits
  /// are pending.
  /// </summary>
  public static void CompressLzw(ArchiveStream2 input, ArchiveStream2 output, IArchiveEvents events, long total) {
      // Decompress reads the first two bytes as 8093. The third byte, 0x90, has the 0x80
      // block-mode bit set and 0x10 in its low five bits, so max_bits is 16.
      output.EI(0x1f);
      output.EI(0x9d);
      output.EI(0x90);

      // Open-addressed table of 69019 slots: hashKeys holds a packed (byte, prefix) key or -1 for
      // an empty slot, and hashCodes holds the code assigned to that key.
      int[] hashKeys = new int[69019];
      int[] hashCodes = new int[69019];
      for (int i = 0; i < 69019; i++) hashKeys[i] = -1;

      int ssize = 9;
      int maxcode = 1 << ssize;

      // New codes start at 257. Only byte values or codes of 257 and above are ever emitted, so
      // the 256 that Decompress treats as a clear code never appears.
      int entry = 257;

      bool reached_maxcode = false;

      long curpos = 0;
      long endin = 0;
      long tmp = 0;

      int sbits = 0;
      int fcode = 0;
      short c = 0;
      int ent = 0;
      int n = 0;
      while((ent = input.ES()) != -1) {
        c = (short)(ent & 0xff);
        ++curpos;
        // The first byte only seeds the prefix n; nothing is output until a second byte arrives.
        if (curpos == 1) {
          n = c;
        } else {
          // Width grows when entry exceeds maxcode: once entry passes 512 the width becomes 10
          // bits. At 16 bits maxcode is 65535, and the next overflow stops new entries for good.
          if (!reached_maxcode && (entry > maxcode)) {
            if (ssize < 16) {
              if (++ssize < 16) maxcode = (1 << ssize); else maxcode = ((1 << ssize) - 1);
            } else reached_maxcode = true;
          }
          // Primary slot: (c << 8) ^ n stays below 65536, inside the table. The key i keeps c
          // above bit 16 and the prefix, at most 16 bits, below it.
          fcode = ( c << 8 ) ^ n;
          int i = ( c << 16 ) | n;
          int disp;
          if ( hashKeys[fcode] != -1 ) {
            if ( hashKeys[fcode] != i ) {
              // On a collision it probes backwards by 69019 - fcode - 1, wrapping past zero, until
              // it finds the key or an empty slot.
              disp = 69019 - fcode - 1;
              do {
                if ( ( fcode -= disp ) < 0 )
                  fcode += 69019;
                if ( hashKeys[fcode] == i ) {
                  break;
                }
              } while ( hashKeys[fcode] != -1 );
            }
          }
          // Key not found: emit prefix n at the current width, add the new string while the table
          // is still growing, and restart the prefix at c.
          if ( hashKeys[fcode] == -1 ) {
            tmp = n;
            tmp = tmp << sbits;
            endin |= tmp;
            sbits += ssize;
            // Past 32 pending bits, the low four bytes are written and shifted out. At most 16
            // bits remain, so endin never holds more than 48 bits.
            if (sbits > 32) {
              byte[] chunk = ToBytes(endin);
              if (events != null) {
                int per = 0;
                // Percentage of total consumed, left at 0 when total is 0; 250 of 1000 bytes gives
                // 25.
                if (total != 0) per = (int)((100*curpos)/total);
                events.FireProgress(chunk, "", curpos, per);
              }
              output.BJ(chunk,0,chunk.Length);
              endin >>= 32;
              sbits -= 32;
            }
            if (!reached_maxcode) {
              hashKeys[fcode] = i;
              hashCodes[fcode] = entry++;
            }
            n = c;
          } else {
            // Key found: the prefix becomes the stored code and reading continues.
            n = hashCodes[fcode];
          }
        }
      }
      // Empty input writes only the header. Otherwise the last prefix is emitted and the remaining
      // bits are written a byte at a time, at most four, with the last byte zero-padded.
      if (curpos > 0) {
        tmp = n;
        tmp = tmp << sbits;
        endin |= tmp;
        sbits += ssize;
        if (sbits > 32) {
          byte[] _temp = ToBytes(endin);
          if (events != null) {
            int per = 0;
            if (total != 0) per = (int)((100*curpos)/total);
            events.FireProgress(_temp, "", curpos, per);
          }
          output.BJ(_temp,0,_temp.Length);
          endin >>= 32;
          sbits -= 32;
        }
        for(int i = 0; sbits > 0 && (i < 4); i++) {
          byte temp = (byte)(endin & 0xff);
          if (events != null) {
            int per = 0;
            if (total != 0) per = (int)((100*curpos)/total);
            events.FireProgress(new byte[] { temp }, "", curpos, per);
          }
          output.EI(temp);
          endin >>= 8;
          sbits -= 8;
        }
      }
  }
  /// <summary>
  /// Low four bytes of c, least significant first: 0x0102 gives {0x02, 0x01, 0, 0}.
  /// </summary>
  private static byte[] ToBytes(long c) {
    byte[] b = new byte[4];
    for(int i = 0; i < 4; i++) {
      byte temp = (byte)(c&0xff);
      b[i] = temp;
      c >>=8;
    }
    return b;
  }
  public static void Decompress(ArchiveStream2 input, ArchiveStream2 output, IArchiveEvents events, long total) {
    long curpos = 1;
    int i, j;
    i = input.ES();
    if (i < 0) throw new ArchiveException2(102,"Unable to read magic number");
    curpos++;
    // The two bytes are combined big-endian, so 0x1f then 0x9d give 8093.
    j = (i&0xff) << 8;
    i = input.ES();
    if (i < 0)  throw new ArchiveException2(102,"Unable to read magic number");
    j += (i&0xff);
    if (j != 8093) throw new ArchiveException2(102,"Invalid input magic number.");
    curpos++;
    int header;
    header = input.ES();
    if (header < 0) throw new ArchiveException2(102,"Unable to read header");
    // 0x80 selects block mode and the low five bits give max_bits; the 0x20 and 0x40 bits must be
    // clear.
    bool block_mode = (header & 0x80) > 0;
    int max_bits = (header & 0x1f);
    if (max_bits > 16) {
      throw new ArchiveException2(102,"Data compressed with " + max_bits + " but can only handle 16.");
    }
    if ((header & 0x20) > 0) {
      throw new ArchiveException2(102,"Header extension bit set");
    }
    if ((header & 0x40) > 0) {
      throw new ArchiveException2(102,"Header bit 6 set");
    }
    int n_bits = 9;

    int max_code = (1<<9)-1;
    bool bFillBuffer = true;
    
    // stack is the previous output string and prefixes[code] the string for each code above 255.
    // available, the next free code, is 257 in block mode so that 256 stays reserved, and 256
    // otherwise.
    byte[] stack = null;
    byte[][] prefixes = new byte[1<<max_bits][];
    int available = (block_mode) ? 256 + 1 : 256;
    BitBuffer mCharString = new BitBuffer();

    while(bFillBuffer || (mCharString.AvailableBits() >= n_bits)) {
      // When available passes max_code the width grows by one. BitPosition is first rounded up to
      // a multiple of n_bits*8 and consumed bytes are dropped; max_code then doubles plus one,
      // e.g. 511 to 1023.
      if (available > max_code && n_bits < max_bits) {
        mCharString.AlignBitPosition(n_bits);
        mCharString.Compact();
        n_bits++;
        max_code = 2*(max_code+1)-1;
      }
      // The buffer is refilled only while the source still gives data and CanReadCode is true; a
      // read of zero or less ends refilling for good.
      if (bFillBuffer && mCharString.CanReadCode(n_bits)) {
        int c_read = mCharString.FillFrom(input);
        curpos += (c_read > 0) ? c_read : 0;
        bFillBuffer = (c_read > 0);
      }
      // Once input is exhausted, fewer than n_bits remaining bits end decoding and the partial
      // code is dropped.
      if (!bFillBuffer && (mCharString.AvailableBits() < n_bits)) return;
      int code = mCharString.ReadBits(n_bits);
      // Clear code: the table is discarded and decoding returns to 9-bit codes after the same
      // realignment as a width change.
      if (block_mode && code == 256) { // clear
        mCharString.AlignBitPosition(n_bits);
        mCharString.Compact();
        prefixes = new byte[1<<max_bits][];
        available = 257;
        n_bits = 9;
        max_code = (1<<n_bits)-1;
        stack = null;
      } else {
        // A known code uses its stored string. An unknown code above 255 after a previous string
        // becomes that string plus its own first byte. Anything else is a single literal byte.
        byte[] tmp = null;
        if (code > 255 && prefixes[code] != null && prefixes[code].Length != 0) tmp = prefixes[code];
        else if (stack != null && code > 255 && (prefixes[code] == null || prefixes[code].Length == 0)) tmp = AppendByte(stack,stack[0]);
        else tmp = new byte[] { (byte)code };

        if (events != null) {
          int per = 0;
          if (total != 0) per = (int)((100*curpos)/total);
          events.FireProgress(tmp, "", curpos, per);
        }
        // With a null output, strings are only reported through progress events.
        if (output != null) {
         output.EI(tmp);
        }

        // Each code after the first adds the previous string plus the first byte of the current
        // one, until the table is full.
        if (stack != null && available < prefixes.Length) {
          prefixes[available++] = AppendByte(stack, tmp[0]);
        }
        stack = tmp;
      }
    }
  }
  
  /// <summary>
  /// Returns a new array one longer than orig with c at the end; orig is left unchanged.
  /// </summary>
  private static byte[] AppendByte(byte[] orig, byte c) {
    byte[] tmp = new byte[orig.Length + 1];
    for(int j = 0; j < orig.Length; j++) tmp[j] = orig[j];
    tmp[orig.Length] = c;
    return tmp;
  }

  
 }

 /// <summary>
 /// Encapsulates the stream of bytes being read and handles building the
 /// requested codes.
 /// </summary>
 internal sealed class BitBuffer {
  public BitBuffer(){
  }
  /// <summary>
  /// Drops whole consumed bytes, moves the rest to the front and keeps only the bit offset inside
  /// the first byte; BitPosition 21 drops two bytes and leaves 5.
  /// </summary>
  public void Compact() {
   int nbytes = BitPosition/8;
   ByteCount -= nbytes;
   ArrayCopier.d(Data, nbytes, Data, 0, ByteCount);
   BitPosition %= 8;
  }
  /// <summary>
  /// True when BitPosition has reached ByteCount rounded down to a multiple of n_bits, times 8;
  /// ByteCount 20 and n_bits 9 give 18*8 = 144.
  /// </summary>
  public bool CanReadCode(int n_bits) {
   int b = (ByteCount - (ByteCount % n_bits)) << 3;
   return (BitPosition >= b);
  }
  public int FillFrom(ArchiveStream2 input) {
    Compact();
    // Compacts first, keeps one byte of Data spare, and changes ByteCount only on a positive read.
    int tmp = input.Bm(Data, ByteCount, Data.Length - ByteCount - 1);
    if (tmp <= 0) return tmp;
    ByteCount += tmp;
    return tmp;
  }
  /// <summary>
  /// Unread bits: ByteCount 10 and BitPosition 13 give (10-1)*8-5 = 67.
  /// </summary>
  public int AvailableBits() {
   int tmp = ByteCount - (BitPosition/8);
   return tmp*8 - (BitPosition%8);
  }
  /// <summary>
  /// Combines three bytes little-endian from the current byte, shifts out the bit offset and masks
  /// n_bits (0x1FF for 9). Those 24 bits cover a 16-bit code at any of the eight offsets.
  /// </summary>
  public int ReadBits(int n_bits) {
   int offset = BitPosition/8;
   int code = (((Data[offset] & 0xff) |
                ((Data[offset+1] & 0xff) << 8) |
                ((Data[offset+2] & 0xff) << 16)) >> (BitPosition%8)) & ~(-1 <<n_bits);
   BitPosition+=n_bits;
   return code;
  }
  /// <summary>
  /// Rounds BitPosition up to a multiple of n_bits*8 and leaves exact multiples unchanged: with
  /// n_bits 9, 100 becomes 144, while 0 and 72 stay.
  /// </summary>
  public void AlignBitPosition(int n_bits) {
   int b = n_bits*8;
   BitPosition = BitPosition-1+b-(BitPosition-1+b)%b;
  }
  internal byte[] Data = new byte[65536];
  internal int BitPosition = 0;
  internal int ByteCount = 0;
 }

 /// <summary>
 /// Zip archive variant that keeps META-INF/ and META-INF/MANIFEST.MF entries in the list and
 /// writes them itself when they have no source.
 /// </summary>
 internal sealed class ManifestArchive : ArchiveBase
 {
    private byte[] extraField;
   
   private bool addDirectoryPending = false;
   private bool addManifestPending = false;
   
   /// <summary>
   /// Four fixed bytes, attached as the extra field of the generated META-INF/ directory header.
   /// </summary>
   private void InitExtraField() {
    extraField = new byte[4];
    extraField[0] = 254;
    extraField[1] = 202;
    extraField[2] = 0;
    extraField[3] = 0;
   }
 
 
  public ManifestArchive(object owner, object parent) : base(owner,parent) {
   InitExtraField();
   L("UTF-8");
   if(owner is EntryProgressListener)
    emx = (EntryProgressListener)owner;
  }
  
  /// <summary>
  /// Body written for a generated manifest: a version line followed by a blank line, turned into
  /// bytes by PathHelper.MV.
  /// </summary>
  private byte[] BuildManifest() {
   string manifest = "Manifest-Version: 1.0\n\n";
    return PathHelper.MV(manifest);
  }
   
  
  ////////////////////////////////////////////////////////////////////////////
  //                                  PROPERTIES
  ////////////////////////////////////////////////////////////////////////////

  private string manifestText = "";

  public string GetManifestText() {
   return manifestText;
  }
  public void SetManifestText(string text) {
   // The cast reaches the integer state Y of ComponentBase; base.Y in this class is the entry
   // list.
   if (((ComponentBase)this).Y == 2) h(125,"Component is busy.");
   manifestText = G(text);
  }

  ////////////////////////////////////////////////////////////////////////////
  //                                  ZipEntries methods
  ////////////////////////////////////////////////////////////////////////////
  protected internal override void aD() {            
   // Entries are ArchiveEntry2, which every cast in this class relies on.
   base.Y.Add(new ArchiveEntry2());
  }

  ////////////////////////////////////////////////////////////////////////////
  //                          compressor methods
  ////////////////////////////////////////////////////////////////////////////

  public override void aN() {
    if (d()) h(125,"Component is busy.");
    int metaInfIndex = -1;
    int manifestIndex = -1;
    int i = 0;
    // Names are matched upper-cased, with or without a leading slash, and the scan stops once both
    // entries are found.
    while((i < base.Y.Count) && (metaInfIndex == -1 || manifestIndex == -1)) {
      string s = ((ArchiveEntry2)base.Y[i]).K();
      if(s.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/"))
        metaInfIndex = i;
      else if(s.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/"))
        metaInfIndex = i;
      else if(s.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || s.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF"))
        manifestIndex = i;
      i++;
    }

    //if the manifest isn't there then it needs to be added in
    if(manifestIndex == -1) {
      //if both are added they should be added in order first to last
      base.Y.Insert(0,new ArchiveEntry2());
      ((ArchiveEntry2)base.Y[0]).L("META-INF/MANIFEST.MF");
      ((ArchiveEntry2)base.Y[0]).p(manifestText);
      ((ArchiveEntry2)base.Y[0]).A(32);
      ((ArchiveEntry2)base.Y[0]).b("");
      manifestIndex = 0;
    }
    //META-inf is either the manifest or the position after the manifest
    if(metaInfIndex == -1) {
      base.Y.Insert(0,new ArchiveEntry2());
      ((ArchiveEntry2)base.Y[0]).L("META-INF/");
      ((ArchiveEntry2)base.Y[0]).p("");
      ((ArchiveEntry2)base.Y[0]).A(16);
      ((ArchiveEntry2)base.Y[0]).b("");
      // Inserting at index 0 shifts every entry, including a manifest found by the scan, one place
      // down.
      manifestIndex++;
    }
    
    // A non-empty manifestText is passed to p on the manifest entry, whether that entry was found
    // or just inserted.
    if(!manifestText.Equals(""))
     ((ArchiveEntry2)base.Y[manifestIndex]).p(manifestText);

    addDirectoryPending = true;
    // The manifest is generated only when its MM() is empty; the directory is always generated
    // when it is reached.
    addManifestPending = (((ArchiveEntry2)base.Y[manifestIndex]).MM().Equals(""));
    base.aN();
  }

  /// <summary>
  /// After base.ag, manifestText takes MM() of the first manifest-named entry, or stays empty.
  /// </summary>
  public override void ag() {
    base.ag();
    manifestText = "";
    for(int i=0;i<base.Y.Count;i++) {
      string s = ((ArchiveEntry2)base.Y[i]).K().ToUpper(CultureInfo.InvariantCulture);
      if(s.Equals("META-INF/MANIFEST.MF") || s.Equals("/META-INF/MANIFEST.MF")) {
        manifestText = ((ArchiveEntry2)base.Y[i]).MM();
        break;
      }
    }
  }
  
  /// <summary>
  /// Writes the pending directory and manifest at most once per aN call because of the pending
  /// flags; every other entry goes to base.BU.
  /// </summary>
  protected internal override void BU(int index, IArchiveWriter writer) {
   //for jars, need to save manifest and [meta-inf folder] for last for newly added files
   string temp = ((ArchiveEntry2)base.Y[index]).K().ToUpper(CultureInfo.InvariantCulture);
   if(addDirectoryPending)
    if(temp.Equals("META-INF/")) {
     G(index,new bool[1]);
     addDirectoryPending = false;

     // Unlike the manifest header below, the directory header carries the four extraField bytes.
     ArchiveHeader header = new ArchiveHeader("META-INF/");
     header.Fs(extraField);
     header.s(8);
     header.NH();
     header.Fm(16); // entry is a directory

     writer.WriteHeader(header);
     writer.Begin();
     o(index);
     return;
    }
   if(addManifestPending)
    if(temp.Equals("META-INF/MANIFEST.MF")) {
     G(index,new bool[1]);
     addManifestPending = false;

     ArchiveHeader header = new ArchiveHeader("META-INF/MANIFEST.MF");
     header.s(8);
     header.NH();

     writer.WriteHeader(header);

     // The body always comes from BuildManifest.
     byte[] manifest = BuildManifest();
     writer.WriteData(manifest,0,manifest.Length);

     writer.Begin();
     o(index);
     return;
    }
   base.BU(index,writer);
  }

  /// <summary>
  /// A manifest entry is sent to d with manifestText when manifestText is set and emr is false, and
  /// I/O errors go to v; every other entry uses base.Ex.
  /// </summary>
  protected internal override void Ex(int index) {
   string temp = ((ArchiveEntry2)base.Y[index]).K().ToUpper(CultureInfo.InvariantCulture);
   if(((temp.Equals("META-INF/MANIFEST.MF")) || (temp.Equals("/META-INF/MANIFEST.MF"))) &&
     (!manifestText.Equals("")) && (!emr))
   {
    try{
    string file = ((ArchiveEntry2)base.Y[index]).MM();
     d(file,manifestText,epc.lO(index),epc.lw(index).NJ(),index,((ArchiveEntry2)base.Y[index]).MO());
    } catch(IOException ex) { v(ex);  }
   }
   else
    base.Ex(index);
  }
   
  
  /// <summary>
  /// Resets the component to its initial state.
  /// </summary>
  public override void aI() {
   // Base reset first; SetManifestText then clears the text, reporting 125 if Y is 2, and UTF-8 is
   // passed to L again.
   base.aI();
   SetManifestText("");
   L("UTF-8");
  }
  
  /// <summary>
  /// Passes the bytes straight to Fl; manifestText is not touched.
  /// </summary>
  public void SetManifestBytes(byte[] data) {
   Fl(data);
  }
  
  
 }
}
