/*
 * Reads, writes, appends to, deletes from and updates ZIP-format archives. The data can sit in a
 * file named by bbe, in a stream (base.N for reading, bar for writing) or in a byte array. Scan
 * and ScanAsync open a ZipArchive2 reader over the source, and LoadEntries copies each stored
 * header into the entry objects held in ayg. Save and SaveAsync choose a writer once and pass each
 * selected entry through WriteEntry, which calls CreateEntryHeader to build the header, apply the
 * password settings and stream the data. AppendAsync, DeleteEntriesAsync and UpdateEntriesAsync
 * reuse the reader and rescan afterwards. The code sets bak to 1 around scans and 2 around writes
 * and back to 0 when done, and every long loop stops once bam is set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
namespace Archiving{
  /// <summary>
  /// Implements IByteSink so that a SeekableArchiveWriter built in Save with this object as its
  /// sink delivers its output through WriteBytes.
  /// </summary>
  internal class ZipArchive : ArchiveCore, IByteSink {
    /// <summary>
    /// Holds the current reader; a scan replaces it, and AppendAsync assigns AppendArchiveWriter
    /// instances to it, so that type must derive from ZipArchive2.
    /// </summary>
    protected internal ZipArchive2 ArchiveReader;

    /// <summary>
    /// Passes the buffer and count to M together with bbe and the running byte total bbc, which
    /// CreateEntryHeader raises as it streams data.
    /// </summary>
    public void WriteBytes(byte[] buffer, int offset, int count)  {
      M(buffer, count, bbe, bbc);
    }

    /// <summary>
    /// The offset is applied once, when Save or SaveAsync builds a new writer and calls
    /// ActiveWriter.SetPosition; Reset and ResetAsync set it back to 0.
    /// </summary>
    public void SetStartingOffset(long offset)  {
      startingOffset = offset;
    }

    public long GetStartingOffset()  {
      return startingOffset;
    }

    public bool GetInheritPermissions() {
      return inheritPermissions;
    }

    public void SetInheritPermissions(bool value)  {
      inheritPermissions = value;
    }

    public string GetPassword() {
      return password;
    }

    /// <summary>
    /// A null value is stored as "", and the new value is pushed into every entry already in ayg
    /// through vv, so entries loaded earlier pick it up. A non-empty archive-wide password
    /// overrides each entry's own password in CreateEntryHeader.
    /// </summary>
    public virtual void SetPassword(string value)  {
      password = value == null ? "" : value;
      for (int i = 0; i < ayg.Count; i++) {
        ((IEntry) ayg[i]).vv(password);
      }
    }

    public bool GetEnableDeleteFileEvents() {
      return enableDeleteFileEvents;
    }

    public bool GetCloseArchiveAfterCompress() {
      return closeArchiveAfterCompress;
    }

    /// <summary>
    /// When false, Save leaves ActiveWriter open and sets writeState to PendingState, so the next
    /// Save call adds its entries to the same writer instead of building a new one.
    /// </summary>
    public void SetCloseArchiveAfterCompress(bool value)  {
      closeArchiveAfterCompress = value;
    }

    public int GetCompressionMethod() {
      return compressionMethod;
    }

    /// <summary>
    /// CreateCompressor and CreateEntryHeader handle the values 0, 1 and 2. Any other value gives a
    /// StoreCompressor and leaves the switch in CreateEntryHeader without a matching case.
    /// </summary>
    public void SetCompressionMethod(int value)  {
      compressionMethod = value;
    }

    public int GetSubAllocSize() {
      return subAllocSize;
    }

    /// <summary>
    /// Read in the shown code only when compressionMethod is 1, where it is passed to the
    /// PpmdCompressor constructor together with the maximum model order.
    /// </summary>
    public void SetSubAllocSize(int value)  {
      subAllocSize = value;
    }

    public int GetMaximumModelOrder() {
      return maximumModelOrder;
    }

    public void SetMaximumModelOrder(int value)  {
      maximumModelOrder = value;
    }

    public int GetEncryptionMethod() {
      return encryptionMethod;
    }

    /// <summary>
    /// Consulted in CreateEntryHeader only when the archive-wide password is non-empty; with a
    /// value of 0 the entry takes the CRC path instead of being passed to Ms.
    /// </summary>
    public void SetEncryptionMethod(int value)  {
      encryptionMethod = value;
    }

    public string GetArchiveComment() {
      return ArchiveComment;
    }

    /// <summary>
    /// A null value is stored as "". Save hands the comment to the writer through SetName, and a
    /// later scan overwrites it with the comment the reader found.
    /// </summary>
    public void SetArchiveComment(string value)  {
      if (value == null) value = "";
      ArchiveComment = value;
    }

    /// <summary>
    /// Returns the live list itself, so changes made by the caller are seen by every method here
    /// that walks ayg.
    /// </summary>
    public override ObjectList GetEntries()  {
      return ayg;
    }

    /// <summary>
    /// Each slot is a NativeZipHandle; HandlePropertyAsync casts ayg items straight to that type
    /// for the Files.* options.
    /// </summary>
    protected internal override void AddEntry()  {
      ayg.Add(new NativeZipHandle());
    }

    /// <summary>
    /// An empty value gives an empty array. Otherwise, when bal is "", the text goes through
    /// ArchiveHelpers.K alone, and when it is not, bal is passed to ArchiveHelpers.s as well.
    /// </summary>
    private byte[] GetPasswordBytes(string value) {
      if (value.Equals("")) return new byte[0];
      else if (bal.Equals("")) return ArchiveHelpers.K(value);
      else return ArchiveHelpers.s(value, bal);
    }

    public void SetMarkAsText(bool value)  {
      MarkAsText = value;
    }

    public bool GetMarkAsText() {
      return MarkAsText;
    }

    public void SetEnableStreamingEncryption(bool value)  {
      EnableStreamingEncryption = value;
    }

    public bool GetEnableStreamingEncryption() {
      return EnableStreamingEncryption;
    }

    /// <summary>
    /// As with the password, the flag is copied into every entry already in ayg through p, and
    /// CreateEntryHeader also reads it when an archive-wide password is set.
    /// </summary>
    public void SetAesGenerateUniqueKeys(bool value)  {
      AesGenerateUniqueKeys = value;
      for (int i = 0; i < ayg.Count; i++) {
        ((IEntry) ayg[i]).p(value);
      }
    }

    public bool GetAesGenerateUniqueKeys() {
      return AesGenerateUniqueKeys;
    }

    /// <summary>
    /// Setting a file name drops any byte array given earlier, so the next scan takes the file
    /// branch instead of the in-memory branch.
    /// </summary>
    public override void SetFileName(string fileName)  {
      base.SetFileName(fileName);
      inMemoryArchive = null;
    }

    /// <summary>
    /// Refused while the guard reports the component busy. The array reference is kept as given,
    /// and bbe is cleared so that ScanAsync and Scan read from these bytes.
    /// </summary>
    public void SetInMemoryArchive(byte[] data) {
      if (((IStateGuard) this).M()) M(125, "Component is busy.");
      try {
        base.M();
        ((IStateGuard) this).c();
        inMemoryArchive = data;
        bbe = "";
      }
      catch (IOException ex) {
        X(ex);
      }
    }

    public byte[] GetInMemoryArchive() {
      // Never returns null; when no array was set, the shared EmptyBytes.qb instance is returned
      // instead.
      if (inMemoryArchive == null) return EmptyBytes.qb;
      else return inMemoryArchive;
    }

    /// <summary>
    /// Handles the ZIP-specific options by name. In each branch, when request.e() is true the
    /// current value is returned as text; otherwise a value read from the request is stored and the
    /// method falls through to return "". Names not matched here are passed on to the base class.
    /// </summary>
    protected internal override async Task<string> HandlePropertyAsync(OptionRequest request)  {
      if (request.u("StartingOffset")) {
        if (request.e()) return GetStartingOffset().ToString();
        SetStartingOffset(request.G());
      }
      else if (request.u("markastext")) {
        if (request.e()) return GetMarkAsText().ToString();
        SetMarkAsText(request.p());
      }
      else if (request.u("writetoprogressevent")) {
        if (request.e()) return ((IStateGuard) this).Mq().ToString();
        FF(request.p());
      }
      else if (request.u("enablestreamingencryption")) {
        if (request.e()) return GetEnableStreamingEncryption().ToString();
        SetEnableStreamingEncryption(request.p());
      }
      else if (request.u("aesgenerateuniquekeys")) {
        if (request.e()) return GetAesGenerateUniqueKeys().ToString();
        SetAesGenerateUniqueKeys(request.p());
      }
      else if (request.u("ignoreversion")) {
        if (request.e()) return ignoreVersion.ToString();
        ignoreVersion = request.p();
      }
      else if (request.u("Files.CompressionLevel")) {
        // For the Files.* options the entry index comes from request.c(), and the value is read
        // from or written to that NativeZipHandle.
        if (request.e() && request.c() < ayg.Count) {
          return ((NativeZipHandle) ayg[request.c()]).c().ToString();
        }
        ((NativeZipHandle) ayg[request.c()]).y(request.u());
      }
      else if (request.u("Files.Salt")) {
        // Both the read path and the write path pass the fixed length 8 together with the salt
        // bytes to ArchiveHelpers helpers.
        if (request.e() && request.c() < ayg.Count) {
          byte[] salt = ((NativeZipHandle) ayg[request.c()]).Mr();
          return ArchiveHelpers.q(ArchiveHelpers.t(8, salt));
        }
        byte[] saltBytes = ArchiveHelpers.d(8, ArchiveHelpers.t(request.s()));
        ((NativeZipHandle) ayg[request.c()]).vq(saltBytes);
      }
      else if (request.u("UseFileModifiedByte")) {
        if (request.e()) return useFileModifiedByte.ToString();
        useFileModifiedByte = request.p();
      }
      else if (request.u("InheritPermissions")) {
        if (request.e()) return inheritPermissions.ToString();
        inheritPermissions = request.p();
      }
      else if (request.u("CompressionMethod")) {
        if (request.e()) return GetCompressionMethod().ToString();
        SetCompressionMethod(request.u());
      }
      else if (request.u("SubAllocSize")) {
        if (request.e()) return GetSubAllocSize().ToString();
        SetSubAllocSize(request.u());
      }
      else if (request.u("MaximumModelOrder")) {
        if (request.e()) return GetMaximumModelOrder().ToString();
        SetMaximumModelOrder(request.u());
      }
      else if (request.u("BlockSize")) {
        if (request.e()) return blockSize.ToString();
        blockSize = request.u();
      }
      else if (request.u("CloseArchiveAfterCompress")) {
        if (request.e()) return GetCloseArchiveAfterCompress().ToString();
        SetCloseArchiveAfterCompress(request.p());
      }
      else if (request.u("Files.FileHash")) {
        // Read-only: a request to set it matches this branch, changes nothing and returns "".
        if (request.e() && request.c() < ayg.Count) {
          return ((NativeZipHandle) ayg[request.c()]).MI();
        }
      }
      else if (request.u("forceZip64Format")) {
        if (request.e()) return forceZip64.ToString();
        forceZip64 = request.p();
      }
      else if (request.u("usePlatformCompressionApi")) {
        if (request.e()) return usePlatformCompressionApi.ToString();
        usePlatformCompressionApi = request.p();
      }
      else if (request.u("EnableDeleteFileEvents")) {
        if (request.e()) return enableDeleteFileEvents.ToString();
        enableDeleteFileEvents = request.p();
      }
      else if (request.u("VerifyPassword")) {
        // Read-only. The index from request.c() is passed to VerifyPasswordAsync, where a negative
        // index means that every entry is checked.
        if (request.e()) {
          bool valid = await VerifyPasswordAsync(request.c());
          return valid.ToString();
        }
      }
      else if (request.u("UseIBM437AsDefaultEncoding")) {
        if (request.e()) return useIbm437Encoding.ToString();
        useIbm437Encoding = request.p();
      }
      else {
        // Any option name not matched above is answered by the base class, and its result is
        // returned unchanged.
        string result = await base.HandlePropertyAsync(request);
        return result;
      }
      // Reached after any branch that stored a value, or a read-only branch whose condition
      // failed.
      return "";
    }

    private byte[] inMemoryArchive = null;
    protected internal string ArchiveComment = "";
    internal bool MarkAsText = false;
    internal bool EnableStreamingEncryption = false;
    internal bool AesGenerateUniqueKeys = false;
    private bool ignoreVersion = false;
    private bool useFileModifiedByte = false;
    private bool inheritPermissions = false;
    private string password = "";
    private int encryptionMethod = 0;
    private long startingOffset = 0L;
    private int compressionMethod = 0;
    /// <summary>
    /// Default settings for the PPMd and bzip2 compressors; CreateCompressor passes them unchanged
    /// to their constructors.
    /// </summary>
    private int subAllocSize = 64;
    private int maximumModelOrder = 16;
    private int blockSize = 9;
    private bool closeArchiveAfterCompress = true;
    /// <summary>
    /// Either IdleState, meaning the next Save builds a writer, or PendingState, meaning an earlier
    /// Save left ActiveWriter open.
    /// </summary>
    private int writeState = IdleState;
    private bool forceZip64 = false;
    /// <summary>
    /// With bal empty, GetCharset returns "IBM437" while this is true.
    /// </summary>
    private bool useIbm437Encoding = true;
    /// <summary>
    /// Set by LoadEntries and cleared by Reset; UpdateEntriesAsync refuses to run until it is true,
    /// and VerifyPasswordAsync scans first when it is false.
    /// </summary>
    private bool scanned = false;
    private bool enableDeleteFileEvents = false;
    private bool usePlatformCompressionApi = false;
    /// <summary>
    /// The writer kept between Save calls when CloseArchiveAfterCompress is false; it is set to
    /// null once the archive is finished.
    /// </summary>
    internal IAsyncStream ActiveWriter = null;

    /// <summary>
    /// The events object is stored in bax only when it implements IPasswordEvents; otherwise bax
    /// keeps whatever the base constructor left there.
    /// </summary>
    public ZipArchive(object events, object owner) : base(owner) {
      if (events is IPasswordEvents) {
        bax = (IPasswordEvents) events;
      }
    }

    /// <summary>
    /// The two values that writeState takes.
    /// </summary>
    private static int IdleState = 0;
    private static int PendingState = 1;
    /// <summary>
    /// Reads the whole input once to get its CRC before any data is written. With no stream it
    /// opens the file at path, reads blocks of IStateGuard.baw bytes until a read returns -1, and
    /// calls BN on the stream.
    /// </summary>
    private long ComputeCrc(string path, StreamWrapper input) {
      if (input == null) {
        EntryStream fileStream = new EntryStream(path);
        byte[] buffer = new byte[IStateGuard.baw];
        int bytesRead = 0;
        Crc32Hasher hasher = new Crc32Hasher();
        while((bytesRead = fileStream.a(buffer, 0, IStateGuard.baw)) != -1) hasher.l(buffer, 0, bytesRead);
        fileStream.BN();
        return hasher.BT();
      }
      else {
        // Counts every byte read so that the negated total can be passed to Bg; for example, after
        // 10,000 bytes the call is Bg(-10000). Error 106 is thrown when BC() returns false.
        long total = 0;
        byte[] buffer = new byte[IStateGuard.baw];
        int bytesRead = 0;
        Crc32Hasher hasher = new Crc32Hasher();
        while((bytesRead = input.a(buffer, 0, IStateGuard.baw)) != -1) {
          total += bytesRead;
          hasher.l(buffer, 0, bytesRead);
        }
        input.Bg(-total);
        if (!input.BC()) {
          throw new ArchiveException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
        }
        return hasher.BT();
      }
    }

    /// <summary>
    /// Awaitable twin of ComputeCrc with the same two paths, the same byte counting and the same
    /// error 106; reads go through d instead of a.
    /// </summary>
    private async Task<long> ComputeCrcAsync(string path, StreamWrapper input) {
      if (input == null) {
        EntryStream fileStream = new EntryStream(path);
        byte[] buffer = new byte[IStateGuard.baw];
        int bytesRead = 0;
        Crc32Hasher hasher = new Crc32Hasher();
        while((bytesRead = await fileStream.d(buffer, 0, IStateGuard.baw)) != -1)  {
          hasher.l(buffer, 0, bytesRead);
        }
        fileStream.BN();
        return hasher.BT();
      }
      else {
        long total = 0;
        byte[] buffer = new byte[IStateGuard.baw];
        int bytesRead = 0;
        Crc32Hasher hasher = new Crc32Hasher();
        while((bytesRead = await input.d(buffer, 0, IStateGuard.baw)) != -1) {
          total += bytesRead;
          hasher.l(buffer, 0, bytesRead);
        }
        input.Bg(-total);
        if (!input.BC()) {
          throw new ArchiveException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
        }
        return hasher.BT();
      }
    }

    /// <summary>
    /// Builds the header for one entry, sets the writer's options and then streams the data through
    /// the writer, hashing it on the way when a hash algorithm is configured. It returns null when
    /// bam is set during the data pass, and returns the header without any data pass for
    /// directory-like entries.
    /// </summary>
    public EntryHeader CreateEntryHeader(string entryName, string filePath, int attributes, string entryComment, StreamWrapper input, long modifiedTime, IAsyncStream writer, int encryption, string entryPassword, bool uniqueKeys, int compressionLevel, bool readFromFile, byte[] salt) {
      // Progress is raised through M for every block only when the writer is an EntryStreamWriter
      // or an AppendArchiveWriter.
      bool reportProgress = (writer is EntryStreamWriter || writer is AppendArchiveWriter);

      EntryHeader header = new EntryHeader(entryName);
      // The timestamp passed in is used when the data comes from a stream or is not read from a
      // file; otherwise it comes from the file itself through mH.
      if ((input != null) || (!readFromFile)) {
        header.MK(modifiedTime);
      }
      else {
        header.MK(new ArchiveFile(filePath).mH());
      }
      header.Md(attributes);
      header.MB(entryComment);
      header.MI(GetMarkAsText());
      // Attribute bit 16, which AppendAsync sets for names ending in a slash and ExtractEntry
      // treats as a directory, takes this branch, as does Lr(filePath). Here the header fields are
      // zeroed, no data is read and writer.Initialize is not called.
      if (Lr(filePath) || ((attributes & 16) == 16)) {
        header.q(0);
        header.MO(10);
        header.c(0);
        header.L(0);
        writer.SetOptions(header);
      }
      else {
        // A negative level means that the entry asked for none of its own, so bba is used; for
        // example, -1 becomes bba.
        if (compressionLevel < 0) {
          compressionLevel = bba;
        }
        header.h(compressionLevel);
        // A level of 0 passes 0 to q and 10 to MO whatever compressionMethod is, so the switch
        // below is skipped.
        if (compressionLevel == 0) {
          header.q(0);
          header.MO(10);
        }
        else {
          // Methods 0, 1 and 2 pass 8, 98 and 12 to q. Only method 0 also hands the level to the
          // writer through SetBufferSize.
          switch(compressionMethod) {
            case 0: {
              header.q(8);
              writer.SetBufferSize(compressionLevel);
              break;
            }

            case 1: {
              header.q(98);
              break;
            }

            case 2: {
              header.q(12);
              break;
            }
          }
        }

        // The archive-wide password wins over the entry's. With password "a" and entry password
        // "b", the header gets "a" along with AesGenerateUniqueKeys and encryptionMethod. With
        // password "" the entry's own password, unique-keys flag and encryption value are used.
        if (!password.Equals("") || !entryPassword.Equals("")) {
          header.Mh(bal);
          header.MT((password.Equals("") ? entryPassword : password));
          header.MV(true);
          header.Mq((password.Equals("") ? uniqueKeys : AesGenerateUniqueKeys));
          header.MU(salt);
          encryption = (password.Equals("") ? encryption : encryptionMethod);
          // For encryption 0 the CRC must be known before the data is written, so the input is
          // read once in advance by ComputeCrc. With useFileModifiedByte set, K(true) is used
          // instead, and with neither a stream nor a file the CRC is passed as 0.
          if (encryption == 0) {
            if (!useFileModifiedByte) {
              header.G(input != null || readFromFile ? ComputeCrc(filePath, input) : 0L);
            }
            else {
              header.K(true);
            }
          }
          else {
            header.Ms(encryption);
          }
        }

        // The size limit is 4,200,000,000 bytes, a margin under 2^32. A 4,300,000,000-byte stream
        // or file sets M(true), the same flag that forceZip64 sets just below.
        if (input != null) {
          if (input.V.Length > 4200000000L) {
            header.M(true);
          }
        }
        else if (new ArchiveFile(filePath).mF() > 4200000000L) {
          header.M(true);
        }
        if (forceZip64) {
          header.M(true);
        }
        // The options are applied only after every header field above is set, because the data
        // loop that follows writes through this writer.
        writer.SetOptions(header);
        // When the data is read from a file, the file is opened only now, after the CRC pass, so
        // the loop below starts reading from its beginning.
        if (input == null & readFromFile) {
          input = new EntryStream(filePath);
        }
        if (input != null) {
          // The algorithm name comes from the guard's d(); when ArchiveHelpers.W returns false for
          // it, CryptoHelper.P creates the hasher, and a CryptographicException there becomes
          // error 300.
          System.Security.Cryptography.HashAlgorithm hasher = null;
          if (!ArchiveHelpers.W(((IStateGuard) this).d())) {
            try {
              hasher = CryptoHelper.P(((IStateGuard) this).d());
            }
            catch (System.Security.Cryptography.CryptographicException) {
              throw new ArchiveException(300, "Not supported hash algorithm:" + ((IStateGuard) this).d());
            }
          }

          byte[] buffer = new byte[IStateGuard.baw];
          int bytesRead = 0;
          try {
            // The loop ends on -1 or as soon as bam is set between blocks. bbc keeps a running
            // byte total across all entries, which AppendAsync and Save reset or build on.
            while((bytesRead = input.a(buffer, 0, IStateGuard.baw)) != -1 && !bam) {
              byte[] hashOutput = new byte[IStateGuard.baw];
              bbc += bytesRead;
              if (reportProgress) {
                M((byte[]) null, 0, bbe, bbc);
              }
              if ((bytesRead > 0) && (hasher != null)) {
                try {
                  hasher.TransformBlock(buffer, 0, bytesRead, hashOutput, 0);
                }
                catch (System.Security.Cryptography.CryptographicException ex) {
                  throw new ArchiveException(301, "Error computing hash:" + ArchiveException.M(ex));
                }
              }
              // Each block is hashed before it is written, and NN(0) is called after every block.
              writer.WriteBytes(buffer, 0, bytesRead);
              NN(0);
            }
            // The final hash is finished with an empty block and stored in the header with d, so
            // the header carries the digest of exactly the bytes that went to the writer.
            if (hasher != null) {
              try {
                hasher.TransformFinalBlock(EmptyBytes.qb, 0, 0);
              }
              catch (System.Security.Cryptography.CryptographicException ex) {
                throw new ArchiveException(301, "Error computing hash:" + ArchiveException.M(ex));
              }
              header.d(hasher.Hash);
            }
          }
          finally {
            // Runs on every exit from the data pass, including hash errors and writer exceptions,
            // so the input stream's BN is always reached.
            input.BN();
          }
        }
        // A null result tells WriteEntry and AppendAsync that the entry was stopped and must not
        // be marked as written.
        if (bam) {
          return null;
        }
        // Called only after all data has gone through the writer, and never for the directory
        // branch.
        writer.Initialize();
      }
      return header;
    }

    /// <summary>
    /// Awaitable twin of CreateEntryHeader: ProcessAsync replaces SetOptions, and the CRC, reads,
    /// writes, NN and Initialize steps are awaited. The order of the steps and the null result when
    /// bam is set are the same.
    /// </summary>
    public async Task<EntryHeader> CreateEntryHeaderAsync(string entryName, string filePath, int attributes, string entryComment, StreamWrapper input, long modifiedTime, IAsyncStream writer, int encryption, string entryPassword, bool uniqueKeys, int compressionLevel, bool readFromFile, byte[] salt) {
      bool reportProgress = (writer is EntryStreamWriter || writer is AppendArchiveWriter);

      EntryHeader header = new EntryHeader(entryName);
      if ((input != null) || (!readFromFile)) {
        header.MK(modifiedTime);
      }
      else {
        header.MK(new ArchiveFile(filePath).mH());
      }
      header.Md(attributes);
      header.MB(entryComment);
      header.MI(GetMarkAsText());
      // Directory-like entries pass a zeroed header to ProcessAsync and return without any data
      // pass or InitializeAsync.
      if (Lr(filePath) || ((attributes & 16) == 16)) {
        header.q(0);
        header.MO(10);
        header.c(0);
        header.L(0);
        await writer.ProcessAsync(header);
      }
      else {
        if (compressionLevel < 0) {
          compressionLevel = bba;
        }
        header.h(compressionLevel);
        if (compressionLevel == 0) {
          header.q(0);
          header.MO(10);
        }
        else {
          switch(compressionMethod) {
            case 0: {
              header.q(8);
              writer.SetBufferSize(compressionLevel);
              break;
            }

            case 1: {
              header.q(98);
              break;
            }

            case 2: {
              header.q(12);
              break;
            }
          }
        }

        if (!password.Equals("") || !entryPassword.Equals("")) {
          header.Mh(bal);
          header.MT((password.Equals("") ? entryPassword : password));
          header.MV(true);
          header.Mq((password.Equals("") ? uniqueKeys : AesGenerateUniqueKeys));
          header.MU(salt);
          encryption = (password.Equals("") ? encryption : encryptionMethod);
          if (encryption == 0) {
            if (!useFileModifiedByte) {
              // The CRC pass awaits ComputeCrcAsync, which reads the stream or file once before
              // the data loop reads it again.
              header.G(input != null || readFromFile ? await ComputeCrcAsync(filePath, input) : 0L);
            }
            else {
              header.K(true);
            }
          }
          else {
            header.Ms(encryption);
          }
        }

        if (input != null) {
          if (input.V.Length > 4200000000L) {
            header.M(true);
          }
        }
        else if (new ArchiveFile(filePath).mF() > 4200000000L) {
          header.M(true);
        }
        if (forceZip64) {
          header.M(true);
        }
        // The header must reach the writer before the first WriteBytesAsync call below.
        await writer.ProcessAsync(header);
        if (input == null & readFromFile) {
          input = new EntryStream(filePath);
        }
        if (input != null) {
          System.Security.Cryptography.HashAlgorithm hasher = null;
          if (!ArchiveHelpers.W(((IStateGuard) this).d())) {
            try {
              hasher = CryptoHelper.P(((IStateGuard) this).d());
            }
            catch (System.Security.Cryptography.CryptographicException) {
              throw new ArchiveException(300, "Not supported hash algorithm:" + ((IStateGuard) this).d());
            }
          }

          byte[] buffer = new byte[IStateGuard.baw];
          int bytesRead = 0;
          try {
            // The same stop rule as the blocking loop: the loop ends on -1 or once bam is set, and
            // bbc grows by each block's size.
            while((bytesRead = await input.d(buffer, 0, IStateGuard.baw)) != -1 && !bam) {
              byte[] hashOutput = new byte[IStateGuard.baw];
              bbc += bytesRead;
              if (reportProgress) {
                M((byte[]) null, 0, bbe, bbc);
              }
              if ((bytesRead > 0) && (hasher != null)) {
                try {
                  hasher.TransformBlock(buffer, 0, bytesRead, hashOutput, 0);
                }
                catch (System.Security.Cryptography.CryptographicException ex) {
                  throw new ArchiveException(301, "Error computing hash:" + ArchiveException.M(ex));
                }
              }
              await writer.WriteBytesAsync(buffer, 0, bytesRead);
              await Nw(0);
            }
            if (hasher != null) {
              try {
                hasher.TransformFinalBlock(EmptyBytes.qb, 0, 0);
              }
              catch (System.Security.Cryptography.CryptographicException ex) {
                throw new ArchiveException(301, "Error computing hash:" + ArchiveException.M(ex));
              }
              header.d(hasher.Hash);
            }
          }
          finally {
            input.BN();
          }
        }
        // Returns null without InitializeAsync when stopped, so the caller leaves the entry
        // unmarked.
        if (bam) {
          return null;
        }
        // Called only after every data block has been written.
        await writer.InitializeAsync();
      }
      return header;
    }

    /// <summary>
    /// Writes entry index through the given writer and then copies the header's resulting values
    /// back into the entry. The entry is skipped when V says so, when e rejects its path, or when q
    /// changes the decision.
    /// </summary>
    protected internal virtual void WriteEntry(int index, IAsyncStream writer)  {
      // The one-element array lets q below change the skip decision made here.
      bool[] skip = new bool[] {V(((IEntry) ayg[index]).MM(), index)};
      // When e(index) fails, the entry is skipped and u reports code 136 with the entry's name.
      if (!e(index)) {
        skip[0] = true;
        u("File has relative path outside the root folder.", 136, index, ((IEntry) ayg[index]).K(), true);
      }
      // Called even when skip is already true, so q sees every entry, including those rejected by
      // path.
      q(index, skip);
      if (skip[0]) {
        return;
      }
      // Applies only to entries with no stream: when Lr accepts the path, the attributes are
      // refreshed from the file before the header is built.
      if (((IEntry) ayg[index]).MB() == null) {
        if (Lr(((IEntry) ayg[index]).MM())) {
          int dirAttributes = d(new ArchiveFile(((IEntry) ayg[index]).MM()), true);
          ((IEntry) ayg[index]).q(dirAttributes);
        }
      }

      int attributes = ((IEntry) ayg[index]).h();
      string entryPassword = ((IEntry) ayg[index]).Mh();
      if (entryPassword == null) entryPassword = "";
      // The password-required event can replace the password through passwords[0]; without a
      // handler in bax, the entry's own password, or "" for null, is used.
      string[] passwords = {entryPassword};
      RaisePasswordRequired(index, passwords);
      if (!entryPassword.Equals(passwords[0])) {
        entryPassword = passwords[0];
      }
      // Arguments in the order CreateEntryHeader expects: name, path, attributes, comment, stream,
      // converted time, writer, encryption, password, unique-keys flag, level, read-from-file flag
      // and salt.
      EntryHeader header = CreateEntryHeader(((IEntry) ayg[index]).K(),
        ((IEntry) ayg[index]).MM(),
        attributes,
        ((IEntry) ayg[index]).d(),
        ((IEntry) ayg[index]).MB(),

        TimeConverter.u(((IEntry) ayg.M(index)).G()),
        writer,
        ((IEntry) ayg[index]).MY(),
        entryPassword,
        ((IEntry) ayg[index]).q(),
        ((IEntry) ayg[index]).c(),
        ((IEntry) ayg[index]).M(),
        ((IEntry) ayg[index]).Mr());

      // A stop leaves the entry unmarked and skips FI, so the next Save sees it as not yet
      // written.
      if (bam) {
        return;
      }
      ((IEntry) ayg[index]).i(header.q());
      ((IEntry) ayg[index]).L(header.t());
      ((IEntry) ayg[index]).e(header.K());
      ((IEntry) ayg[index]).M(true);
      ((IEntry) ayg[index]).vn(header.v());
      // Called only after the entry has been updated from the header and marked with M(true).
      FI(index);
    }

    /// <summary>
    /// Awaitable twin of WriteEntry with the same skip, password and copy-back steps; only the
    /// header is built with CreateEntryHeaderAsync.
    /// </summary>
    protected internal virtual async Task WriteEntryAsync(int index, IAsyncStream writer)  {
      bool[] skip = new bool[] {V(((IEntry) ayg[index]).MM(), index)};
      if (!e(index)) {
        skip[0] = true;
        u("File has relative path outside the root folder.", 136, index, ((IEntry) ayg[index]).K(), true);
      }
      q(index, skip);
      if (skip[0]) {
        return;
      }
      if (((IEntry) ayg[index]).MB() == null) {
        if (Lr(((IEntry) ayg[index]).MM())) {
          int dirAttributes = d(new ArchiveFile(((IEntry) ayg[index]).MM()), true);
          ((IEntry) ayg[index]).q(dirAttributes);
        }
      }

      int attributes = ((IEntry) ayg[index]).h();
      string entryPassword = ((IEntry) ayg[index]).Mh();
      if (entryPassword == null) entryPassword = "";
      string[] passwords = {entryPassword};
      RaisePasswordRequired(index, passwords);
      if (!entryPassword.Equals(passwords[0])) {
        entryPassword = passwords[0];
      }
      EntryHeader header = await CreateEntryHeaderAsync(((IEntry) ayg[index]).K(),
        ((IEntry) ayg[index]).MM(),
        attributes,
        ((IEntry) ayg[index]).d(),
        ((IEntry) ayg[index]).MB(),

        TimeConverter.u(((IEntry) ayg.M(index)).G()),
        writer,
        ((IEntry) ayg[index]).MY(),
        entryPassword,
        ((IEntry) ayg[index]).q(),
        ((IEntry) ayg[index]).c(),
        ((IEntry) ayg[index]).M(),
        ((IEntry) ayg[index]).Mr());

      if (bam) {
        return;
      }
      ((IEntry) ayg[index]).i(header.q());
      ((IEntry) ayg[index]).L(header.t());
      ((IEntry) ayg[index]).e(header.K());
      ((IEntry) ayg[index]).M(true);
      ((IEntry) ayg[index]).vn(header.v());
      FI(index);
    }

    /// <summary>
    /// Ordinal, case-sensitive comparison of each entry's K() name; the result is false for an
    /// empty list.
    /// </summary>
    public bool ContainsEntry(string name) {
      for (int i = 0; i < ayg.Count; i++) if (((IEntry) ayg[i]).K().Equals(name)) return true;
      return false;
    }


    /// <summary>
    /// Adds the selected entries to an existing archive file without rewriting it. It refuses
    /// in-memory and streamed archives and file names that fail mk. It then loads the current
    /// contents through an AppendArchiveWriter, settles name clashes, removes replaced entries,
    /// writes the new ones and rescans.
    /// </summary>
    public async Task AppendAsync()  {

      if (((IStateGuard) this).M()) M(125, "Component is busy.");
      // Checked in order: busy, a non-empty in-memory array, a read stream in base.N, an empty
      // bbe, and finally a file name that fails mk.
      if (inMemoryArchive != null && inMemoryArchive.Length > 0) {
        M(121, "Append not supported for in-memory archives.");
      }
      else if (base.N != null) {
        M(121, "Append not supported for streamed archives.");
      }
      else if (bbe.Length == 0) {
        M(121, "Append not supported for in-memory archives.");
      }
      else if (!new ArchiveFile(bbe).mk()) {
        M(119, "A valid archive filename must be specified.");
      }
      // Records whether CloseReader already ran, so that the finally block does not call it a
      // second time.
      bool closed = false;

      try {

        // A second ZipArchive sharing bax, the permission setting, v(G()) and the file name holds
        // the entries already on disk, leaving this object's own ayg for the entries being added.
        ZipArchive existing;
        existing = new ZipArchive(bax, new Object());

        existing.SetInheritPermissions(GetInheritPermissions());
        existing.v(G());
        existing.SetFileName(((IStateGuard) this).MU());

        if (((IStateGuard) this).M()) {
          M(125, "Component is busy.");
        }

        // When bak is still 1 from an earlier scan and the reader reports no change on disk, bak
        // is left as it is; otherwise it is set to 1. Either way a new AppendArchiveWriter is
        // opened and its entries are loaded into existing.
        if (bak == 1 && !ArchiveReader.HasChangedOnDisk()) {
          ArchiveReader = new AppendArchiveWriter(bbe,
                          CreateCompressor(),
                          bal,
                          bax);
          existing.LoadEntries(ArchiveReader);
        }
        else {
          bak = 1;
          ArchiveReader = new AppendArchiveWriter(bbe,
                          CreateCompressor(),
                          bal,
                          bax);
          existing.LoadEntries(ArchiveReader);
        }

        // selected has one flag per entry of this archive, while replaced has one flag per entry
        // already on disk.
        bool[] selected = new bool[ayg.Count];
        bool[] replaced = new bool[ArchiveReader.EntryCount];
        bool hasReplacements = false;

        int appendCount = 0;

        // bbd sums the sizes of the entries to append for the size check below, and bbc restarts
        // the byte total that CreateEntryHeader reports.
        bbd = 0;
        bbc = 0;

        // Entries for which d(i) is true are passed over and stay unselected.
        for(int i = 0; i < ayg.Count; i++) {
          selected[i] = false;

          if (d(i)) continue;

          IEntry entry = (IEntry) ayg[i];

          // An entry with s() false, no stream and a path that ArchiveHelpers.W accepts gets
          // v(false). A name ending in "/" or "\" gains attribute bit 16, and a zero time becomes
          // the current time from DateTimeUtil.q, converted through TimeConverter.R.
          if (!entry.s() && ArchiveHelpers.W(entry.MM()) && entry.MB() == null) { 
            entry.v(false);
            if (entry.K().EndsWith("/", StringComparison.Ordinal) || entry.K().EndsWith("\\", StringComparison.Ordinal)) {
              entry.q(entry.h() | 16);
            }
            if (entry.G() == 0) {
              long modified;
              modified = DateTimeUtil.q();
              modified = TimeConverter.R(modified);
              entry.n(modified);
            }
          }
          else {
            entry.v(true);
          }

          // By default, an entry already marked as written by M() is not added again.
          bool add = !entry.M();

          // For file-backed entries that V does not reject, a name already present in existing has
          // to be renamed or overwritten before it can be added.
          if (!entry.s() && !V(entry.MM(), i)) {
            if (!existing.ContainsEntry(entry.K())) {
              add = true;
            }
            else {
              // The event gets the name and the overwrite default baz in one-element arrays. A
              // changed name or a true flag coming back decides whether the entry is still added.
              add = false;
              string name = entry.K();
              string[] names = new string[] {name};
              bool[] overwriteFlags = new bool[] {baz};
              p(names, overwriteFlags);

              bool renamed = !name.Equals(names[0]);
              bool overwrite = overwriteFlags[0];

              // A rename takes priority: the entry is added under the new name and nothing on disk
              // is replaced. Only when the name is kept and overwrite is true is an old entry
              // marked for removal.
              if (overwrite | renamed) { 

                if (renamed) {
                  add = true;
                  entry.X(names[0]);
                }
                else if (overwrite) {
                  add = true;

                  // Marks the first stored entry whose X() name equals the old name; later entries
                  // with the same name stay on disk.
                  for (int existingIndex = 0; existingIndex < ArchiveReader.EntryCount; existingIndex++) {
                    if (name.Equals(ArchiveReader.GetEntry(existingIndex).X())) {
                      replaced[existingIndex] = true;
                      break;
                    }
                  }
                  hasReplacements = true;

                }
              }
            }
            // A clash that is neither renamed nor overwritten is reported through V with code 133,
            // and the entry is not appended.
            if (!add) {
              V("File already exists in the archive.", 133, i, entry.K());
            }
          }

          // bbd adds the stream length when the entry has one, and entry.Ms() otherwise.
          if (add) {
            selected[i] = true;

            if (entry.MB() != null) bbd += entry.MB().V.Length;
            else bbd += entry.Ms();
            appendCount++;
          }
        }

        // Replaced entries are removed before anything is appended. Because the removal changes
        // the file, the reader is closed and a new AppendArchiveWriter is opened over it, with bak
        // set to 2 during the removal and back to 1 afterwards.
        if (hasReplacements) {
          bak = 2;
          await ArchiveReader.RemoveEntriesAsync(replaced, existing);
          CloseReader();
          ArchiveReader = new AppendArchiveWriter(bbe,
          CreateCompressor(),
          bal,
          bax);
          bak = 1;
        }

        // With nothing selected, no writer options are set and the method goes straight to closing
        // and rescanning.
        if (appendCount > 0) {
          ((AppendArchiveWriter) ArchiveReader).SetName(GetArchiveComment());
          // The current file length plus bbd is compared with 4,200,000,000; for example, a
          // 4,100,000,000-byte file plus 200,000,000 bytes of new data gives 4,300,000,000 and
          // turns the flag on.
          if ((new ArchiveFile(bbe).mF() + bbd) > 4200000000L) {
            ((AppendArchiveWriter) ArchiveReader).SetAsync(true);
          }
          // The existing entry count plus the appended count above 65534 also switches to zip64.
          // The classic entry count field is 16 bits wide.
          if (existing.GetEntries().Count + appendCount > 65534) {
            ((AppendArchiveWriter) ArchiveReader).SetAsync(true);
          }
          // bak is 2 for the whole write loop.
          bak = 2;

          // Each selected entry is checked again with e and q, the same way as in WriteEntry,
          // because the handlers can still skip it here.
          for (int index = 0; index < ayg.Count; index++)  {
            if (!selected[index]) continue;

            bool[] skip = new bool[1];
            if (!e(index)) {
              skip[0] = true;
              u("File has relative path outside the root folder.", 136, index, ((IEntry) ayg[index]).K(), true);
            }

            q(index, skip);

            if (skip[0]) {
              continue;
            }

            IEntry current = (IEntry) ayg[index];
            int attributes = current.h();
            // The entry comment passed here is always "", and the password is the entry's own Mh()
            // with no password event raised. The returned header is not kept; only bam decides
            // whether the entry is marked.
            EntryHeader header = await CreateEntryHeaderAsync(current.K(), current.MM(), attributes, "", current.MB(), TimeConverter.u(current.G()), ((AppendArchiveWriter) ArchiveReader), current.MY(), current.Mh(), current.q(), current.c(), current.M(), current.Mr());
            if (!bam) {
              current.M(true);
              FI(index);
            }
          }
          // A stopped append awaits M() on the writer; a completed one awaits ResetAsync.
          if (bam) {
            await ((AppendArchiveWriter) ArchiveReader).M();
          } else {
            await ((AppendArchiveWriter) ArchiveReader).ResetAsync();
          }
        }
        // After closing, bak returns to 0, and the archive is rescanned unless stopped, so ayg
        // ends up matching the file on disk.
        CloseReader();
        closed = true;
        bak = 0;
        if (!bam) {
          await ScanAsync();
        }
        // The stop flag is cleared so that the next operation starts fresh.
        bam = false;
      }
      catch (IOException ex) {
        X(ex);
      }
      finally {
        // bak is set to 0 unless it is 1, and the reader is closed here only if the normal path
        // did not reach its own CloseReader.
        if (!(bak == 1)) bak = 0;
        if (!closed) {
          try {
            CloseReader();
          } catch (IOException ex) {
            X(ex);
          }
        }
      }
    }

    /// <summary>
    /// Removes the entries that match filter but do not match ayi. It scans first so that ayg and
    /// the reader match the file, then rescans after the removal unless stopped.
    /// </summary>
    public async Task DeleteEntriesAsync(string filter) {
      if (((IStateGuard) this).M()) {
        M(125, "Component is busy.");
      }

      if (inMemoryArchive != null && inMemoryArchive.Length > 0) {
        M(122, "Delete not supported for in-memory archives.");
      }

      try {
        // The scan rebuilds ayg, so the toDelete flags below line up with the reader's entry
        // order.
        await ScanAsync();
        await ArchiveReader.ReloadIfChangedAsync();
        bak = 2;
        // Each flag is true when g matches the entry's K() name against filter and g does not
        // match it against ayi.
        bool[] toDelete = new bool[ayg.Count];
        for (int i = 0; i < ayg.Count; i++) {
          toDelete[i] = (g(((IEntry) ayg[i]).K(), filter, false) && !g(((IEntry) ayg[i]).K(), ayi, false));
        }
        // bak is 2 during the removal and is set back to 1 afterwards; an IOException sets it to 0
        // and passes the exception to X.
        await ArchiveReader.RemoveEntriesAsync(toDelete, this);
        bak = 1;
        if (!bam) {
          await ScanAsync();
        }
        bam = false;
      }
      catch (IOException ex) {
        bak = 0;
        X(ex);
      }
    }

    /// <summary>
    /// Rewrites the entries that match filter but not ayi, using the entry settings held before
    /// this call. It requires an earlier scan, because the rescan inside replaces ayg.
    /// </summary>
    public async Task UpdateEntriesAsync(string filter) {
      if (((IStateGuard) this).M()) {
        M(125, "Component is busy.");
      }

      if (inMemoryArchive != null && inMemoryArchive.Length > 0) {
        M(122, "Delete not supported for in-memory archives.");
      }

      // Updating depends on entries the caller has already loaded and changed, so a missing scan
      // is reported with code 116.
      if (!scanned) {
        M(116, "Please scan the archive first before updating.");
      }

      try {

        // The current entries are copied before ScanAsync clears ayg and reloads it from disk. Any
        // entry whose Clone throws is kept as the same object instead.
        ObjectList snapshot;
        snapshot = new ObjectList();

        for(int i=0;i<ayg.Count;i++) {
          try {
            snapshot.Add(((IEntry) ayg[i]).Clone());
          }
          catch (Exception) {
            snapshot.Add((IEntry) ayg[i]);
          }
        }

        // The rescan and reload make the toUpdate flags below follow the archive as it is now on
        // disk.
        await ScanAsync();
        await ArchiveReader.ReloadIfChangedAsync();
        bak = 2;

        bool[] toUpdate = new bool[ayg.Count];
        for (int i = 0; i < ayg.Count; i++) toUpdate[i] = (g(((IEntry) ayg[i]).K(), filter, false) && !g(((IEntry) ayg[i]).K(), ayi, false));
        // The reader gets the flags, the snapshot taken before the rescan, and this object.
        await ArchiveReader.SaveEntriesAsync(toUpdate, snapshot, this);
        bak = 1;
        if (!bam) {
          await ScanAsync();
        }
        bam = false;
      }
      catch (IOException ex) {
        bak = 0;
        X(ex);
      }
    }

    /// <summary>
    /// Returns a new compressor on each call, built from the current options: 1 gives PPMd with the
    /// model order and sub-allocation size, 2 gives bzip2 with blockSize, and 0 or any other value
    /// gives StoreCompressor.
    /// </summary>
    public ICompressor CreateCompressor() {
      ICompressor compressor;

      switch(compressionMethod) {
        case 0: {
          compressor = new StoreCompressor();
          break;
        }

        case 1: {
          compressor = new PpmdCompressor(GetMaximumModelOrder(), GetSubAllocSize());
          break;
        }

        case 2: {
          compressor = new Bzip2Compressor(blockSize);
          break;
        }

        default: {
          compressor = new StoreCompressor();
          break;
        }
      }

      return compressor;
    }

    /// <summary>
    /// Writes every entry flagged in ayh through ActiveWriter. A new writer is built only when
    /// writeState is IdleState; otherwise base.L() runs and the writer left open by an earlier call
    /// is reused.
    /// </summary>
    public override async Task SaveAsync()  {
      ArchiveFile file;
      ICompressor compressor;

      try {
        // The writer and its options are set up only at the start of a fresh archive, so the
        // starting offset, comment and zip64 settings are fixed by the first Save of a pending
        // series.
        if (writeState == IdleState) {

          // When BO() returns false, the method returns before bak or the writer is touched.
          if (!BO()) return;

          bak = 2;
          file = bbe.Equals("") ? null : new ArchiveFile(bbe);
          compressor = CreateCompressor();

          // Writer choice: a bar stream gives a SeekableArchiveWriter, which also gets this object
          // as its sink when bbb is set. bbb without a file gives a writer with no stream; bbb
          // with a file writes through ArchiveWriteStream; otherwise an EntryStreamWriter opens
          // the file in "rw" mode.
          if (bbb && bar != null) {
            ActiveWriter = new SeekableArchiveWriter(bar, compressor, bal, (IByteSink) this);
          }
          else if (bar != null) {
            ActiveWriter = new SeekableArchiveWriter(bar, compressor, bal, (IByteSink) null);
          }
          else if (bbb && file == null) {
            ActiveWriter = new SeekableArchiveWriter((StreamWrapper) null, compressor, bal, (IByteSink) this);
          }
          else if (bbb) {
            ActiveWriter = new SeekableArchiveWriter((StreamWrapper) new ArchiveWriteStream(file), compressor, bal, (IByteSink) this);
          }
          else {
            ActiveWriter = new EntryStreamWriter(new ReadWriteStream(file, "rw"),
            compressor,
            bal);
          }

          // These settings must reach the writer before the first entry is written by the loop
          // below.
          ActiveWriter.SetPosition(GetStartingOffset());
          ActiveWriter.SetFlushing(true);
          ActiveWriter.SetName(ArchiveComment);
          // The flag is set when the expected data size bbd exceeds 4,200,000,000 or forceZip64 is
          // on.
          if (bbd > 4200000000L || forceZip64) ActiveWriter.SetAsync(true);
          // Also set when ayg holds 65,534 entries or more.
          if (!(ayg.Count < 65534)) ActiveWriter.SetAsync(true);

          // A password combined with bbb or a bar stream goes to M with code 106 unless
          // EnableStreamingEncryption is set.
          if (!password.Equals("") && (bbb || bar != null)) {
            if (!EnableStreamingEncryption) {
              M(106, "Streaming not supported while encrypting zip files.");
            }
          }

          // Keeping the writer open means that a later Save skips the setup above and goes through
          // base.L() instead.
          if (!GetCloseArchiveAfterCompress()) {
            writeState = PendingState;
          }
        }
        else {
          // The pending writer keeps its earlier settings.
          base.L();
        }

        // Entries are written in ayg order, and the loop stops starting new entries once bam is
        // set.
        for(int i = 0; i < ayg.Count; i++) if (ayh[i] && !bam) await WriteEntryAsync(i, ActiveWriter);

        // When the archive is to be closed, ResetAsync runs unless stopped. Finish is called when
        // there is no bar stream or bao is set, and the writer is then dropped so that the next
        // Save starts a new archive.
        if (GetCloseArchiveAfterCompress()) {
          if (!bam) await ActiveWriter.ResetAsync();

          if (bar == null || bao) ActiveWriter.Finish();

          ActiveWriter = null;
          writeState = IdleState;
        }
      }
      catch (Exception ex) {
        // Any failure returns writeState to IdleState and finishes the writer as far as possible,
        // ignoring errors from Finish, so the next Save builds a new writer.
        writeState = IdleState;
        try {
          if ((bar == null || bao) && ActiveWriter != null) ActiveWriter.Finish();
        }
        catch (Exception) {
          ;
        }
        bak = 0;

        // IOExceptions go to X, ArchiveExceptions are rethrown unchanged, and any other exception
        // becomes code 700; for example, an InvalidOperationException gives "Unknown exception
        // type (InvalidOperationException): " followed by its message.
        if (ex is IOException) {
          X((IOException) ex);
        }
        else if (ex is ArchiveException) {
          throw (ArchiveException) ex;
        }
        else {
          string typeName = ex.GetType().Name;
          string message = "Unknown exception type (" + typeName + "): " + ArchiveException.M(ex);

          throw new ArchiveException(700, message);
        }
      }
      bak = 0;

      // After a stop, mP is called on the file named by bbe, its errors are ignored, and the
      // component is reset.
      if (bam) {
        try {
          new ArchiveFile(bbe).mP();
        }
        catch (Exception) {
          ;
        }
        await ResetAsync();
      }
    }

    /// <summary>
    /// Blocking twin of SaveAsync with the same writer choice, size and count checks,
    /// pending-writer handling and error mapping; entries go through WriteEntry and the writer is
    /// closed with Reset.
    /// </summary>
    public override void Save()  {
      ArchiveFile file;
      ICompressor compressor;

      try {
        if (writeState == IdleState) {

          if (!BO()) return;

          bak = 2;
          file = bbe.Equals("") ? null : new ArchiveFile(bbe);
          compressor = CreateCompressor();

          if (bbb && bar != null) {
            ActiveWriter = new SeekableArchiveWriter(bar, compressor, bal, (IByteSink) this);
          }
          else if (bar != null) {
            ActiveWriter = new SeekableArchiveWriter(bar, compressor, bal, (IByteSink) null);
          }
          else if (bbb && file == null) {
            ActiveWriter = new SeekableArchiveWriter((StreamWrapper) null, compressor, bal, (IByteSink) this);
          }
          else if (bbb) {
            ActiveWriter = new SeekableArchiveWriter((StreamWrapper) new ArchiveWriteStream(file), compressor, bal, (IByteSink) this);
          }
          else {
            ActiveWriter = new EntryStreamWriter(new ReadWriteStream(file, "rw"),
            compressor,
            bal);
          }

          ActiveWriter.SetPosition(GetStartingOffset());
          ActiveWriter.SetFlushing(true);
          ActiveWriter.SetName(ArchiveComment);
          if (bbd > 4200000000L || forceZip64) ActiveWriter.SetAsync(true);
          if (!(ayg.Count < 65534)) ActiveWriter.SetAsync(true);

          if (!password.Equals("") && (bbb || bar != null)) {
            if (!EnableStreamingEncryption) {
              M(106, "Streaming not supported while encrypting zip files.");
            }
          }

          if (!GetCloseArchiveAfterCompress()) {
            writeState = PendingState;
          }
        }
        else {
          base.L();
        }

        // Same order and stop rule as the async loop.
        for(int i = 0; i < ayg.Count; i++) if (ayh[i] && !bam) WriteEntry(i, ActiveWriter);

        if (GetCloseArchiveAfterCompress()) {
          // Finish follows the same rule as in SaveAsync: it is called when bar is null or bao is
          // set.
          if (!bam) ActiveWriter.Reset();

          if (bar == null || bao) ActiveWriter.Finish();

          ActiveWriter = null;
          writeState = IdleState;
        }
      }
      catch (Exception ex) {
        writeState = IdleState;
        try {
          if ((bar == null || bao) && ActiveWriter != null) ActiveWriter.Finish();
        }
        catch (Exception) {
          ;
        }
        bak = 0;

        if (ex is IOException) {
          X((IOException) ex);
        }
        else if (ex is ArchiveException) {
          throw (ArchiveException) ex;
        }
        else {
          string typeName = ex.GetType().Name;
          string message = "Unknown exception type (" + typeName + "): " + ArchiveException.M(ex);

          throw new ArchiveException(700, message);
        }
      }
      bak = 0;

      if (bam) {
        try {
          new ArchiveFile(bbe).mP();
        }
        catch (Exception) {
          ;
        }
        Reset();
      }
    }

    /// <summary>
    /// Picks the charset for the reader: a value of bal that ArchiveHelpers.W rejects is returned
    /// as it is. When W accepts bal, "IBM437" is returned while useIbm437Encoding is true, and bal
    /// otherwise.
    /// </summary>
    private string GetCharset() {
      if (!ArchiveHelpers.W(bal)) {
        return bal;
      }
      else if (useIbm437Encoding) {
        return "IBM437";
      }
      else return bal;
    }

    /// <summary>
    /// Replaces every entry in ayg with one new entry per header in the given reader, in the
    /// reader's order. Each entry is marked as already written with M(true), so a following Save
    /// does not write it again.
    /// </summary>
    private void LoadEntries(ZipArchive2 archive)  {
      // Clearing first keeps the indexes in ayg equal to the reader's entry indexes, which
      // ExtractEntry and VerifyPasswordAsync rely on.
      ayg.Clear();
      for (int i = 0; i < archive.EntryCount ; i++) {
        EntryHeader header = archive.GetEntry(i);
        AddEntry();
        ((IEntry) ayg.M(i)).n(TimeConverter.R(header.yU()));
        ((IEntry) ayg[i]).X(Fl(header.X()).Replace('\u00A0', 'á'));
        ((IEntry) ayg[i]).o(FN(header.X()).Replace('\u00A0', 'á'));
        ((IEntry) ayg[i]).L(header.t());
        ((IEntry) ayg[i]).e(header.K());
        ((IEntry) ayg[i]).q(header.yG());
        ((IEntry) ayg[i]).b(header.yq());
        ((IEntry) ayg[i]).vv(password);
        ((IEntry) ayg[i]).vM(header.j());
        ((IEntry) ayg[i]).i(header.q());
        ((IEntry) ayg[i]).G((header.h() ? header.yy() : 0));
        ((IEntry) ayg[i]).M(true);
      }
      // The archive comment is taken from the reader, replacing any comment set before the scan.
      ArchiveComment = archive.ArchiveComment ;

      // Marks the archive as scanned, which UpdateEntriesAsync requires and VerifyPasswordAsync
      // checks.
      scanned = true;
    }
    /// <summary>
    /// Opens a new reader over the current source, reads its central directory and loads the
    /// entries. bak is set to 1 and is not cleared here. The reader is suspended once its entries
    /// are loaded.
    /// </summary>
    public override async Task ScanAsync() {
      if (((IStateGuard) this).M()) M(125, "Component is busy.");

      bak = 1;

      try {
        if (ArchiveReader != null) CloseReader();

        // Source priority: the base.N stream first, then the file in bbe when no in-memory array
        // is set or the array is empty, and finally the in-memory array.
        if (base.N != null) {
          ArchiveReader = new ZipArchive2(base.N, GetCharset(), bax, ignoreVersion);
        }
        else if (inMemoryArchive == null || inMemoryArchive.Length == 0) {
          // A missing file name is reported with code 119 before any reader is created.
          if (bbe.Equals("")) M(119, "A valid archive filename must be specified.");

          ArchiveReader = new ZipArchive2(bbe, GetCharset(), bax, ignoreVersion);
        }
        else {
          ArchiveReader = new ZipArchive2(inMemoryArchive, GetCharset(), bax, ignoreVersion);
        }
        // The streaming flag and the entry list are set only after the central directory has been
        // read.
        await ArchiveReader.ReadCentralDirectoryAsync();
        ArchiveReader.SetStreamingFlag(usePlatformCompressionApi);
        LoadEntries(ArchiveReader);

        // Later operations call ReloadIfChanged or ReloadIfChangedAsync on the reader before using
        // it again.
        ArchiveReader.Suspend();

      }
      catch (Exception ex) {
        // On failure the list is emptied and the guard reset before the exception goes to X, so no
        // half-loaded entries remain.
        ayg.Clear();
        ((IStateGuard) this).c();
        X(ex);
      }
    }

    /// <summary>
    /// Blocking twin of ScanAsync with the same source order, failure handling and final Suspend.
    /// </summary>
    public override void Scan() {
      if (((IStateGuard) this).M()) M(125, "Component is busy.");

      bak = 1;

      try {
        if (ArchiveReader != null) CloseReader();

        if (base.N != null) {
          ArchiveReader = new ZipArchive2(base.N, GetCharset(), bax, ignoreVersion);
        }
        else if (inMemoryArchive == null || inMemoryArchive.Length == 0) {
          if (bbe.Equals("")) M(119, "A valid archive filename must be specified.");

          ArchiveReader = new ZipArchive2(bbe, GetCharset(), bax, ignoreVersion);
        }
        else {
          ArchiveReader = new ZipArchive2(inMemoryArchive, GetCharset(), bax, ignoreVersion);
        }
        ArchiveReader.ReadCentralDirectory();
        ArchiveReader.SetStreamingFlag(usePlatformCompressionApi);
        LoadEntries(ArchiveReader);

        ArchiveReader.Suspend();

      }
      catch (Exception ex) {
        ayg.Clear();
        ((IStateGuard) this).c();
        X(ex);
      }
    }

    /// <summary>
    /// Passes the entry's password to the reader as bytes from GetPasswordBytes; an empty password
    /// leaves the reader's current password in place.
    /// </summary>
    protected internal override void SetEntryPassword(int index) {
      string entryPassword = ((IEntry) ayg[index]).Mh();

      if (!entryPassword.Equals("")) ArchiveReader.SetPassword(GetPasswordBytes(entryPassword));
    }
    /// <summary>
    /// Reloads the reader if the archive changed on disk.
    /// </summary>
    protected internal override void FinishReading()  {
      ArchiveReader.ReloadIfChanged();
    }
    protected internal override async Task WaitForReaderAsync()  {
      await ArchiveReader.ReloadIfChangedAsync();
    }

    /// <summary>
    /// Suspends the reader after a read operation, matching the Suspend at the end of each scan.
    /// </summary>
    protected internal override void EndReader()  {
      ArchiveReader.Suspend();
    }

    /// <summary>
    /// Calls Resume on the current reader when there is one; a null reader is ignored.
    /// </summary>
    protected internal void CloseReader() {
      if (ArchiveReader != null) {
        ArchiveReader.Resume();
      }
    }

    /// <summary>
    /// Extracts one entry, or creates its directory. A password failure with code 105 triggers a
    /// retry with a password from the event.
    /// </summary>
    protected internal override void ExtractEntry(int index)  {
      try {
        EntryHeader header = ArchiveReader.GetEntry(index);

        // Directory entries get their folder created under ayf only when the path is non-empty,
        // bap is set and MO() is null; a failed EE call is reported with code 113.
        if ((header.yG() & 16) != 0) {
          if (((IEntry) ayg[index]).MM().Length > 0 && bap && ((IEntry) ayg[index]).MO() == null) {

            string dirPath = ayf + ((IEntry) ayg[index]).MM();

            ArchiveFile dir = new ArchiveFile(dirPath);
            if (!dir.mk()) {
              bool created = dir.EE();
              if (!created) M(113, "Failed to create necessary directories.");
            }
          }
        }
        else {
          // V writes the entry from the stream opened by the reader. When it succeeds, is not
          // stopped, bap is set, MO() is null and the path is non-empty, v applies the entry's
          // attributes to the written file.
          bool extracted = V(((IEntry) ayg[index]).MM(), ((IEntry) ayg[index]).K(), ArchiveReader.OpenEntryStream(index), ArchiveReader.GetEntry(index).yU(), index, ((IEntry) ayg[index]).MO());
          if (((IEntry) ayg[index]).MO() == null && extracted && !bam && bap && !((IEntry) ayg[index]).MM().Equals("")) {
            v(new ArchiveFile(ayf + ((IEntry) ayg[index]).MM()), ((IEntry) ayg[index]).h());
          }
        }
      }
      catch (IOException ex) {
        X(ex);
      }
      catch (ArchiveException ex) {
        // Only code 105 is retried; every other ArchiveException is rethrown as it is.
        if (ex.mD() == 105) {
          // this is a password exception. Get the password and retry
          string[] passwords = { "" };
          // An empty answer from the event, including the case where no handler is set in bax,
          // rethrows the original exception.
          RaisePasswordRequired(index, passwords);
          if (passwords[0].Length == 0) {
            throw ex;
          }

          ((IEntry) ayg[index]).vv(passwords[0]);
          SetEntryPassword(index);
          // The retry calls this method again, so each wrong but non-empty password from the event
          // leads to another attempt.
          ExtractEntry(index);
        }
        else {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Awaitable twin of ExtractEntry with the same directory handling, attribute step and code 105
    /// retry.
    /// </summary>
    protected internal override async Task ExtractEntryAsync(int index)  {
      try {
        EntryHeader header = ArchiveReader.GetEntry(index);

        if ((header.yG() & 16) != 0) {
          if (((IEntry) ayg[index]).MM().Length > 0 && bap && ((IEntry) ayg[index]).MO() == null) {

            string dirPath = ayf + ((IEntry) ayg[index]).MM();

            ArchiveFile dir = new ArchiveFile(dirPath);
            if (!dir.mk()) {
              bool created = dir.EE();
              if (!created) M(113, "Failed to create necessary directories.");
            }
          }
        }
        else {
          bool extracted = await M(((IEntry) ayg[index]).MM(), ((IEntry) ayg[index]).K(), ArchiveReader.OpenEntryStream(index), ArchiveReader.GetEntry(index).yU(), index, ((IEntry) ayg[index]).MO());
          if (((IEntry) ayg[index]).MO() == null && extracted && !bam && bap && !((IEntry) ayg[index]).MM().Equals("")) {
            v(new ArchiveFile(ayf + ((IEntry) ayg[index]).MM()), ((IEntry) ayg[index]).h());
          }
        }
      }
      catch (IOException ex) {
        X(ex);
      }
      catch (ArchiveException ex) {
        // Same retry rule as the blocking version: an empty password rethrows, any other is stored
        // and the extraction is awaited again.
        if (ex.mD() == 105) {
          // this is a password exception. Get the password and retry
          string[] passwords = { "" };
          RaisePasswordRequired(index, passwords);
          if (passwords[0].Length == 0) {
            throw ex;
          }

          ((IEntry) ayg[index]).vv(passwords[0]);
          SetEntryPassword(index);
          await ExtractEntryAsync(index);
        }
        else {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Closes the reader only when one exists.
    /// </summary>
    protected internal override void CloseReaderIfOpen()  {
      if (ArchiveReader != null) CloseReader();
    }

    /// <summary>
    /// After the base reset, restores the password, comment, text flag, offset, scan flag, platform
    /// API flag, zip64 flag, delete-event flag and write state to their defaults. Compression,
    /// encryption and other options keep their values.
    /// </summary>
    public override async Task ResetAsync() {
      await base.ResetAsync();

      SetPassword("");
      SetArchiveComment("");
      SetMarkAsText(false);
      // Fields are assigned directly here, so no entry in ayg receives them, unlike the password,
      // which goes through SetPassword.
      startingOffset = 0;
      scanned = false;
      usePlatformCompressionApi = false;
      forceZip64 = false;
      enableDeleteFileEvents = false;
      writeState = IdleState;
    }

    /// <summary>
    /// Blocking twin of ResetAsync with the same defaults.
    /// </summary>
    public override void Reset() {
      base.Reset();

      SetPassword("");
      SetArchiveComment("");
      SetMarkAsText(false);
      startingOffset = 0;
      scanned = false;
      usePlatformCompressionApi = false;
      forceZip64 = false;
      enableDeleteFileEvents = false;
      writeState = IdleState;
    }

    /// <summary>
    /// Returns false when opening an entry stream throws for any checked entry. A negative index
    /// checks every entry, and any other index checks only that one, so an index of 2 tests only
    /// entry 2.
    /// </summary>
    public async Task<bool> VerifyPasswordAsync(int index) {
      bool passwordValid;
      passwordValid = true;
      // Scans first when no scan has run, so that the reader exists.
      if (scanned == false) {
        await ScanAsync();
      }

      try {
        await ArchiveReader.ReloadIfChangedAsync();
        // Walks the reader's entry array and sets each checked entry's password on the reader
        // before testing it.
        for (int i=0;i<ArchiveReader.Entries.Length;i++) {
          if ((index >= 0) && (index != i)) {
            continue;
          }
          EntryHeader entry = ArchiveReader.Entries[i];

          this.SetEntryPassword(i);
          // Only entries for which j() is true are tested, by opening their stream; the stream's
          // BN is called afterwards and its errors are ignored.
          if (entry.j()) {
            StreamWrapper stream;
            stream = null;
            try {
              stream = ArchiveReader.OpenEntryStream(i);
            }
            catch (Exception) {
              // The first failure ends the walk, so later entries are not tested.
              passwordValid = false;
              break;
            }
            finally {
              if (stream != null) {
                try {
                  stream.BN();
                }
                catch(Exception) {
                  ;
                }
              }
            }
          }
        }
      }
      catch (Exception) {
        // Errors outside the stream test are ignored and leave the result as it was, so an
        // out-of-range index returns true; the reader is suspended in every case.
        ;
      }
      finally {
        try {
          ArchiveReader.Suspend();
        }
        catch(Exception) {
          ;
        }
      }
      // True also when no entry was tested.
      return passwordValid;
    }
    /// <summary>
    /// The array lets the handler return a password in passwords[0]; without a handler in bax the
    /// array is left unchanged.
    /// </summary>
    public void RaisePasswordRequired(int index, string [] passwords) {
      if (bax != null && bax is IPasswordEvents)
      {
        ((IPasswordEvents) bax).FirePassword(index, passwords);
      } 
    }
  }

}
