/*
 * Runs the client side of HTTP transfers: it holds request settings, headers and the local file or
 * stream that a transfer reads from or writes to. Downloads go through SetupDownload, which picks
 * the sink and starts progress; requests go through SendRequest; FinishDownload then decrypts or
 * decompresses any temporary file through ProcessFile. Uploads are split into fragments by
 * UploadData and ReadFragment, and subclasses send each one through SendFragment. Transfer events
 * from the base class are forwarded to the Jki owner and also drive one shared progress state
 * machine. ResetTransfer and ResetRequest clear per-request state, so they must run between
 * transfers.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ipw240p {
  /// <summary>
  /// Subclasses supply logging and the response handlers, and may override SendFragment,
  /// UpdateLocalFile, OnHeadFailed and OnFragmentSent.
  /// </summary>
  internal abstract class HttpTransferBase : JMx {

    // *** local fields ***
    protected internal bool accumulatePages;
    private bool allowTransferEventOnly;
    protected internal long transferredDataLimit;
    protected internal int encryptionAlgorithm;
    protected internal int encryptionPasswordKdf;
    protected internal int fragmentSize;
    protected internal bool overwrite;
    protected internal bool progressAbsolute;
    protected internal int progressStep;
    protected internal long startByte;
    protected internal bool usePlatformHash;
    protected internal bool auxFlag;
    private int compressionMethod;
    protected internal bool delimitRawMessages;
    private int fragmentCount;
    private int fragmentIndex;
    private bool interrupted;
    protected internal bool ignoreRange;
    /// <summary>
    /// 0 means idle, 1 means an upload has started, 2 means an upload is running, 3 means a
    /// download has started and 4 means a download is running; UpdateProgress moves between these
    /// states.
    /// </summary>
    private int progressState;
    private long progressBase;
    private int lastPercent;
    private long progressCurrent;
    /// <summary>
    /// Reference count of upload progress users, so that nested StartUploadProgress calls share one
    /// progress run until the last EndProgress.
    /// </summary>
    private int progressUsers;
    private long progressTotal;
    protected internal dor downloadTempFile = new dor();
    protected internal dor encryptionIV = new dor();
    protected internal dor encryptionKey = new dor();
    protected internal dor encryptionPassword = new dor();
    protected internal doy localFile = new doy();
    protected internal dor range = new dor();
    protected internal dor rawRequest = new dor();
    protected internal dor rawResponse = new dor();
    protected internal dor tempPath = new dor();
    protected internal bool oauthResetData = true;
    /// <summary>
    /// Events are forwarded only when the first constructor argument is a Jki; otherwise every Fire
    /// call is skipped.
    /// </summary>
    private Jki owner = null;
    protected internal dCh downloadStream = null;
    protected internal dCh uploadStream = null;
    protected internal dqi appendedHeaders = new dqi();
    protected internal dqi headers = new dqi();
    protected internal dor scratch = new dor();
    private hZw hasher = new hZw();

    protected internal abstract void LogData(string message, int index, byte[] data, int length, bool flush);
    protected internal abstract void OnErrorResponse(dor response);
    protected internal abstract void OnResponse(dor response);

    public HttpTransferBase(object ab, object ac) : base(ab, ac) {
      if (ab is Jki) owner = (Jki)ab;
      Init();
    }

    /// <summary>
    /// Shared by the constructor and YL, so it must restore every field to its default, including
    /// the progress counters and the header lists.
    /// </summary>
    private void Init() {
      accumulatePages = true;
      delimitRawMessages = false;
      downloadStream = null;
      transferredDataLimit = 0;
      encryptionAlgorithm = 0;
      encryptionPasswordKdf = 0;
      fragmentCount = 0;
      fragmentIndex = 0;
      fragmentSize = 10485760;
      interrupted = false;
      overwrite = false;
      progressAbsolute = true;
      progressUsers = 0;
      progressStep = 1;
      ignoreRange = false;
      startByte = 0;
      uploadStream = null;
      SetUsePlatformHash(true);
      auxFlag = false;
      // progressUsers was just set to 0, so ReleaseProgress decrements it to -1, sees no users
      // left and resets it to 0 along with the progress totals.
      EndProgress();
      ClearRawMessages();
      Pu(1048576);
      downloadTempFile.dC();
      encryptionIV.dC();
      encryptionKey.dC();
      encryptionPassword.dC();
      localFile.A();
      appendedHeaders.Clear();
      headers.Clear();
      range.dC();
      scratch.dC();
      tempPath.dC();
      base.KX("AlwaysFireStartTransfer=True");
      allowTransferEventOnly = false;
      abgn.v("utf-8");
      abgn.H("utf-8");
      compressionMethod = 0;
    }

    // *** encryption support
    public int GetEncryptionAlgorithm() {
      return encryptionAlgorithm;
    }
    public void SetEncryptionAlgorithm(int x) {
      // The accepted range 0 to 12 matches the cases that CreateCipher handles.
      if (x < 0 || x > 12) throw new dqJ(202, "Invalid encryption algorithm.");
      encryptionAlgorithm = x;
    }
    public string GetEncryptionIV() {
      return encryptionIV.dX();
    }
    public void SetEncryptionIV(string x) {
      encryptionIV.c(x);
    }
    public string GetEncryptionKey() {
      return encryptionKey.dX();
    }
    public void SetEncryptionKey(string x) {
      encryptionKey.c(x);
    }
    public string GetEncryptionPassword() {
      return encryptionPassword.dX();
    }
    public void SetEncryptionPassword(string x) {
      encryptionPassword.c(x);
    }

    public int GetEncryptionPasswordKdf() {
      return encryptionPasswordKdf;
    }
    public void SetEncryptionPasswordKdf(int x) {
      if (x < 0 || x > 1) throw new dqJ(202, "Invalid KDF algorithm.");
      encryptionPasswordKdf = x;
    }

    // *** http protocol
    public virtual int GetFragmentSize() {
      return fragmentSize;
    }
    public virtual void SetFragmentSize(int x) {
      // Zero and negative sizes are rejected; UploadData divides by this value.
      if (x < 1 || x > Int32.MaxValue) throw new dqJ(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
      fragmentSize = x;
    }

    public string GetLocalFileName() {
      return GetLocalFile();
    }
    /// <summary>
    /// A local file and the upload or download streams exclude one another: setting a non-empty
    /// file drops both streams, and setting a stream clears the file.
    /// </summary>
    public void SetLocalFile(string x) {
      localFile.l(x);
      if (localFile.l() != 0) {
        SetDownloadStream(null);
        SetUploadStream(null);
      }
    }
    public string GetLocalFile() {
      return localFile.Q();
    }

    protected internal virtual void UpdateLocalFile(doy x) {
    }

    public bool GetOverwrite() {
      return overwrite;
    }
    public void SetOverwrite(bool x) {
      overwrite = x;
    }

    public int GetProgressStep() {
      return progressStep;
    }
    /// <summary>
    /// With a step of 0, ReportProgress fires on every transfer event, because any difference in
    /// percent is at least 0.
    /// </summary>
    public void SetProgressStep(int x) {
      if (x < 0 || x > 99) throw new dqJ(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
      progressStep = x;
    }

    public long GetStartByte() {
      return startByte;
    }
    public void SetStartByte(long x) {
      // Negative offsets are clamped to 0, which means no resume.
      startByte = (x < 0) ? 0 : x;
    }

    public void SetUsePlatformHash(bool x) {
      if (x != usePlatformHash) usePlatformHash = x;
    }

    public void SetCompressionMethod(int x) {
      if (x < 0 || x > 3) throw new dqJ(202, "Invalid compression method.");
      compressionMethod = x;
    }
    public int GetCompressionMethod() {
      return compressionMethod;
    }

    /// <summary>
    /// Resets the base class first, then this class, so that Init's base.KX call and header clears
    /// apply to a freshly reset base.
    /// </summary>
    public override void YL() {
      base.YL();
      ox(0);
      Init();
    }

    // *** generic property management
    protected internal override string KX(doT x) {
      if (x.GN("AccumulatePages")) {
        if (x.l()) return accumulatePages ? "True" : "False";
        accumulatePages = x.c();
      }
      else if (x.GN("AllowTransferEventOnly")) {
        if (x.l()) return allowTransferEventOnly ? "True" : "False";
        allowTransferEventOnly = x.c();
      }
      else if (x.GN("DownloadTempFile")) {
        if (x.l()) return downloadTempFile.dX();
        downloadTempFile.c(x.v());
      }
      else if (x.GN("EncryptionIV")) {
        if (x.l()) return GetEncryptionIV();
        SetEncryptionIV(x.v());
      }
      else if (x.GN("EncryptionKey")) {
        if (x.l()) return GetEncryptionKey();
        SetEncryptionKey(x.v());
      }
      else if (x.GN("EncryptionPasswordKDF")) {
        if (x.l()) return GetEncryptionPasswordKdf() + "";
        SetEncryptionPasswordKdf(x.w());
      }
      else if (x.GN("FragmentSize")) {
        if (x.l()) return GetFragmentSize() + "";
        SetFragmentSize(x.w());
      }
      else if (x.GN("Interrupt")) {
        // Reading this name calls base.Yu() directly, so the interrupted flag that this class's Yu
        // override sets is not touched here.
        if (x.l()) base.Yu();
      }
      else if (x.GN("ProgressAbsolute")) {
        if (x.l()) return progressAbsolute ? "True" : "False";
        progressAbsolute = x.c();
      }
      else if (x.GN("ProgressStep")) {
        if (x.l()) return GetProgressStep() + "";
        SetProgressStep(x.w());
      }
      else if (x.GN("RawRequest") || x.GN("FullRequest")) {
        // Both raw message names are readable only after bC() is on; they have no setter, so
        // writing them does nothing beyond that check.
        if (! bC()) throw new dqJ(602, "You must set TransferredRequest to On first.");
        if (x.l()) return rawRequest.dX();
      }
      else if (x.GN("RawResponse") || x.GN("FullResponse")) {
        if (! bC()) throw new dqJ(602, "You must set TransferredRequest to On first.");
        if (x.l()) return rawResponse.dX();
      }
      else if (x.GN("TempPath")) {
        if (x.l()) return tempPath.dX();
        tempPath.c(x.v());
      }
      else if (x.GN("TransferredDataLimit")) {
        if (x.l()) return transferredDataLimit + "";
        transferredDataLimit = x.s();
      }
      else if (x.GN("UsePlatformHash")) {
        if (x.l()) return usePlatformHash ? "True" : "False";
        SetUsePlatformHash(x.c());
      }
      else if (x.GN("OAuthResetData")) {
        if (x.l()) return oauthResetData + "";
        oauthResetData = x.c();
      }
      else return base.KX(x);
      return "";
    }

    // *** events management
    public override void Yu() {
      // The flag is set before the base call so that the next CheckInterrupted sees it even if the
      // base call throws.
      interrupted = true;
      base.Yu();
    }

    // *** file abstraction helper methods
    public void SetDownloadStream(dCh x) {
      downloadStream = x;
      if (downloadStream != null) localFile.A();
    }
    public void SetUploadStream(dCh x) {
      uploadStream = x;
      if (uploadStream != null) localFile.A();
    }

    // *** protocol helper methods
    protected internal void CheckInterrupted() {
      // Throws at most once per interrupt, because the flag is cleared before the 301 exception is
      // raised.
      if (interrupted) {
        interrupted = false;
        throw new dqJ(301, "Interrupted.");
      }
    }
    protected internal int ParseHttpAction(string x, int y) {
      // Verb names map to codes 1, 2, 3, 5, 6, 7 and 8, the same numbering that GetHttpActionName
      // reverses; an unknown verb returns the caller's default y.
      if (M("GET", x) == 0) return 1;
      else if (M("POST", x) == 0) return 2;
      else if (M("HEAD", x) == 0) return 3;
      else if (M("PUT", x) == 0) return 5;
      else if (M("DELETE", x) == 0) return 6;
      else if (M("PATCH", x) == 0) return 7;
      else if (M("MOVE", x) == 0) return 8;
      else return y;
    }
    protected internal void GetHttpActionName(int x, dor y) {
      switch (x) {
        case 1: y.c("GET"); break;
        case 2: y.c("POST"); break;
        case 3: y.c("HEAD"); break;
        case 5: y.c("PUT"); break;
        case 6: y.c("DELETE"); break;
        case 7: y.c("PATCH"); break;
        case 8: y.c("MOVE"); break;
        default: throw new dqJ(202, "Invalid HTTP action.");
      }
    }
    protected internal void SeekUploadStream(long x) {
      // Negative positions are ignored, which lets callers pass on the -1 that
      // GetUploadStreamPosition returns when there is no stream.
      if (uploadStream == null || x < 0) return;
      try {
        uploadStream.abib.Seek(x, SeekOrigin.Begin);
      }
      catch (IOException exc) {
        throw new dqJ(612, dqJ.l(exc));
      }
    }
    protected internal long GetUploadStreamPosition() {
      if (uploadStream == null) return -1;
      if (! uploadStream.PS()) throw new dqJ(612, "Upload stream must support seeking.");
      return uploadStream.abib.Position;
    }
    protected internal void ApplyStartByte(bool x) {
      ox(x ? transferredDataLimit : 0);
    }

    /// <summary>
    /// Hashes the first source that is present, in this order: the buffer p, the file y, the upload
    /// stream, the local file, and finally the buffer q. x names the hash algorithm. When s is true
    /// the digest is stored in t as text from dqp.CO; otherwise t gets the raw bytes.
    /// </summary>
    protected internal void ComputeHash(string x, string y, dou p, dou q, bool r, bool s, dor t) {
      byte[] bytes;
      dCh sp;
      try {
        hasher.k(x);
      }
      catch (CryptographicException e) {
        throw new dqJ(2801, e.Message);
      }
      bytes = null;
      sp = null;
      try {
        try {
          if (p != null) {
            hasher.k(p.w(), 0, p.H(), true);
          }
          else if (y.Length > 0) {
            sp = new dCq(y);
            HashStream(sp);
          }
          else if (uploadStream != null) {
            // The stream position is saved and restored so that hashing does not consume the data
            // the upload will send; r then closes the stream and drops it.
            long pp = GetUploadStreamPosition();
            HashStream(uploadStream);
            SeekUploadStream(pp);
            if (r) {
              uploadStream.KG();
              uploadStream = null;
            }
          }
          else if (localFile.l() > 0) {
            sp = new dCq(GetLocalFile());
            HashStream(sp);
          }
          else {
            hasher.k(q.w(), 0, q.H(), true);
          }
          bytes = hasher.E();
        }
        catch (Exception e) {
          throw new dqJ(e);
        }
      }
      finally {
        if (sp != null) {
          try {
            sp.KG();
          }
          catch (Exception) {}
        }
      }
      if (s) {
        t.c(dqp.CO(dqp.s(bytes, false)));
      }
      else {
        t.dC();
        t.ox(bytes);
        t.dm();
      }
    }
    /// <summary>
    /// Reads in 32 KB chunks until LG returns 0 or less, then calls hasher.t to close the hash
    /// input.
    /// </summary>
    private void HashStream(dCh x) {
      try {
        byte[] bytes = new byte[32768];
        int bufsize = 0;
        while ((bufsize = x.LG(bytes, 0, bytes.Length)) > 0) {
          hasher.k(bytes, 0, bufsize, false);
        }
        hasher.t(dof.l, true);
      }
      catch (Exception) { throw; }
    }

    protected internal bool IsEncrypted() {
      // Any of password, IV or key being non-empty turns encryption on; DeriveKeyAndIV then
      // decides which of them is actually used.
      return encryptionPassword.dL() > 0 || encryptionIV.dL() > 0 || encryptionKey.dL() > 0;
    }
    protected internal bool IsCompressed() {
      return compressionMethod > 0;
    }
    /// <summary>
    /// Algorithm codes map to 0 aes, 1 blowfish, 2 cast5, 3 des, 4 idea, 5 rc2, 6 rc4, 7 xxtea, 8
    /// 3des, 9 twofish, 10 Rijndael, 11 chacha20 and 12 salsa20. Some ciphers get a fixed size
    /// through hfC.p, and cryptographic failures are rethrown as error 601.
    /// </summary>
    protected internal SymmetricAlgorithm CreateCipher(int x) {
      try {
        switch (x) {
          case 0: return hfC.r("aes");
          case 3: return hfC.r("des");
          case 4: return hfC.r("idea");
          case 5:
            SymmetricAlgorithm rc2 = hfC.r("rc2");
            hfC.p(rc2, 128);
            return rc2;
          case 6:
            SymmetricAlgorithm rc4 = hfC.r("rc4");
            hfC.p(rc4, 2048);
            return rc4;
          case 11: return hfC.r("chacha20");
          case 8:
            SymmetricAlgorithm tripleDes = hfC.r("3des");
            hfC.p(tripleDes, 192);
            return tripleDes;
          case 1:
            SymmetricAlgorithm blowfish = hfC.r("blowfish");
            hfC.p(blowfish, 448);
            return blowfish;
          case 9: return hfC.r("twofish");
          case 2: return hfC.r("cast5");
          case 7: return hfC.r("xxtea");
          case 10: return hfC.r("Rijndael");
          case 12: return hfC.r("salsa20");
          default: throw new dqJ(601, "Unsupported algorithm");
        }
      }
      catch (CryptographicException exc) {
        throw new dqJ(601, exc.Message);
      }
    }

    internal int GetIVSize(int x, int y) {
      // The size is fixed for codes 11 and 12; for every other code it is y divided by 8, so a
      // value of 128 gives 16 bytes.
      if (x == 11) { //chacha20
        return 12;
      } else if (x == 12) { //salsa20
        return 24;
      }
      return y / 8;
    }

    /// <summary>
    /// Streams inStream through the selected cipher in CBC mode with PKCS7 padding, using the key
    /// and IV from DeriveKeyAndIV. Each pass processes whole blocks with one block held back, and
    /// TransformFinalBlock handles the rest after the input ends.
    /// </summary>
    private void Transform(dCh inStream, dCh outStream, bool encrypt) {
      SymmetricAlgorithm sa = CreateCipher(encryptionAlgorithm);
      hfC.Q(sa, CipherMode.CBC);
      hfC.s(sa, PaddingMode.PKCS7);
      // Codes 6, 11 and 12 (rc4, chacha20, salsa20) are treated as stream ciphers and get no block
      // rounding.
      bool streamCipher = (encryptionAlgorithm == 6 || encryptionAlgorithm == 11) || encryptionAlgorithm == 12;
      dor k = new dor();
      dor iv = new dor();
      DeriveKeyAndIV(k, iv);
      try {
        hfC.k(sa, iv.dJ());
        hfC.r(sa, k.dJ());
      }
      catch (CryptographicException) {
        throw new dqJ(2801, "Error when generating Key and IV.");
      }

      byte[] buffer = new byte[262144];
      int readCount = 0;
      dou fou = new dou();
      dou rin = new dou();
      int lastSlice = 0;
      ICryptoTransform an;
      try {
        if (encrypt) an = sa.CreateEncryptor();
        else an = sa.CreateDecryptor();
      }
      catch (CryptographicException exc) {
        throw new dqJ(exc);
      }

      try {
        do {
          readCount = inStream.bX(buffer);
          if (readCount > 0) {
            int soFar = 0;
            int finalSize = 0;
            fou.s();
            int over = hfC.x(sa) / 8;
            lastSlice = encrypt ? 2 : 3;

            rin.l(buffer, readCount);
            if (streamCipher) { // stream ciphers need no padding
              soFar = rin.H();
            } else {
              // Rounds down to whole blocks and keeps one block back for the final call; with a
              // 16-byte block and rin.H() of 100, the count is (6 - 1) * 16 = 80, which leaves 20
              // bytes.
              soFar = (rin.H() / over - 1) * over;
            }
            if (soFar > 0) {
              try {
                byte[] fouBytes = new byte[soFar];
                finalSize = an.TransformBlock(rin.Q(), 0, soFar, fouBytes, 0);
                fou.l(fouBytes, finalSize);
              }
              catch (Exception exc) {
                throw new dqJ(dqJ.l(exc));
              }
              // The bytes already transformed are dropped from rin, so the held-back tail carries
              // over into the next read or into TransformFinalBlock.
              rin.c(soFar);
            }
            outStream.bN(fou.Q());
          }
        } while (readCount > 0);

        // lastSlice changes from 0 only when some data was read, so decryption of empty input
        // fails here, except for code 6.
        if (readCount <= 0 && !encrypt && lastSlice != 3 && encryptionAlgorithm != 6)
          throw new dqJ("Input cannot be empty.");

        byte[] final;
        try {
          final = an.TransformFinalBlock(rin.Q(), 0, rin.H());
        }
        catch (Exception exc) {
          int een = dqJ.D(exc);
          throw new dqJ(een, dqJ.l(exc));
        }
        outStream.bN(final);
      }
      catch (IOException exc) {
        throw new dqJ(305, "An I/O exception has occurred: " + dqJ.l(exc));
      }
    }

    /// <summary>
    /// When y is true, data from stream aa, buffer z or the local file is sent through the cipher
    /// into file x, with Jra applied to the input when compression is on. When y is false, file x
    /// is read and written to the local file, or to memory that is then copied into z, with Jrw
    /// applied to the output when compression is on. If no cipher is set, the bytes are copied
    /// unchanged.
    /// </summary>
    protected internal void ProcessFile(string x, bool y, dou z, dCh aa) {
      if (z == null && I(GetLocalFile()) == 0) throw new dqJ(508, "Must provide either a file or data to encrypt/decrypt.");

      dCh inStream, outStream;
      dCJ memStream = null;
      bool disposeInStream = true;
      bool disposeOutStream = true;
      if (y) {
        try {
          outStream = new dCC(x);
        }
        catch (FileNotFoundException exc) {
          throw new dqJ(306, "An I/O exception has occurred: " + dqJ.l(exc));
        }

        if (aa != null) {
          // A caller-supplied stream is closed afterwards only when bq() is true.
          disposeInStream = ((JVf)this).bq();
          inStream = aa;
        } else if (z != null && z.H() > 0) {
          inStream = new dCd(z.Q());
        } else {
          try {
            inStream = new dCq(GetLocalFile());
          }
          catch (FileNotFoundException exc) {
            throw new dqJ(305, "An I/O exception has occurred: " + dqJ.l(exc));
          }
        }

        if (IsCompressed()) inStream = new Jra(inStream, compressionMethod - 1);
      } else {
        try {
          inStream = new dCq(x);
        }
        catch (FileNotFoundException exc) {
          throw new dqJ(305, "An I/O exception has occurred: " + dqJ.l(exc));
        }
        if (I(GetLocalFile()) > 0) {
          try {
            outStream = new dCC(GetLocalFile());
          }
          catch (FileNotFoundException exc) {
            throw new dqJ(306, "An I/O exception has occurred: " + dqJ.l(exc));
          }
        } else {
          outStream = memStream = new dCJ();
        }
        if (IsCompressed()) outStream = new Jrw(outStream, compressionMethod - 1);
      }

      try {
        try {
          if (IsEncrypted()) {
            Transform(inStream, outStream, y);
          } else {
            byte[] buffer = new byte[262144];
            int readCount = 0;
            do {
              readCount = inStream.bX(buffer);
              if (readCount > 0) {
                outStream.fX(buffer, 0, readCount);
              }
            } while (readCount > 0);
          }
        }
        catch (IOException exc) {
          throw new dqJ(305, "An I/O exception has occurred: " + dqJ.l(exc));
        }
      } finally {
        try {
          if (disposeInStream && inStream != null) {
            inStream.KG();
            inStream = null;
          }
          if (disposeOutStream && outStream != null) {
            outStream.KG();
            // The memory contents are copied into z only after the output stream is closed, so
            // that wrappers such as Jrw have written all their data first.
            if (memStream != null && !y && I(GetLocalFile()) == 0) {
              z.w(memStream.A());
            }
            outStream = null;
          }
        }
        catch (IOException) {
          throw new dqJ(304, "Error writing data.");
        }
      }
    }

    private void FinishDecryption(dCh x) {
      // Only a JrB download sink gets Pm called on it, and only when bq() is false.
      if (x != null && x is JrB && ! ((JVf)this).bq()) {
        try {
          x.Pm();
        }
        catch (Exception exc) {
          throw new dqJ(exc, 2801, "Error during decryption.");
        }
      }
    }

    /// <summary>
    /// Builds a decryptor with the same mode and padding as Transform, for the JrB wrapper used in
    /// streamed downloads.
    /// </summary>
    protected internal ICryptoTransform CreateDecryptor() {
      dor k = new dor();
      dor iv = new dor();
      DeriveKeyAndIV(k, iv);

      // When dof.X is set, only code 0 is allowed, or code 8 when hZw.Qm() is true; every other
      // algorithm is refused before the key is used.
      if (dof.X && encryptionAlgorithm != 0 && (encryptionAlgorithm != 8 || !hZw.Qm())) // FIPS140-2 compliance
      {
        throw new dqJ("FIPS does not support this algorithm.");
      }

      try {
        SymmetricAlgorithm sa = CreateCipher(encryptionAlgorithm);
        hfC.Q(sa, CipherMode.CBC);
        hfC.s(sa, PaddingMode.PKCS7);

        return sa.CreateDecryptor(k.dJ(), iv.dJ());
      }
      catch (Exception exc) {
        throw new dqJ(exc.Message);
      }
    }

    /// <summary>
    /// An explicit key and IV take priority and are used only when both are set; otherwise the
    /// password is required and the key and IV are derived from it at the sizes the cipher reports.
    /// Any failure during derivation becomes error 2801.
    /// </summary>
    protected internal void DeriveKeyAndIV(dor k, dor iv) {
      if (encryptionKey.dL() > 0 && encryptionIV.dL() > 0) {
        DecodeKeyMaterial(encryptionKey.dJ(), k);
        DecodeKeyMaterial(encryptionIV.dJ(), iv);
        return;
      }

      if (encryptionPassword.dL() == 0) {
        throw new dqJ(604, "EncryptionPassword must be set unless both EncryptionKey and EncryptionIV are specified.");
      }

      if (dof.X && encryptionPasswordKdf == 0) // FIPS140-2 compliance
      {
        throw new dqJ(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
      }

      try {
        SymmetricAlgorithm sa = CreateCipher(encryptionAlgorithm);
        int keySize = hfC.s(sa) / 8;
        int ivSize = GetIVSize(encryptionAlgorithm, hfC.x(sa));
        byte[] keyBytes = new byte[keySize];
        byte[] ivBytes = new byte[ivSize];
        if (encryptionPasswordKdf == 0) {
          JpG kdf = new JpG();
          kdf.D(encryptionPassword.dX());
          // KDF 0: JpG is given the password and fills both arrays in one call; dof.X forbids this
          // path above.
          kdf.l(10, keyBytes, ivBytes, false);
        } else if (encryptionPasswordKdf == 1) {
          byte[] newSalt = hZw.w("sha256", encryptionPassword.dJ()); // salt is a hash of the password
          // KDF 1 derives keySize + ivSize bytes at once; for example, a 32-byte key and a 16-byte
          // IV take 48 bytes, with bytes 0–31 going to the key and 32–47 to the IV.
          byte[] derivedBytes = hZw.r("HMACSHA256", encryptionPassword.dJ(), newSalt, 1000, keySize + ivSize);
          dqG.p(derivedBytes, 0, keyBytes, 0, keyBytes.Length);
          dqG.p(derivedBytes, keyBytes.Length, ivBytes, 0, ivBytes.Length);
        }
        k.k(keyBytes);
        iv.k(ivBytes);
      }
      catch (Exception) {
        throw new dqJ(2801, "Error when generating Key and IV.");
      }
    }

    /// <summary>
    /// Runs x through the Jla decoder; if decoding throws dqJ, y gets dof.l instead of the decoded
    /// bytes.
    /// </summary>
    protected internal void DecodeKeyMaterial(byte[] x, dor y) {
      Jla c = new Jla(null, abgr);
      c.p(false);
      c.v(x);
      c.g(8);
      try {
        c.H();
      } catch (dqJ) {
        y.k(dof.l);
        return;
      }
      y.k(c.s());
    }

    protected internal void DeleteLocalFile() {
      // The local file is deleted only when yvl[1].k is 0.
      if (yvl[1].k == 0) {
        try {
          new dqB(GetLocalFile()).I();
        }
        catch (IOException exc) {
          throw new dqJ(611, dqJ.l(exc));
        }
      }
    }

    /// <summary>
    /// Used for temporary files, so empty paths and any failure to delete are ignored.
    /// </summary>
    protected internal void DeleteFileQuietly(string x) {
      if (x == null || x.Length == 0) return;
      try {
        new dqB(x).M();
      }
      catch (Exception) {}
    }

    /// <summary>
    /// The temporary file is created under TempPath and its path is stored in x, which
    /// SetupDownload then uses as the download target.
    /// </summary>
    protected internal void CreateTempFile(dor x) {
      dqB file = dqB.y(tempPath.dX());
      string path = file.U();
      x.c(path);
    }

    protected internal long GetFileLength(string x) {
      if (I(x) > 0)
      {
        return new dqB(x).A();
      }
      return 0;
    }

    protected internal long GetUploadSize(dou x) {
      // A stream counts only the bytes from its current position to its end; otherwise the local
      // file length is used, then the length of the buffer x.
      if (uploadStream != null) {
        return uploadStream.abib.Length - uploadStream.abib.Position;
      }
      if (localFile.l() != 0) {
        return new dqB(GetLocalFile()).A();
      }
      if (x.H() != 0) return x.H();
      return 0;
    }

    protected internal void CheckLocalFileReadable() {
      if (localFile.l() > 0) {
        if (! new dqB(GetLocalFile()).x()) {
          throw new dqJ(611, "Cannot open file \"" + GetLocalFile() + "\" for reading.");
        }
      }
    }

    protected internal void CheckOverwrite() {
      if (localFile.l() > 0) {
        bool exists = new dqB(GetLocalFile()).x();
        // Refuses only a fresh download over an existing file. A non-zero StartByte, or a Range
        // that is used and is not "0-", is treated as a resume and is allowed.
        if (!overwrite && exists && (startByte == 0 && (ignoreRange || range.dL() == 0 || range.dQ("0-")))) throw new dqJ(608, "LocalFile exists and Overwrite is set to False.");
      }
    }

    /// <summary>
    /// With no StartByte the Range text is sent as is. With a StartByte, the number before '-' in
    /// Range is added to it. For example, StartByte 100 and Range "200-499" give "bytes=300-499",
    /// Range "200-" gives "bytes=300-", and no Range gives "bytes=100-".
    /// </summary>
    protected internal void BuildRangeHeader(dor x) {
      // Build the range request header
      x.dC();
      if (startByte <= 0 && range.dL() > 0) {
        x.c("bytes=");
        x.l(range.dX());
      }
      else if (startByte > 0) {
        long st = startByte;
        long endat = -1;
        if (range.dL() > 0) {
          int n = range.dv('-');
          if (! (n > 0))
            throw new dqJ(202, "The Range property's value is not formatted correctly.");
          x.ds(range);
          x.j(0, n);
          st += x.dY();
          if (range.dL() > (n + 1)) {
            x.c(range.ol(n + 1));
            endat = x.dY();
            if (st >= endat) throw new dqJ(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
          }
        }
        x.c("bytes=");
        x.v(st);
        x.M('-');
        if (endat > -1) {
          x.v(endat);
        }
      }
    }

    /// <summary>
    /// For a resume, base.M(true) is set when the data goes to a temporary file (encrypted or
    /// compressed) or to the local file; ResetTransfer turns it back off. Resuming an encrypted or
    /// compressed download into a stream is refused.
    /// </summary>
    protected internal void PrepareResume(bool x) {
      if (startByte > 0 || (!ignoreRange && range.dL() > 0 && ! range.dQ("0-"))) {
        if ((x && IsEncrypted()) || IsCompressed()) {
          if (downloadStream != null) throw new dqJ(609, "Resuming a download of an encrypted file to a stream is not supported.");
          if (downloadTempFile.dL() > 0) {
            base.M(true);
          }
        } else if (localFile.l() > 0) {
          base.M(true);
        }
      }
    }

    protected internal void SetupDownload(bool x) {
      SetupDownload(x, -1);
    }

    protected internal void SetupDownload(bool x, long endByte) {
      SetupDownload(x, endByte, true);
    }

    /// <summary>
    /// Chooses where response data goes. For encrypted or compressed data it is a wrapped stream or
    /// a temporary file that FinishDownload processes later; otherwise it is the plain stream or
    /// the local file. It then starts download progress unless startProgress is false.
    /// </summary>
    protected internal void SetupDownload(bool x, long endByte, bool startProgress) {
      if (downloadStream == null && localFile.l() > 0) {
        CheckOverwrite();
      }
      ApplyStartByte(true);
      if ((x && IsEncrypted()) || IsCompressed()) {
        if (downloadStream != null) {
          dCh outStream = downloadStream;
          if (IsCompressed()) {
            outStream = new Jrw(outStream, compressionMethod - 1);
          }
          if (x && IsEncrypted()) {
            // The decryptor wraps the compression wrapper, so incoming bytes pass through JrB
            // first and then through Jrw.
            outStream = new JrB(outStream, CreateDecryptor());
          }
          base.PV(outStream);
        } else {
          if (downloadTempFile.dL() == 0) {
            // A temporary file created automatically would not hold the earlier part of the file,
            // so a resume needs one named explicitly.
            if (startByte > 0 || (!ignoreRange && range.dL() > 0 && ! range.dQ("0-")))
              throw new dqJ(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
            CreateTempFile(downloadTempFile);
          }
          base.KN(downloadTempFile.dX());
        }
      } else {
        if (downloadStream != null) {
          base.PV(downloadStream);
        } else if (localFile.l() > 0) {
          base.KN(GetLocalFileName());
        }
      }
      if (startProgress) StartDownloadProgress(endByte);
    }

    /// <summary>
    /// Ends progress, turns off the resume setting and the ox offset, then clears headers and
    /// sources through ResetRequest.
    /// </summary>
    protected internal void ResetTransfer() {
      EndProgress();
      base.M(false);
      ApplyStartByte(false);
      ResetRequest();
    }

    protected internal void FinishDownload(dou x, bool download) {
      // Without a stream or a temporary file, the response bytes go into x when there is no local
      // file; otherwise DeleteLocalFile runs, which removes the file only in its own yvl case.
      if (((! download && ! IsCompressed()) || downloadTempFile.dL() == 0) && downloadStream == null) {
        if (localFile.l() == 0) {
          GetResponseBytes(x);
        } else {
          DeleteLocalFile();
        }
      }

      if ((download || IsCompressed()) && downloadTempFile.dL() > 0) {
        try {
          // The temporary file is decoded into the local file or into x, and it is deleted in
          // every case so that a failed decode leaves no temporary file behind.
          ProcessFile(downloadTempFile.dX(), false, x, null);
        }
        finally {
          DeleteFileQuietly(downloadTempFile.dX());
          downloadTempFile.dC();
        }
      }
    }

    /// <summary>
    /// Picks the request body source in this order: the file x, the upload stream, then the local
    /// file. Returns true only when none of them is present.
    /// </summary>
    protected internal bool SetInputSource(string x) {
      if (I(x) > 0)
        D(x);
      else if (uploadStream != null)
        base.Pq(uploadStream);
      else if (localFile.l() > 0)
        D(GetLocalFile());
      else
        return true;
      return false;
    }

    private void ReadFragment(dCh stream, dou data, bool uploadingFile, long total, dou readBuffer) {
      // Reads one fragment, or less for the last one; for example, total 25,000,000 with StartByte
      // 20,971,520 and a fragment size of 10,485,760 gives 4,028,480 bytes.
      int count = (int)(total - startByte > fragmentSize ? fragmentSize : total - startByte);

      if (uploadStream != null || uploadingFile) {
        readBuffer.H(count);
        int remaining = count;
        // A stream may return fewer bytes than asked for, so reading loops until the whole count
        // is filled; a read of 0 or less means the data ended early.
        while (remaining > 0) {
          try {
            int read = stream.LG(readBuffer.w(), count - remaining, remaining);
            if (read <= 0) throw new IOException("Unexpected end of data.");
            remaining -= read;
          }
          catch (IOException exc) {
            readBuffer.s();
            if (uploadingFile) throw new dqJ(611, "Error when reading file: " + dqJ.l(exc));
            throw new dqJ(612, "Error when reading stream: " + dqJ.l(exc));
          }
        }
      } else { // data buffer
        // For in-memory data, the fragment is copied from data starting at the StartByte offset.
        readBuffer.D(data.r((int)startByte), count);
      }
    }

    protected internal void UploadData(long total, dou data, string file) {
      bool uploadingFile;
      dCq inStream;

      // Empty uploads still report 0% and 100%, and any failure from those progress callbacks is
      // ignored.
      if (total == 0) { // upload of zero length data
        try {
          FireProgress(0, 0, 0, 0);
        }
        catch (Exception) {}
        try {
          FireProgress(0, 0, 0, 100);
        }
        catch (Exception) {}
        return;
      }

      uploadingFile = false;
      inStream = null;
      if (I(file) > 0 || (uploadStream == null && localFile.l() > 0)) {
        string sourceFile = I(file) > 0 ? file : GetLocalFile();
        try {
          inStream = new dCq(sourceFile);
          if (startByte > 0) inStream.bR(startByte);
        }
        catch (Exception) {
          if (inStream != null) {
            try { inStream.KG(); } catch (IOException) {}
          }
          throw new dqJ(611, "Cannot open file \"" + sourceFile + "\" for reading.");
        }
        uploadingFile = true;
      }
      else if (uploadStream != null && startByte > 0) {
        try {
          uploadStream.bR(startByte);
        }
        catch (Exception) {
          throw new dqJ(612, "Could not seek upload stream to StartByte.");
        }
      }

      // Rounds up: 25 MB in 10 MB fragments gives 3 fragments, and a StartByte of 12 MB gives a
      // starting index of 1.
      fragmentCount = (int)(total / fragmentSize) + (total % fragmentSize == 0 ? 0 : 1);
      fragmentIndex = (int)(startByte / fragmentSize);

      if (startByte < total) {
        StartUploadProgress(total);
        try {
          dou readBuffer = new dou();
          // Nothing in this loop advances startByte, so the loop ends only when SendFragment moves
          // startByte forward.
          while (startByte < total) {
            ReadFragment(!uploadingFile ? uploadStream : inStream, data, uploadingFile, total, readBuffer);
            SendFragment(readBuffer, total);
            fragmentIndex++;

            bool[] abort = new bool[1];
            OnFragmentSent(fragmentIndex, fragmentCount, abort);
            if (abort[0]) {
              throw new dqJ(606, "Upload was aborted by user.");
            }
          }
        }
        catch (dqJ) {
          if (uploadingFile) { try { inStream.KG(); } catch (IOException) { } }
          throw;
        }
        finally {
          EndProgress();
        }
      }

      // StartByte and the fragment counters are cleared after a complete upload so that the next
      // transfer starts from zero.
      startByte = 0;
      fragmentIndex = fragmentCount = 0;

      if (uploadStream != null && ((JVf)this).bq()) {
        try {
          uploadStream.KG();
        }
        catch (Exception exc) {
          throw new dqJ(612, "Error when closing stream: " + dqJ.l(exc));
        }
      }

      if (uploadingFile) {
        try {
          inStream.KG();
        }
        catch (IOException exc) {
          throw new dqJ(611, "Error when closing file: " + dqJ.l(exc));
        }
      }
    }

    /// <summary>
    /// Called once per fragment with the bytes read by ReadFragment; this class does nothing here.
    /// </summary>
    protected internal virtual void SendFragment(dou x, long total) {
    }

    /// <summary>
    /// Adds the base offset to the current count; for example, base 100, current 400 and total 1000
    /// give 50. An unknown total gives -1, and an empty transfer that has passed its start state
    /// gives 100.
    /// </summary>
    private int ComputePercent() { // percentage of the transfer done so far
      long done = progressBase + progressCurrent;
      if (progressTotal == -1) return -1;
      if (done == 0) return (progressTotal == 0 && (progressState == 2 || progressState == 4)) ? 100 : 0;
      if (done == progressTotal) return 100;
      return (int)((double)done / (double)progressTotal * 100);
    }

    protected internal void StartDownloadProgress(long total) {
      EndProgress();
      // With ProgressAbsolute on, the count starts at StartByte and the total keeps the full size;
      // with it off, both are relative to the resumed part.
      progressBase = progressAbsolute ? startByte : 0;
      progressCurrent = 0;
      if (!(total < 0)) {
        progressTotal = total;
        if (!progressAbsolute) progressTotal -= startByte;
      }
      progressState = 3;
    }
    /// <summary>
    /// Only the first user sets up the counters; later nested users just raise the count.
    /// </summary>
    protected internal void StartUploadProgress(long total) {
      if (progressUsers == 0) {
        EndProgress();
        progressUsers++;
        progressBase = progressAbsolute ? startByte : 0;
        progressCurrent = 0;
        progressTotal = total;
        if (!progressAbsolute) progressTotal -= startByte;
        progressState = 1;
      } else progressUsers++;
    }
    private void ReportProgress(int index) {
      int percent = ComputePercent();
      // Events are skipped until the percent rises by at least ProgressStep; with step 5 and the
      // last reported value at 10, 14 is skipped and 15 is reported. The values -1 and 100 are
      // always reported.
      if (percent == -1 || percent == 100 || percent - lastPercent >= progressStep) {
        lastPercent = percent;
        FireProgress(index, progressBase + progressCurrent, progressTotal, lastPercent);
      }
    }
    protected internal void EndProgress() {
      ReleaseProgress(false);
    }
    /// <summary>
    /// With force set, the progress run ends no matter how many users are left.
    /// </summary>
    private void ReleaseProgress(bool force) {
      progressUsers--;
      if (force || !(progressUsers > 0)) {
        progressUsers = 0;
        progressState = 0;
        progressTotal = progressCurrent = progressBase = -1;
        lastPercent = -1;
      }
    }
    private void UpdateProgress(int index, long byteData) {
      // Upload states react only to index 0 and download states only to index 1. byteData is -1
      // for start events, -2 for end events, and otherwise the count from Ki().
      if (progressState == 0 || (progressState <= 2 && index != 0) || (progressState >= 3 && index != 1)) return;
      switch (progressState) {
      case 1:
        try {
          ReportProgress(index);
        }
        finally {
          progressState = 2;
        }
        break;
      case 2:
        if (byteData == -1) return;
        if (byteData == -2) {
          if (progressBase + progressCurrent == progressTotal) {
            byteData = 0;
          }
          else {
            // An upload end event that arrives before the total is reached adds the finished part
            // into the base, so the next request continues counting from there.
            progressBase += progressCurrent;
            progressCurrent = 0;
            break;
          }
        }
        else if (progressBase + byteData > progressTotal) {
          byteData = progressTotal - progressBase;
        }
        if (!(byteData < 0)) progressCurrent = byteData;
        try {
          ReportProgress(index);
        }
        finally {
          if (progressBase + progressCurrent == progressTotal) ReleaseProgress(true);
        }
        break;
      case 3:
        // When the size was not given, it is left unknown (-1) if PX() and PJ() both return 2;
        // otherwise it comes from yvl[1].k, plus StartByte in absolute mode.
        if (progressTotal < 0) {
          if (PX() == 2 && PJ() == 2) {
            progressTotal = -1;
          }
          else {
            progressTotal = yvl[1].k;
            if (progressAbsolute) progressTotal += startByte;
          }
        }
        try {
          ReportProgress(index);
        }
        finally {
          progressState = 4;
        }
        break;
      case 4:
        if (byteData == -2) {
          if (progressBase + progressCurrent == progressTotal) {
            byteData = 0;
          }
          else if (progressTotal == -1) { // size of the transfer is unknown
            // With an unknown size, the end event just closes the progress run, because no percent
            // can be computed.
            ReleaseProgress(true);
            break;
          }
        }
        if (!(byteData < 0)) progressCurrent = byteData;
        try {
          ReportProgress(index);
        }
        finally {
          if (progressBase + progressCurrent == progressTotal) ReleaseProgress(true);
        }
        break;
      }
    }

    protected internal void LogText(string message, int index, string info) {
      LogText(message, index, info, true);
    }

    protected internal void LogText(string message, int index, string info, bool flush) {
      LogData(message, index, abgn.t(info), -1, flush);
    }

    protected internal virtual void ResetRequest() {
      appendedHeaders.Clear();
      headers.Clear();
      base.KN("");
      D("");
      // The current source is read before the base sinks are cleared, so FinishDecryption can
      // still finish a JrB sink.
      dCh source = base.I();
      base.PV((dCh)null);
      base.Pq((dCh)null);
      FinishDecryption(source);
    }

    protected internal void GetResponseText(dor x) {
      byte[] b = bz();
      // A response that starts with the Utf8Bom bytes has that prefix removed before it is
      // decoded.
      if (dqC.t(b, Utf8Bom)) x.c(abgn.H(b, Utf8Bom.Length, b.Length - Utf8Bom.Length));
      else x.c(abgn.A(b));
    }

    protected internal virtual void OnHeadFailed() {}

    protected internal void GetResponseBytes(dou x) {
      x.w(bz());
    }

    /// <summary>
    /// PATCH and MOVE are sent as action 5 with an override verb, which the finally block always
    /// clears. On failure, a non-empty response body is passed to OnErrorResponse, except for
    /// errors 301 and 201; a failed HEAD calls OnHeadFailed; the original error is then rethrown.
    /// </summary>
    protected internal void SendRequest(int action, bool handleResponse) {
      dqJ go = null;
      dor response;
      try {
        if (action == 7) {
          oU("PATCH");
          action = 5; // sent as PUT
        } else if (action == 8) {
          oU("MOVE");
          action = 5; // sent as PUT
        }
        Po(action);
      }
      catch (dqJ exc) {
        go = exc;
      }
      finally {
        oU("");
      }
      response = new dor();
      if (go != null) {
        GetResponseText(response);
        if (response.dL() > 0 && go.l() != 301 && go.l() != 201) {
          OnErrorResponse(response);
          throw go;
        }
        if (action == 3) {
          OnHeadFailed();
        }
        throw go;
      }
      if (handleResponse) {
        GetResponseText(response);
        OnResponse(response);
      }
    }

    private void BuildRawRequest(dor x) {
      if (! bC()) throw new dqJ(602, "You must set TransferredRequest to ON first.");
      x.l(((yph != null) ? dqp.Cp(yph) : "") + dqp.Cp(ypi.s()));
    }
    private void BuildRawResponse(dor x) {
      if (! bC()) throw new dqJ(602, "You must set TransferredRequest to ON first.");
      x.l(bq() + "\r\n" + eu() + "\r\n" + dqp.CO(bz()));
    }

    protected internal string GetResponseHeader(string x) {
      dqi headerList = bR();
      for (int i = 0; i < headerList.Count; i++) {
        JMd currHeader = (JMd)headerList[i];
        if (currHeader.M(x)) return currHeader.D();
      }
      return "";
    }

    protected internal void CaptureRawMessages() {
      // Does nothing unless bC() is on, and any error while capturing is ignored so that logging
      // cannot fail a transfer.
      if (! bC()) return;
      try {
        if (delimitRawMessages) rawRequest.l("*********BEGIN REQUEST*********\r\n");
        BuildRawRequest(rawRequest);
        if (delimitRawMessages) {
          rawRequest.l("\r\n*********END REQUEST*********\r\n");
          rawResponse.l("*********BEGIN RESPONSE*********\r\n");
        }
        BuildRawResponse(rawResponse);
        if (delimitRawMessages) rawResponse.l("\r\n*********END RESPONSE*********\r\n");
      }
      catch (Exception) {}
    }

    protected internal void ClearRawMessages() {
      rawRequest.dC();
      rawResponse.dC();
    }

    protected internal void AddHeader(string x, string y) {
      PutHeader(appendedHeaders, x, y, true);
    }

    protected internal void AddHeaderIfSet(string x, string y) {
      if (y != null && I(y) > 0) AddHeader(x, y);
    }

    protected internal void SetHeader(string x, int y) {
      Juh c = new Juh();
      c.A(x);
      c.l(y);
      PutHeader(headers, c, false);
    }

    protected internal void SetHeader(string x, string y) {
      PutHeader(headers, x, y, false);
    }

    /// <summary>
    /// appendedHeaders uses append and so keeps repeated names, while headers replaces the value of
    /// the first header whose name matches.
    /// </summary>
    protected internal void PutHeader(dqi headerList, string x, string y, bool append) {
      Juh c = new Juh();
      c.A(x);
      c.g(y);
      PutHeader(headerList, c, append);
    }

    private void PutHeader(dqi headerList, Juh header, bool append) {
      // Headers with an empty name are dropped without an error.
      if (I(header.c()) == 0) return;
      int idx = append ? -1 : FindHeader(headerList, header.c());
      if (! (idx < 0)) ((Juh)headerList[idx]).g(header.k());
      else headerList.Add(header);
    }

    protected internal void SetHeaderIf(bool x, string y, int z) {
      if (x) SetHeader(y, z);
    }

    protected internal void SetHeaderIf(bool x, string y, string z) {
      if (x) SetHeader(y, z);
    }

    protected internal void SetHeaderIfSet(string x, string y) {
      SetHeaderIf(y != null && I(y) > 0, x, y);
    }

    protected internal bool HasHeader(dqi x, string y) {
      return FindHeader(x, y) >= 0;
    }

    protected internal int FindHeader(dqi headerList, string x) {
      for (int i = 0; i < headerList.Count; i++) {
        Juh header = (Juh)headerList[i];
        if (p(x, header.c()) == 0) {
          return i;
        }
      }
      return -1;
    }

    protected internal void ParseList(string p, string u, doa po) {
      ParseList(p, u, po, true, false, false);
    }

    /// <summary>
    /// An empty input returns before values is touched. Items are trimmed when asked, empty items
    /// are skipped unless keepEmpty is set, and an item is added only if it is not already in
    /// values, unless duplicates are allowed.
    /// </summary>
    protected internal void ParseList(string h, string sep, doa values, bool trimValues, bool keepEmpty, bool allowDuplicates) {
      if (I(h) == 0) return;
      dok hs = new dok(h, sep, false);
      hs.GN(!keepEmpty);
      values.D();
      dor item = new dor();
      while (hs.H()) {
        item.c(hs.D());
        if (trimValues) {
          item.dh();
          if (!keepEmpty && item.dL() == 0) {
            continue;
          }
        }

        if (allowDuplicates || values.j(item.dX()) < 0)
          values.v(item.dX());
      }
    }

    protected internal void RequireValue(string x, string codeName) {
      RequireValue(x, codeName, false);
    }

    protected internal void RequireValue(string x, string codeName, bool ex) {
      // ex picks error 604 instead of 202; codeName becomes the message.
      if (x == null || I(x) == 0) throw new dqJ(ex ? 604 : 202, codeName);
    }

    // *** events overrides/reverse event invocation
    public override void Km(int x) {
      // The owner gets the event first, and then the -2 marker lets UpdateProgress close or carry
      // over the progress run.
      if (owner != null) owner.FireEndTransfer(x);
      UpdateProgress(x, -2);
    }

    public override void WX(int x, string mess) {
      if (owner != null) owner.FireError(x, mess);
    }

    public virtual void OnFragmentSent(int currentIndex, int total, bool[] abort) {
    }

    public override void WC(string x, string y) {
      if (owner != null) owner.FireHeader(x, y);
    }

    public override void LP(int x, string ss, string sss) {
      if (owner != null) owner.FireLog(x, ss, sss);
    }

    public void FireProgress(int x, long bytesTransferred, long total, int percent) {
      if (owner != null) owner.FireProgress(x, bytesTransferred, total, percent);
    }

    public override void KW(int x) {
      if (owner != null) owner.FireStartTransfer(x);
      UpdateProgress(x, -1);
    }

    public override void JC(int x, long byteCount, int flags, byte[] bytes) {
      // When AllowTransferEventOnly is on, eX() is called before the event is forwarded.
      if (allowTransferEventOnly) eX();
      if (owner != null) owner.FireTransfer(x, byteCount, flags, bytes);
      UpdateProgress(x, Ki());
    }

    /// <summary>
    /// Compared against the start of the response by GetResponseText.
    /// </summary>
    public static byte[] Utf8Bom = new byte[] {239, 187, 191};
  }
}
