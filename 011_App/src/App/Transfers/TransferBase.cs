/*
 * Holds the settings for HTTP-verb transfers: local path or streams, fragment size, range and
 * start byte, encryption key material and logging. They are checked through setters and through
 * the ApplySetting text interface, then fed into the ClientBase request calls. Uploads pass
 * through ProcessRequest or TransferLoop, which cuts the source into FragmentSize pieces for
 * OnChunkReady. Downloads pass through CheckResumeState and BeginTransferCore, then
 * FinalizeDownload, which decrypts a temp file when encryption is on. ExecuteRequest runs a
 * request and routes the response body to HandleErrorBody or HandleSuccessBody. The event
 * overrides forward to an optional IFileTransferOptions and drive a progress state machine that
 * EndProgress resets and BeginProgressScope nests.
 */
using System;
using System.IO;

namespace App.Transfers
{
  /// <summary>
  /// Subclasses supply SendData and the two body handlers. This class keeps every piece of transfer
  /// state between calls, so one instance runs one transfer at a time.
  /// </summary>
  abstract class TransferBase : ClientBase
  {
    /// <summary>
    /// Action codes passed to SendData and PerformRequest. ResolveHttpMethod and SetHttpMethodText
    /// convert between these codes and verb names, and no verb maps to 4.
    /// </summary>
    private const int ActionGet = 1;
    private const int ActionPost = 2;
    private const int ActionHead = 3;
    private const int ActionPut = 5;
    private const int ActionDelete = 6;
    private const int ActionPatch = 7;
    private const int ActionMove = 8;

    /// <summary>
    /// Progress states. States 1 and 2 react only to direction 0 events and states 3 and 4 only to
    /// direction 1 events, as UpdateProgress checks. 0 means no progress is being tracked.
    /// </summary>
    private const int ProgressUploadStarting = 1;
    private const int ProgressUploading = 2;
    private const int ProgressDownloadStarting = 3;
    private const int ProgressDownloading = 4;

    /// <summary>
    /// Byte limit handed to SetTransferLimit only when SeekForResume(true) runs, as
    /// BeginTransferCore does. Restart and ResetTransfer set the limit back to 0.
    /// </summary>
    protected internal long TransferredDataLimit;
    protected internal int EncryptionAlgorithm;
    /// <summary>
    /// Bytes per upload fragment in TransferLoop. The default is 10485760 (10 MiB), and
    /// SetFragmentSize rejects values below 1.
    /// </summary>
    protected internal int FragmentSize;
    protected internal bool OverwriteEnabled;
    /// <summary>
    /// When true, progress counts from the start of the file, so StartByte is part of both the done
    /// and the total figures. When false, only the bytes of this transfer count.
    /// </summary>
    protected internal bool ProgressAbsolute;
    /// <summary>
    /// Smallest rise in percent between two progress events. 0 fires an event on every update.
    /// </summary>
    protected internal int ProgressStep;
    protected internal TextBuffer DownloadTempFileName = new TextBuffer();
    protected internal TextBuffer EncryptionIv = new TextBuffer();
    protected internal TextBuffer EncryptionKeyText = new TextBuffer();
    /// <summary>
    /// Resume offset. SetStartByte stores negative values as 0, and TransferLoop resets it to 0
    /// once an upload finishes.
    /// </summary>
    protected internal long StartByte;
    protected internal TextBuffer EncryptionPassword = new TextBuffer();
    protected internal PathHolder LocalFilePath = new PathHolder();
    protected internal bool UsePlatformHash;
    protected internal bool KeepAlive;
    protected internal TextBuffer RangeText = new TextBuffer();
    protected internal TextBuffer RequestLog = new TextBuffer();
    protected internal TextBuffer ResponseLog = new TextBuffer();
    protected internal TextBuffer TempPath = new TextBuffer();
    /// <summary>
    /// Set only when the constructor's first argument implements IFileTransferOptions. Each On*
    /// override checks it for null before forwarding.
    /// </summary>
    private IFileTransferOptions transferEvents = null;
    /// <summary>
    /// The streams and LocalFilePath exclude each other. A non-null stream clears the path, and a
    /// non-empty path clears both streams.
    /// </summary>
    protected internal StreamAdapter DownloadStream = null;
    protected internal StreamAdapter UploadStream = null;
    protected internal HeaderList2 RequestHeaders = new HeaderList2();
    protected internal HeaderList2 CustomHeaders = new HeaderList2();
    protected internal TextBuffer ScratchBuffer = new TextBuffer();
    /// <summary>
    /// Fragment counters for TransferLoop, reported to CheckAbort and zeroed after each loop.
    /// </summary>
    private int totalFragments;
    private int currentFragment;
    /// <summary>
    /// Set by Interrupt and consumed by ThrowIfInterrupted.
    /// </summary>
    private bool interruptRequested;
    /// <summary>
    /// When true, RangeText no longer counts as a resume request in CheckOverwrite,
    /// CheckResumeState and BeginTransferCore.
    /// </summary>
    protected internal bool RangeResumed;
    /// <summary>
    /// Subclasses perform the actual send. SendRequestCore passes the encoded body with length -1.
    /// </summary>
    protected internal abstract void SendData(String url, int action, byte[] data, int length, bool readResponse);
    protected internal abstract void HandleErrorBody(TextBuffer body);
    protected internal abstract void HandleSuccessBody(TextBuffer body);
    /// <summary>
    /// Progress bookkeeping: done is progressBase + progressCurrent, measured against
    /// progressTotal, and a total of -1 means the size is unknown. ResetProgress sets all of these
    /// to -1.
    /// </summary>
    private int progressState;
    private long progressBase;
    private int lastProgressPercent;
    private long progressCurrent;
    /// <summary>
    /// Nesting count for BeginProgressScope. ResetProgress clears the progress state only when this
    /// count drops to zero or when the reset is forced.
    /// </summary>
    private int progressDepth;
    private long progressTotal;
    /// <summary>
    /// When true, LogTransferDetails wraps each logged request and response in BEGIN and END marker
    /// lines.
    /// </summary>
    protected internal bool SuppressTransferLog;
    /// <summary>
    /// Events are taken from obj only, and obj2 goes to ClientBase unchanged. InitializeState
    /// applies the defaults after the base constructor has run.
    /// </summary>
    public TransferBase(Object obj, Object obj2) : base(obj, obj2)
    {
      if (obj is IFileTransferOptions)
        transferEvents = (IFileTransferOptions) obj;
      InitializeState();
    }
 	/// <summary>
 	/// Restores every default, and ResetTransfer uses it too. EndProgress here leaves depth at 0
 	/// and the progress fields at -1 even when depth was already 0, because ResetProgress
 	/// decrements first and then zeroes. Both charsets are set to utf-8, and SendRequestCore and
 	/// ReadResponseBody encode and decode through that same Codec.
 	/// </summary>
 	private void InitializeState()
 	{
		SuppressTransferLog = false;
		DownloadStream = null;
		TransferredDataLimit = 0;
		EncryptionAlgorithm = 0;
		totalFragments = 0;
		currentFragment = 0;
		FragmentSize = 10485760;
		interruptRequested = false;
		OverwriteEnabled = false;
		ProgressAbsolute = true;
		progressDepth = 0;
		ProgressStep = (int) 1;
		RangeResumed = false;
		this.StartByte = 0;
		UploadStream = null;
		UsePlatformHash = true;
		KeepAlive = false;
		EndProgress();
		ClearLogs();
		SetBufferSize((int) 1048576);
		DownloadTempFileName.Clear();
		EncryptionIv.Clear();
		EncryptionKeyText.Clear();
		EncryptionPassword.Clear();
		LocalFilePath.ClearPath();
		RequestHeaders.Clear();
		this.CustomHeaders.Clear();
		RangeText.Clear();
		ScratchBuffer.Clear();
		TempPath.Clear();
		Config("AlwaysFireStartTransfer=True");
		((ICharsetSource) this).Codec.SetOutgoingCharset("utf-8");
		((ICharsetSource) this).Codec.SetIncomingCharset("utf-8");
 	}
    public int GetEncryptionAlgorithm()
    {
      return EncryptionAlgorithm;
    }
    public void SetEncryptionAlgorithm(int value)
    {
      // Only 0 to 12 are accepted, the same range CreateCipher branches on. Anything else throws
      // code 202.
      if (!(value >= 0 && value <= 12))
        throw new LibraryException(202, "Invalid encryption algorithm.");
      
      EncryptionAlgorithm = value;
    }
    public String GetEncryptionIv()
    {
      return EncryptionIv.GetText();
    }
    public void SetEncryptionIv(String value)
    {
      EncryptionIv.SetText(value);
    }
    public String GetEncryptionKey()
    {
      return EncryptionKeyText.GetText();
    }
    public void SetEncryptionKey(String value)
    {
      EncryptionKeyText.SetText(value);
    }
    public String GetEncryptionPassword()
    {
      return EncryptionPassword.GetText();
    }
    public void SetEncryptionPassword(String value)
    {
      EncryptionPassword.SetText(value);
    }
    public int GetFragmentSize()
    {
      return FragmentSize;
    }
    public void SetFragmentSize(int value)
    {
      // The upper bound is int.MaxValue, so in practice only values below 1 fail.
      if (!(value >= 1 && value <= 2147483647))
        throw new LibraryException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
      
      FragmentSize = value;
    }
    public String GetLocalPath()
    {
      return this.GetLocalFilePath();
    }
    /// <summary>
    /// An empty path leaves any stream in place. A non-empty path clears both streams, so the file
    /// becomes the only source and target.
    /// </summary>
    public void SetLocalFilePath(String value)
    {
      LocalFilePath.SetPath(value);
      if (LocalFilePath.GetPathLength() != 0)
      {
        SetDownloadStream((StreamAdapter) null);
        SetUploadStream(null);
      }
    }
    public String GetLocalFilePath()
    {
      return LocalFilePath.GetPath();
    }
    protected internal virtual void OnTargetChanged(PathHolder target)
    {
    }
    public bool GetOverwrite()
    {
      return OverwriteEnabled;
    }
    public void SetOverwrite(bool value)
    {
      OverwriteEnabled = value;
    }
    public int GetProgressStep()
    {
      return ProgressStep;
    }
    public void SetProgressStep(int value)
    {
      // Values from 0 to 99 are accepted; 0 makes FireProgressIfDue fire on every update.
      if (!(value >= 0 && value <= 99))
        throw new LibraryException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
      
      ProgressStep = value;
    }
    public long GetStartByte()
    {
      return this.StartByte;
    }
    public void SetStartByte(long value)
    {
      // Negative offsets are clamped to 0, so BuildRangeHeader and TransferLoop never see a
      // negative StartByte.
      this.StartByte = value < 0 ? 0 : value;
    }
    /// <summary>
    /// Clears the base state, then the transfer limit, then every field of this class through
    /// InitializeState.
    /// </summary>
    public override void ResetTransfer()
    {
      base.ResetTransfer();
      SetTransferLimit((long) 0);
      InitializeState();
    }
    /// <summary>
    /// Text configuration switch. A query returns the current value as text; an assignment applies
    /// the value and returns an empty string. Unknown names go to the base class. FragmentSize and
    /// ProgressStep pass through their checking setters, so out-of-range text throws 202.
    /// </summary>
    protected internal override String ApplySetting(ConfigReader setting)
    {
      if (setting.IsNamed("DownloadTempFile"))
      {
        if (setting.IsQuery())
          return DownloadTempFileName.GetText();
        
        DownloadTempFileName.SetText(setting.GetValue());
      }
      else if (setting.IsNamed("EncryptionIV"))
      {
        if (setting.IsQuery())
          return GetEncryptionIv();
        
        SetEncryptionIv(setting.GetValue());
      }
      else if (setting.IsNamed("EncryptionKey"))
      {
        if (setting.IsQuery())
          return GetEncryptionKey();
        
        SetEncryptionKey(setting.GetValue());
      }
      else if (setting.IsNamed("FragmentSize"))
      {
        if (setting.IsQuery())
          return "" + GetFragmentSize();
        
        SetFragmentSize(setting.GetInt());
      }
      else if (setting.IsNamed("Interrupt"))
      {
        // Interrupt acts when the setting is queried, not when it is assigned.
        if (setting.IsQuery())
          base.Interrupt();
      }
      else if (setting.IsNamed("ProgressAbsolute"))
      {
        if (setting.IsQuery())
          return ProgressAbsolute ? "True" : "False";
        
        ProgressAbsolute = setting.GetBool();
      }
      else if (setting.IsNamed("ProgressStep"))
      {
        if (setting.IsQuery())
          return "" + GetProgressStep();
        
        this.SetProgressStep(setting.GetInt());
      }
      else if (setting.IsNamed("RawRequest") || setting.IsNamed("FullRequest"))
      {
        // These logs exist only when TransferredRequest is on. Assigning these names does nothing
        // beyond this check.
        if (!(this.GetTransferredRequest()))
          throw new LibraryException(602, "You must set TransferredRequest to On first.");
        
        if (setting.IsQuery())
          return this.RequestLog.GetText();
      }
      else if (setting.IsNamed("RawResponse") || setting.IsNamed("FullResponse"))
      {
        if (!(this.GetTransferredRequest()))
          throw new LibraryException(602, "You must set TransferredRequest to On first.");
        
        if (setting.IsQuery())
          return ResponseLog.GetText();
      }
      else if (setting.IsNamed("TempPath"))
      {
        if (setting.IsQuery())
          return TempPath.GetText();
        
        TempPath.SetText(setting.GetValue());
      }
      else if (setting.IsNamed("TransferredDataLimit"))
      {
        if (setting.IsQuery())
          return "" + TransferredDataLimit;
        
        // Stored without checks; it takes effect at the next SeekForResume(true).
        TransferredDataLimit = setting.GetLong();
      }
      else if (setting.IsNamed("UsePlatformHash"))
      {
        if (setting.IsQuery())
          return UsePlatformHash ? "True" : "False";
        
        UsePlatformHash = setting.GetBool();
      }
      else
        return base.ApplySetting(setting);
      
      return "";
    }
    /// <summary>
    /// Sets the flag before the base call so that ThrowIfInterrupted can raise code 301.
    /// ExecuteRequest always rethrows 301, even when a body came back.
    /// </summary>
    public override void Interrupt()
    {
      interruptRequested = true;
      base.Interrupt();
    }
    public void SetDownloadStream(StreamAdapter stream)
    {
      DownloadStream = stream;
      
      if (DownloadStream != null)
        LocalFilePath.ClearPath();
    }
    public void SetUploadStream(StreamAdapter stream)
    {
      UploadStream = stream;
      
      if (UploadStream != null)
        LocalFilePath.ClearPath();
    }
    /// <summary>
    /// Clears the flag before throwing, so one Interrupt stops only one check.
    /// </summary>
    protected internal void ThrowIfInterrupted()
    {
      if (interruptRequested)
      {
        interruptRequested = false;
        throw new LibraryException(301, "Interrupted.");
      }
    }
    /// <summary>
    /// Returns the action of the first verb for which u(verb, method) returns 0. If no verb
    /// matches, defaultAction comes back instead of an error.
    /// </summary>
    protected internal int ResolveHttpMethod(String method, int defaultAction)
    {
      if (u("GET", method) == 0)
        return ActionGet;
      else if (u("POST", method) == 0)
        return ActionPost;
      else if (u("HEAD", method) == 0)
        return ActionHead;
      else if (u("PUT", method) == 0)
        return ActionPut;
      else if (u("DELETE", method) == 0)
        return ActionDelete;
      else if (u("PATCH", method) == 0)
        return ActionPatch;
      else if (u("MOVE", method) == 0)
        return ActionMove;
      else
        return defaultAction;
    }
    /// <summary>
    /// Inverse of ResolveHttpMethod. Codes without a verb, such as 0 and 4, throw 202.
    /// </summary>
    protected internal void SetHttpMethodText(int action, TextBuffer target)
    {
      switch (action)
      {
        case ActionGet:
          target.SetText("GET");
          break;
        case ActionPost:
          target.SetText("POST");
          break;
        case ActionHead:
          target.SetText("HEAD");
          break;
        case ActionPut:
          target.SetText("PUT");
          break;
        case ActionDelete:
          target.SetText("DELETE");
          break;
        case ActionPatch:
          target.SetText("PATCH");
          break;
        case ActionMove:
          target.SetText("MOVE");
          break;
        default:
          throw new LibraryException(202, "Invalid HTTP action.");
      }
    }
    /// <summary>
    /// A negative position is ignored, so the -1 that GetUploadPosition returns when there is no
    /// stream can be passed straight back. IO errors become code 612.
    /// </summary>
    protected internal void SeekUploadStream(long position)
    {
      if (UploadStream != null && position >= 0)
      {
        try {
          UploadStream.BaseStream.Seek(position, System.IO.SeekOrigin.Begin);
        }
        catch (System.IO.IOException e) {
          throw new LibraryException(612, LibraryException.MessageOf(e));
        }
      }
    }
    /// <summary>
    /// Returns -1 when no upload stream is set, which SeekUploadStream ignores. A stream that can't
    /// seek throws 612.
    /// </summary>
    protected internal long GetUploadPosition()
    {
      if (UploadStream == null)
        return -1;
      else if (!(UploadStream.CanSeek()))
        throw new LibraryException(612, "Upload stream must support seeking.");
      else
        return UploadStream.BaseStream.Position;
    }
    /// <summary>
    /// useLimit true applies TransferredDataLimit; false clears the limit, as Restart does.
    /// </summary>
    protected internal void SeekForResume(bool useLimit)
    {
      SetTransferLimit(useLimit ? TransferredDataLimit : 0);
    }
    /// <summary>
    /// Encryption counts as on when any one of password, IV or key text is non-empty. A password
    /// alone is enough, because DeriveKeyAndIv derives the key and IV from it.
    /// </summary>
    protected internal bool IsEncryptionEnabled()
    {
      return EncryptionPassword.GetLength() > 0 || EncryptionIv.GetLength() > 0 || EncryptionKeyText.GetLength() > 0;
    }
    /// <summary>
    /// Encrypts into, or decrypts from, the file at path using EncryptionWriter. To encrypt, the
    /// input is picked in this order: stream, non-empty data, then LocalFilePath. To decrypt, the
    /// output goes to LocalFilePath when one is set, honouring Overwrite, and otherwise into data.
    /// A password takes priority over key material; without one, the IV and key text pass through
    /// DecompressInto first. Throws 508 when data is null and no local path is set.
    /// </summary>
    protected internal void ProcessCrypto(String path, bool encrypt, ByteBuffer data, StreamAdapter stream)
    {
      EncryptionWriter writer;
      TextBuffer ivBuffer, keyBuffer;
      if (data == null && LengthOf(this.GetLocalFilePath()) == 0)
        throw new LibraryException(508, "Must provide either a file or data to encrypt/decrypt.");
      
      writer = new EncryptionWriter(null, Owner);
      if (encrypt)
      {
        // The encrypted output file is overwritten whatever OverwriteEnabled says.
        writer.SetOverwrite(true);
        writer.SetOutputFile(path);
        if (stream != null)
        {
          writer.SetCloseInput(((IEncryptionHost) this).GetCloseStreams());
          writer.SetInputStream(stream);
        }
        else if (data != null && data.GetLength() > 0)
        {
          writer.SetInputData(data.q());
        }
        else
          writer.SetInputFile(this.GetLocalFilePath());
      }
      else
      {
        writer.SetInputFile(path);
        if (LengthOf(this.GetLocalFilePath()) > 0)
        {
          writer.SetOverwrite(GetOverwrite());
          writer.SetOutputFile(this.GetLocalFilePath());
        }
      }
      
      writer.SetAlgorithm(EncryptionAlgorithm);
      if (EncryptionPassword.GetLength() > 0)
        writer.SetPassword(EncryptionPassword.GetText());
      else
      {
        ivBuffer = new TextBuffer();
        keyBuffer = new TextBuffer();
        DecompressInto(EncryptionIv.GetBytes(), ivBuffer);
        DecompressInto(EncryptionKeyText.GetBytes(), keyBuffer);
        writer.SetIv(ivBuffer.GetBytes());
        writer.SetKey(keyBuffer.GetBytes());
      }
      
      if (encrypt)
        writer.Encrypt();
      else
      {
        writer.Decrypt();
        // No local path means the plaintext goes back into data. The check at the top of the
        // method ensures data is non-null in that case.
        if (LengthOf(this.GetLocalFilePath()) == 0)
          data.SetData(writer.GetOutput());
      }
    }
    /// <summary>
    /// Flushes a DecryptingStream only when the host doesn't close streams, so buffered output is
    /// written while the wrapped stream stays open. Any flush error becomes code 2801.
    /// </summary>
    private void CloseDecryptingStream(StreamAdapter stream)
    {
      if (stream != null && stream is DecryptingStream && !((IEncryptionHost) this).GetCloseStreams())
      {
        try {
          stream.Flush();
        }
        catch (System.Exception e) {
          throw new LibraryException(e, 2801, "Error during decryption.");
        }
      }
    }
    /// <summary>
    /// Builds a CBC cipher with PKCS7 padding for EncryptionAlgorithm 0 to 12, using the key and IV
    /// from DeriveKeyAndIv. Each algorithm gets its own class and the fixed trailing arguments
    /// listed here; for example, 0 gives Cipher128 with 128. Only algorithm 12 turns a
    /// CryptographicException into 2801, and a value outside the range also throws 2801.
    /// </summary>
    protected internal SymmetricCipher CreateCipher()
    {
      TextBuffer key = new TextBuffer();
      TextBuffer iv = new TextBuffer();
      DeriveKeyAndIv(key, iv);
      if (EncryptionAlgorithm == 0)
        return new Cipher128(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 128);
      else if (EncryptionAlgorithm == 1)
        return new Cipher64A(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 2)
        return new Cipher64B(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 3)
        return new Cipher64C(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 4)
        return new Cipher64D(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 5)
        return new Cipher64E(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 6)
        return new CipherNoKeyLength(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
      else if (EncryptionAlgorithm == 7)
        return new Cipher64F(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 8)
        return new Cipher64G(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 64);
      else if (EncryptionAlgorithm == 9)
        return new Cipher128B(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (int) 128);
      else if (EncryptionAlgorithm == 10)
        return new CipherWithTable(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, CipherConstants.RijndaelBlockBits, (int) 128);
      else if (EncryptionAlgorithm == 11)
        return new CipherLongKey(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (long) 0);
      else if (EncryptionAlgorithm == 12)
      {
        try {
          return new CipherRounds(key.GetBytes(), iv.GetBytes(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, (ulong) 0, (int) 20, (int) 1);
        }
        catch (System.Security.Cryptography.CryptographicException e) {
          throw new LibraryException(2801, LibraryException.MessageOf(e));
        }
      }
      else
        throw new LibraryException(2801, "Error when creating decryptor.");
    }
    /// <summary>
    /// When both key and IV text are set, they are decompressed into key and iv and used directly.
    /// Otherwise both are derived from the password, sized by an EncryptionWriter set to the same
    /// algorithm. For example, 256 key bits from GetKeyBits gives a 32-byte key. A key without an
    /// IV, or an IV without a key, is ignored in favour of the password. Derivation errors become
    /// 2801.
    /// </summary>
    protected internal void DeriveKeyAndIv(TextBuffer key, TextBuffer iv)
    {
      KeyDeriver deriver = new KeyDeriver();
      byte[] keyBytes = null;
      byte[] ivBytes = null;
      if (EncryptionKeyText.GetLength() > 0 && EncryptionIv.GetLength() > 0)
      {
        DecompressInto(EncryptionKeyText.GetBytes(), key);
        DecompressInto(EncryptionIv.GetBytes(), iv);
      }
      else
      {
        EncryptionWriter writer = new EncryptionWriter(null, Owner);
        
        writer.SetAlgorithm(EncryptionAlgorithm);
        keyBytes = new byte[writer.GetKeyBits() / 8];
        ivBytes = new byte[writer.BitsToBytes(writer.GetBlockBits())];
        
        deriver.SetPassword(EncryptionPassword.GetText());
        
        try {
          deriver.DeriveKeyAndIv(10, keyBytes, ivBytes, false);
          key.AppendBytes(keyBytes);
          iv.AppendBytes(ivBytes);
        }
        catch (System.Exception e) {
          throw new LibraryException(2801, "Error when generating Key and IV.");
        }
      }
    }
    /// <summary>
    /// Runs data through CompressedWriter with SetEncode(false) and format 8, and appends the
    /// result to target, so callers pass empty buffers. If Convert throws a LibraryException,
    /// ICharsetSource.te is appended before whatever GetOutput returns.
    /// </summary>
    protected internal void DecompressInto(byte[] data, TextBuffer target)
    {
      CompressedWriter writer = new CompressedWriter(null, Owner);
      
      writer.SetEncode(false);
      writer.SetInput(data);
      
      writer.SetFormat(8);
      
      try {
        writer.Convert();
      }
      catch (LibraryException) {
        target.AppendBytes(ICharsetSource.te);
      }
      target.AppendBytes(writer.GetOutput());
    }
    /// <summary>
    /// Creates the file at LocalFilePath when Directions[1].Length is zero. FinalizeDownload calls
    /// this for file downloads, and IO errors become code 611.
    /// </summary>
    protected internal void EnsureLocalFile()
    {
      if (((ResponseHolder) this).Directions[1].Length == 0)
      {
        try {
          new LocalFile(this.GetLocalFilePath()).Create();
        }
        catch (System.IO.IOException e) {
          throw new LibraryException(611, LibraryException.MessageOf(e));
        }
      }
    }
    /// <summary>
    /// A null or empty path is ignored. Delete errors are swallowed, so this cleanup can't replace
    /// the outcome of the caller.
    /// </summary>
    protected internal void DeleteFileIfExists(String path)
    {
      if (path == null || path.Length == 0)
        return;
      
      try {
        new LocalFile(path).Delete();
      }
      catch (System.Exception) {
      }
    }
    /// <summary>
    /// Creates a temporary file under TempPath and writes its path into target; it reads no data.
    /// BeginTransferCore uses this to fill DownloadTempFileName.
    /// </summary>
    protected internal void ReadTempFile(TextBuffer target)
    {
      LocalFile tempFile = LocalFile.CreateTemp(TempPath.GetText());
      String name = tempFile.GetPath();
      target.SetText(name);
    }
    /// <summary>
    /// An empty path returns 0 without touching the file system.
    /// </summary>
    protected internal long GetFileSize(String path)
    {
      if (LengthOf(path) > 0)
        return new LocalFile(path).GetLength();
      else
        return 0;
    }
    /// <summary>
    /// Picks the source in this order: upload stream, LocalFilePath, then the in-memory data. A
    /// stream that fails to report its length counts as 0 bytes.
    /// </summary>
    protected internal long GetUploadLength(ByteBuffer data)
    {
      if (UploadStream != null)
      {
        try {
          return UploadStream.GetLength();
        }
        catch (System.IO.IOException) {
          return 0;
        }
      }
      else if (LocalFilePath.GetPathLength() != 0)
      {
        return new LocalFile(this.GetLocalFilePath()).GetLength();
      }
      else
      {
        if (data.GetLength() != 0)
          return data.GetLength();
        else
          return 0;
      }
    }
    /// <summary>
    /// Appends the whole file to target in 1 MiB reads until FillBuffer returns 0. Read errors
    /// become 612 with the path in the message, and close errors in finally are swallowed.
    /// </summary>
    protected internal void ReadFileInto(String path, TextBuffer target)
    {
      FileReaderStream reader = null;
      
      try {
        reader = new FileReaderStream(path);
        
        byte[] buffer = new byte[1048576];
        int count;
        
        while ((count = reader.FillBuffer(buffer)) > 0)
        target.AppendBytes(buffer, count);
      }
      catch (System.IO.IOException e) {
        throw new LibraryException(612, "Failed to read data from file '" + path + "': " + LibraryException.MessageOf(e));
      }
      finally {
        if (reader != null)
        {
          try {
            reader.Close();
          }
          catch (System.Exception) {
          }
        }
      }
    }
    /// <summary>
    /// An empty path passes the check; only a set path with no file behind it throws 611.
    /// </summary>
    protected internal void CheckFileReadable()
    {
      if (LocalFilePath.GetPathLength() > 0 && !(new LocalFile(this.GetLocalFilePath()).Exists()))
        throw new LibraryException(611, "Cannot open file \"" + this.GetLocalFilePath() + "\" for reading.");
    }
    /// <summary>
    /// An existing local file is allowed only when Overwrite is on or the download resumes, meaning
    /// StartByte is non-zero or an unconsumed Range other than "0-" is set; CheckResumeState then
    /// appends. Example: the file exists, Overwrite is false, StartByte is 0 and Range is "0-", so
    /// the call throws 608.
    /// </summary>
    protected internal void CheckOverwrite()
    {
      if (LocalFilePath.GetPathLength() > 0 && new LocalFile(this.GetLocalFilePath()).Exists() && !(OverwriteEnabled || this.StartByte != 0 || !RangeResumed && RangeText.GetLength() != 0 && !RangeText.TextEquals("0-")))
        throw new LibraryException(608, "LocalFile exists and Overwrite is set to False.");
    }
    /// <summary>
    /// Writes the HTTP Range value into target. With no StartByte, Range "100-199" gives
    /// "bytes=100-199". With StartByte 50 and no Range, it gives "bytes=50-". With no StartByte and
    /// no Range, target stays empty.
    /// </summary>
    protected internal void BuildRangeHeader(TextBuffer target)
    {
      target.Clear();
      if (this.StartByte <= 0 && RangeText.GetLength() > 0)
      {
        target.SetText("bytes=");
        target.Append(RangeText.GetText());
      }
      else if (this.StartByte > 0)
      {
        long first = this.StartByte;
        long last = -1;
        
        if (RangeText.GetLength() > 0)
        {
          // A dash at position 0 is the suffix form such as "-500", which has no start for
          // StartByte to shift, so it is rejected with 202.
          int dash = RangeText.IndexOf('-');
          
          if (dash <= 0)
            throw new LibraryException(202, "The Range property's value is not formatted correctly.");
          
          target.CopyFrom(RangeText);
          target.KeepRange(0, dash);
          
          // StartByte shifts the start of the range: Range "100-199" with StartByte 50 gives first
          // 150 and "bytes=150-199".
          first = first + target.ToNumber();
          
          if (RangeText.GetLength() > dash + 1)
          {
            target.SetText(RangeText.SubstringFrom(dash + 1));
            last = target.ToNumber();
            
            // first must stay below last. Range "100-199" with StartByte 99 gives first 199, which
            // throws 202.
            if (first >= last)
              throw new LibraryException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
          }
        }
        
        target.SetText("bytes=");
        target.AppendNumber(first);
        target.AppendChar('-');
        
        if (last > -1)
          target.AppendNumber(last);
      }
    }
    /// <summary>
    /// A resume is requested when StartByte is positive or an unconsumed Range other than "0-" is
    /// set. A plain download to a local file then appends. A decrypting download can't resume into
    /// a stream (609); it appends to DownloadTempFileName when one is named, because
    /// FinalizeDownload decrypts the whole temp file later.
    /// </summary>
    protected internal void CheckResumeState(bool decrypt)
    {
      if (this.StartByte > 0 || (!RangeResumed && RangeText.GetLength() > 0 && !RangeText.TextEquals("0-")))
      {
        if (!(decrypt && this.IsEncryptionEnabled()))
        {
          if (LocalFilePath.GetPathLength() > 0)
          {
            SetAppendDownload(true);
          }
        }
        else if (DownloadStream != null)
          throw new LibraryException(609, "Resuming a download of an encrypted file to a stream is not supported.");
        else if (DownloadTempFileName.GetLength() > 0)
        {
          SetAppendDownload(true);
        }
      }
    }
    /// <summary>
    /// A download's size is unknown here (-1), so UpdateProgress fills it in from the response.
    /// </summary>
    protected internal void StartDownload(bool decrypt)
    {
      StartTransfer(decrypt, -1);
    }
    protected internal void StartTransfer(bool decrypt, long total)
    {
      BeginTransferCore(decrypt, total, true);
    }
    /// <summary>
    /// Chooses the download target. For an encrypted download being decrypted, a stream is wrapped
    /// in a DecryptingStream from CreateCipher; otherwise the data goes to a temp file that
    /// FinalizeDownload decrypts. Plain downloads go to DownloadStream or LocalFilePath, and with
    /// neither set no target is assigned here. startProgress false leaves progress tracking to the
    /// caller.
    /// </summary>
    protected internal void BeginTransferCore(bool decrypt, long total, bool startProgress)
    {
      // The overwrite check applies only to downloads into a local file.
      if (DownloadStream == null && LocalFilePath.GetPathLength() > 0)
      {
        CheckOverwrite();
      }
      SeekForResume(true);
      if (decrypt && this.IsEncryptionEnabled())
      {
        if (DownloadStream != null)
          base.SetDownloadTarget(new DecryptingStream(DownloadStream, CreateCipher()));
        else
        {
          if (DownloadTempFileName.GetLength() == 0)
          {
            // A resumed encrypted download must append to the temp file it already has, so a fresh
            // temp file can't be generated.
            if (this.StartByte > 0 || (!RangeResumed && RangeText.GetLength() > 0 && !RangeText.TextEquals("0-")))
              throw new LibraryException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
            
            ReadTempFile(DownloadTempFileName);
          }
          base.SetDownloadFile(DownloadTempFileName.GetText());
        }
      }
      else
      {
        if (DownloadStream != null)
        {
          base.SetDownloadTarget(DownloadStream);
        }
        else if (LocalFilePath.GetPathLength() > 0)
        {
          base.SetDownloadFile(GetLocalPath());
        }
      }
      if (startProgress)
        StartProgress(total);
    }
    /// <summary>
    /// Clears per-request state: progress, append mode and transfer limit, then headers and targets
    /// through CompleteRequest.
    /// </summary>
    protected internal void Restart()
    {
      EndProgress();
      SetAppendDownload(false);
      SeekForResume(false);
      this.CompleteRequest();
    }
    /// <summary>
    /// Runs after a download. Unless the body went to a decryption temp file or a stream, it is
    /// copied into data when no local path is set; otherwise the local file is made to exist. A
    /// decrypting download with a temp file is then decrypted into LocalFilePath or data. The temp
    /// file is deleted and its name cleared, so the next download creates a new one.
    /// </summary>
    protected internal void FinalizeDownload(ByteBuffer data, bool decrypt)
    {
      if ((!decrypt || DownloadTempFileName.GetLength() == 0) && DownloadStream == null)
      {
        if (LocalFilePath.GetPathLength() == 0)
        {
          WriteResponseBytes(data);
        }
        else
        {
          this.EnsureLocalFile();
        }
      }
      if (decrypt && DownloadTempFileName.GetLength() > 0)
      {
        this.ProcessCrypto(DownloadTempFileName.GetText(), false, data, null);
        DeleteFileIfExists(DownloadTempFileName.GetText());
        DownloadTempFileName.Clear();
      }
    }
    /// <summary>
    /// Sets the upload source in this order: the path argument, UploadStream, then LocalFilePath.
    /// Returns true only when none of them is available.
    /// </summary>
    protected internal bool ProcessRequest(String path)
    {
      if (LengthOf(path) > 0)
        SetUploadFile(path);
      else if (UploadStream != null)
        base.SetUploadSource(UploadStream);
      
      else if (LocalFilePath.GetPathLength() > 0)
        SetUploadFile(this.GetLocalFilePath());
      else
        return true;

      return false;
    }
    /// <summary>
    /// The size is the smaller of FragmentSize and the bytes left after StartByte. Example: total
    /// 25 MiB, FragmentSize 10 MiB and StartByte 20 MiB give 5 MiB. Files and streams are read in a
    /// loop because Read may return fewer bytes than requested; in-memory data is copied from
    /// offset StartByte.
    /// </summary>
    private void ReadFragment(StreamAdapter source, ByteBuffer data, bool fromFile, long total, ByteBuffer fragment)
    {
      int size = (int) ((total - this.StartByte) > FragmentSize ? FragmentSize : (total - this.StartByte));
      
      // Only the in-memory case, with no upload stream and no file, takes the copy branch.
      if (!(UploadStream == null && !fromFile))
      {
        fragment.Resize(size);
        
        int remaining = size;
        
        while (remaining > 0)
        {
          try {
            remaining -= source.Read(fragment.p(), size - remaining, remaining);
          }
          catch (System.IO.IOException e) {
            fragment.Clear();
            if (fromFile)
              throw new LibraryException(611, "Error when reading file: " + LibraryException.MessageOf(e));
            else
              throw new LibraryException(612, "Error when reading stream: " + LibraryException.MessageOf(e));
          }
        }
      }
      else
      {
        fragment.CopyFirst(data.GetFrom((int) this.StartByte), size);
      }
    }
    /// <summary>
    /// Uploads total bytes in FragmentSize pieces, starting at StartByte, inside one progress
    /// scope. The source is a path, LocalFilePath, UploadStream or in-memory data. Each fragment
    /// goes to OnChunkReady, and then CheckAbort may stop the loop. Afterwards StartByte and the
    /// counters are reset and the sources are closed; close errors throw 611 or 612.
    /// </summary>
    protected internal void TransferLoop(long total, ByteBuffer data, String path)
    {
      // An empty upload still reports two progress events, 0% and then 100%, and exceptions from
      // the handler are ignored.
      if (total == 0)
      {
        try {
          OnProgress(0, 0, 0, 0);
        }
        catch (System.Exception e) {
        }
        try {
          OnProgress(0, 0, 0, 100);
        }
        catch (System.Exception e) {
        }
      }
      else
      {
        bool fromFile = false;
        FileReaderStream fileReader = null;
        // A path argument wins. The local file is used only when no upload stream is set.
        if (LengthOf(path) > 0 || (UploadStream == null && LocalFilePath.GetPathLength() > 0))
        {
          String fileName = LengthOf(path) > 0 ? path : this.GetLocalFilePath();
          
          try {
            fileReader = new FileReaderStream(fileName);
            
            if (this.StartByte > 0)
              fileReader.SeekTo(this.StartByte);
          }
          catch (System.Exception e) {
            if (fileReader != null)
            {
              try {
                fileReader.Close();
              }
              catch (System.IO.IOException closeError) {
              }
            }
            throw new LibraryException(611, "Cannot open file \"" + fileName + "\" for reading.");
          }
          fromFile = true;
        }
        else if (UploadStream != null && this.StartByte > 0)
        {
          try {
            UploadStream.SeekTo(this.StartByte);
          }
          catch (System.Exception e) {
            throw new LibraryException(612, "Could not seek upload stream to StartByte.");
          }
        }
        
        // Example: total 26214400 and FragmentSize 10485760 give 2 full fragments plus a
        // remainder, so totalFragments is 3. StartByte 10485760 starts currentFragment at 1.
        totalFragments = (int) (total / FragmentSize) + (total % FragmentSize == 0 ? 0 : 1);
        currentFragment = (int) (this.StartByte / FragmentSize);
        
        // An upload whose StartByte is already at or past the total skips the loop but still
        // resets the counters and closes the sources below.
        if (this.StartByte < total)
        {
          BeginProgressScope(total);
          
          try {
            ByteBuffer fragment = new ByteBuffer();
            
            // This method never changes StartByte, so the loop ends only when OnChunkReady, or
            // code it calls, moves StartByte up to total.
            while (this.StartByte < total)
            {
              ReadFragment(!fromFile ? UploadStream : fileReader, data, fromFile, total, fragment);
              
              OnChunkReady(fragment, total);
              
              currentFragment++;
              
              bool[] abort = new bool[1];
              
              // CheckAbort is a virtual hook. Setting abort[0] stops the upload with code 606.
              CheckAbort(currentFragment, totalFragments, abort);
              
              if (abort[0])
              {
                throw new LibraryException(606, "Upload was aborted by user.");
              }
            }
          }
          catch (LibraryException) {
            // On a library error the file reader is closed here, because the closing code after
            // the loop is skipped. The error is then rethrown.
            if (fromFile)
            {
              try {
                fileReader.Close();
              }
              catch (System.IO.IOException closeError) {
              }
            }
            throw;
          }
          finally {
            // Balances BeginProgressScope on every way out of the loop.
            EndProgress();
          }
        }
        
        // Reset so the next transfer starts from the beginning of its source.
        this.StartByte = 0;
        currentFragment = totalFragments = 0;
        
        // The upload stream is closed here only when the encryption host reports GetCloseStreams() as true.
        if (UploadStream != null && ((IEncryptionHost) this).GetCloseStreams())
        {
          try {
            UploadStream.Close();
          }
          catch (System.Exception e) {
            throw new LibraryException(612, "Error when closing stream: " + LibraryException.MessageOf(e));
          }
        }
        
        if (fromFile)
        {
          try {
            fileReader.Close();
          }
          catch (System.IO.IOException closeError) {
            throw new LibraryException(611, "Error when closing file: " + LibraryException.MessageOf(closeError));
          }
        }
      }
    }
    /// <summary>
    /// Receives each fragment together with the overall total. The default does nothing.
    /// </summary>
    protected internal virtual void OnChunkReady(ByteBuffer fragment, long total)
    {
    }
    /// <summary>
    /// Returns -1 when the total is unknown, otherwise done / total as a whole percent. Example:
    /// base 400, current 300 and total 1000 give 70; non-absolute, base 0, current 300 and total
    /// 600 give 50.
    /// </summary>
    private int GetProgressPercent()
    {
      long done = progressBase + progressCurrent;
      if (progressTotal == -1)
        return -1;
      else if (done == 0)
      {
        // A zero-byte transfer that is already running counts as complete.
        if (progressTotal == 0 && (progressState == ProgressUploading || progressState == ProgressDownloading))
          return 100;
        else
          return 0;
      }
      else if (done == progressTotal)
        return 100;
      else
        return (int) ((double) done / (double) progressTotal * 100.0);
    }
    /// <summary>
    /// Sets up progress for downloads in state 3. A negative total leaves progressTotal at the -1
    /// written by EndProgress, so UpdateProgress later fills it in from the response.
    /// </summary>
    protected internal void StartProgress(long total)
    {
      EndProgress();
      
      progressBase = ProgressAbsolute ? this.StartByte : 0;
      progressCurrent = 0;
      
      if (total >= 0)
      {
        progressTotal = total;
        
        if (!ProgressAbsolute)
          progressTotal = progressTotal - this.StartByte;
      }
      
      progressState = ProgressDownloadStarting;
    }
    /// <summary>
    /// Only the outermost scope initializes the upload progress state; inner calls just raise the
    /// depth, so nested uploads report against the outer total.
    /// </summary>
    protected internal void BeginProgressScope(long total)
    {
      if (progressDepth == 0)
      {
        EndProgress();
        
        progressDepth++;
        
        progressBase = ProgressAbsolute ? this.StartByte : 0;
        progressCurrent = 0;
        progressTotal = total;
        
        if (!ProgressAbsolute)
          progressTotal = progressTotal - this.StartByte;
        
        progressState = ProgressUploadStarting;
      }
      else
        progressDepth++;
    }
    /// <summary>
    /// Fires when the size is unknown, at 100%, or after a rise of ProgressStep points since the
    /// last event. Because a reset sets lastProgressPercent to -1, a first 0% event passes with
    /// step 1, since 0 - (-1) = 1.
    /// </summary>
    private void FireProgressIfDue(int direction)
    {
      int percent = GetProgressPercent();
      
      if (percent == -1 || percent == 100 || percent - lastProgressPercent >= ProgressStep)
      {
        lastProgressPercent = percent;
        OnProgress(direction, progressBase + progressCurrent, progressTotal, lastProgressPercent);
      }
    }
    protected internal void EndProgress()
    {
      ResetProgress(false);
    }
    /// <summary>
    /// Each call lowers the depth. Without force, the state clears only when the depth reaches
    /// zero; force clears it at once, even inside a nested scope.
    /// </summary>
    private void ResetProgress(bool force)
    {
      progressDepth--;
      
      if (!force && progressDepth > 0)
        return;
      
      progressDepth = 0;
      progressState = 0;
      
      long unset = -1;
      progressTotal = unset;
      progressCurrent = unset;
      progressBase = unset;
     
      lastProgressPercent = -1;
    }
    /// <summary>
    /// amount -1 comes from OnStartTransfer, -2 from OnEndTransfer, and any other value is the byte
    /// count from OnTransferData. Each starting state fires once and then moves to its running
    /// state.
    /// </summary>
    private void UpdateProgress(int direction, long amount)
    {
      // Upload states 1 and 2 accept only direction 0, and download states 3 and 4 accept only
      // direction 1. Any other pairing, or state 0, is ignored.
      bool active = progressState != 0 && (progressState > 2 || direction == 0) && (progressState < 3 || direction == 1);
      if (!active)
        return;

      switch (progressState)
      {
        case ProgressUploadStarting:
          
          try {
            FireProgressIfDue(direction);
          }
          finally {
            progressState = ProgressUploading;
          }
          break;
        
        case ProgressUploading:
          
          // A start event changes nothing in the running upload state. An end event is handled
          // just below, and byte counts that reach past the total are clamped before use.
          if (amount == -1)
            return;
          else if (amount == -2)
          {
            // When a request ends before the total is reached, its bytes are folded into
            // progressBase, so the next request's counts add on top. Example: base 0 and current
            // 10485760 become base 10485760 and current 0.
            if (progressBase + progressCurrent == progressTotal)
              amount = 0;
            else
            {
              progressBase = progressBase + progressCurrent;
              progressCurrent = 0;
              break;
            }
          }
          else if (progressBase + amount > progressTotal)
            amount = progressTotal - progressBase;
          
          // After the clamp, amount is at most progressTotal - progressBase: base 400, total 1000
          // and amount 700 become 600.
          if (amount >= 0)
            progressCurrent = amount;
          
          try {
            FireProgressIfDue(direction);
          }
          finally {
            // Reaching the total forces a reset, even inside a nested scope.
            if (progressBase + progressCurrent == progressTotal)
              ResetProgress(true);
          }
          break;
        
        case ProgressDownloadStarting:
          
          // An unknown total is taken from Directions[1].Length, plus StartByte when progress is
          // absolute: for example 600 + 400 = 1000. When GetLengthSource() and GetBodyEnd() both
          // return 2, the total stays -1.
          if (progressTotal < 0)
          {
            if (GetLengthSource() == 2 && GetBodyEnd() == 2)
              progressTotal = -1;
            else
            {
              progressTotal = ((ResponseHolder) this).Directions[1].Length;
              
              if (ProgressAbsolute)
                progressTotal = progressTotal + this.StartByte;
            }
          }
          
          try {
            FireProgressIfDue(direction);
          }
          finally {
            progressState = ProgressDownloading;
          }
          break;
        
        case ProgressDownloading:
          
          // At the end of a download of unknown size, progress is reset directly, because done
          // can't be compared with a total.
          if (amount == -2)
          {
            if (progressBase + progressCurrent == progressTotal)
              amount = 0;
            else if (progressTotal == -1)
            {
              ResetProgress(true);
              break;
            }
          }
          
          if (amount >= 0)
            progressCurrent = amount;
          
          try {
            FireProgressIfDue(direction);
          }
          finally {
            if (progressBase + progressCurrent == progressTotal)
              ResetProgress(true);
          }
          break;
      }
    }
    protected internal void SendRequest(String url, int action, String body)
    {
      SendRequestCore(url, action, body, true);
    }
    /// <summary>
    /// The body is encoded with the utf-8 Codec set in InitializeState.
    /// </summary>
    protected internal void SendRequestCore(String url, int action, String body, bool readResponse)
    {
      SendData(url, action, ((ICharsetSource) this).Codec.Encode(body), -1, readResponse);
    }
    /// <summary>
    /// Clears headers and targets after a request. The download target is read before it is
    /// cleared, so a DecryptingStream wrapper can still be flushed afterwards.
    /// </summary>
    protected internal virtual void CompleteRequest()
    {
      RequestHeaders.Clear();
      this.CustomHeaders.Clear();
      base.SetDownloadFile("");
      SetUploadFile("");
      StreamAdapter stream = base.GetDownloadTarget();
      base.SetDownloadTarget(null);
      base.SetUploadSource(null);
      CloseDecryptingStream(stream);
    }
    /// <summary>
    /// If the body starts with the Utf8Bom bytes, they are removed before decoding.
    /// </summary>
    protected internal void ReadResponseBody(TextBuffer target)
    {
      byte[] body = this.GetResponseBody();
      if (ByteComparer.StartsWith(body, Utf8Bom))
        target.SetText(((ICharsetSource) this).Codec.Decode(body, Utf8Bom.Length, body.Length - Utf8Bom.Length));
      else
        target.SetText(((ICharsetSource) this).Codec.Decode(body));
    }
    protected internal virtual void OnHeadRequest()
    {
    }
    protected internal void WriteResponseBytes(ByteBuffer target)
    {
      target.SetData(this.GetResponseBody());
    }
    /// <summary>
    /// PATCH and MOVE go out as ActionPut with the verb overridden, and the override is cleared in
    /// finally. On an error with a response body, HandleErrorBody takes over unless the code is
    /// 301. An error without a body is rethrown, and HEAD errors call OnHeadRequest first.
    /// </summary>
    protected internal void ExecuteRequest(int action, bool readBody)
    {
      LibraryException error = null;
      
      try {
        if (action == ActionPatch)
        {
          SetVerb("PATCH");
          action = ActionPut;
        }
        else if (action == ActionMove)
        {
          SetVerb("MOVE");
          action = ActionPut;
        }
        
        PerformRequest(action);
      }
      catch (LibraryException e) {
        error = e;
      }
      finally {
        SetVerb("");
      }
      
      TextBuffer body = new TextBuffer();
      
      if (error != null)
      {
        ReadResponseBody(body);
        
        // Code 301 is the interrupt from ThrowIfInterrupted, so it is always rethrown. If
        // HandleErrorBody returns instead of throwing, the method goes on to the readBody step.
        if (body.GetLength() > 0 && error.GetCode() != 301)
        {
          this.HandleErrorBody(body);
        }
        else
        {
          // action still holds the caller's value for HEAD, since only PATCH and MOVE were
          // remapped.
          if (action == ActionHead)
          {
            OnHeadRequest();
          }
          
          throw error;
        }
      }
      
      if (readBody)
      {
        ReadResponseBody(body);
        this.HandleSuccessBody(body);
      }
    }
    /// <summary>
    /// A null head contributes nothing; the sent body is decoded as UTF-8.
    /// </summary>
    private void AppendRequestText(TextBuffer target)
    {
      if (!(this.GetTransferredRequest()))
        throw new LibraryException(602, "You must set TransferredRequest to ON first.");
      
      target.Append((SentRequestHead != null ? ByteSegmentHelper.Utf8ToString(SentRequestHead) : "") + ByteSegmentHelper.Utf8ToString(SentRequestBody.V()));
    }
    /// <summary>
    /// Status line, headers and body, in that order, with the body decoded as Latin-1.
    /// </summary>
    private void AppendResponseText(TextBuffer target)
    {
      if (!(this.GetTransferredRequest()))
        throw new LibraryException(602, "You must set TransferredRequest to ON first.");
      
      target.Append(this.GetStatusLine() + "\r\n" + GetHeaderText() + "\r\n" + ByteSegmentHelper.Latin1ToString(this.GetResponseBody()));
    }
    /// <summary>
    /// Returns the value of the first parsed header for which HasName matches, or "" when none
    /// does.
    /// </summary>
    protected internal String FindHeaderValue(String name)
    {
      HeaderList2 headers = GetParsedHeaders();
      
      for (int index = 0; index < headers.GetCount(); index++)
      {
        CookieEntry entry = (CookieEntry) headers.GetItem(index);
        
        if (entry.HasName(name))
          return entry.GetValue();
      }
      
      return "";
    }
    /// <summary>
    /// Runs only when TransferredRequest is on. It appends, so the logs grow across requests until
    /// ClearLogs. Any error while building the text is swallowed, so logging never fails a
    /// transfer.
    /// </summary>
    protected internal void LogTransferDetails()
    {
      if (!(this.GetTransferredRequest()))
        return;
      
      try {
        if (SuppressTransferLog)
          this.RequestLog.Append("*********BEGIN REQUEST*********\r\n");
        
        AppendRequestText(this.RequestLog);
        
        if (SuppressTransferLog)
        {
          this.RequestLog.Append("\r\n*********END REQUEST*********\r\n");
          ResponseLog.Append("*********BEGIN RESPONSE*********\r\n");
        }
        
        AppendResponseText(ResponseLog);
        
        if (SuppressTransferLog)
          ResponseLog.Append("\r\n*********END RESPONSE*********\r\n");
      }
      catch (System.Exception e) {
      }
    }
    protected internal void ClearLogs()
    {
      this.RequestLog.Clear();
      ResponseLog.Clear();
    }
    /// <summary>
    /// Request headers keep duplicates. The custom-header methods instead replace an existing entry
    /// with the same name.
    /// </summary>
    protected internal void AddRequestHeader(String name, String value)
    {
      AddHeaderEntry(RequestHeaders, name, value, true);
    }
    protected internal void AddHeaderIfNotEmpty(String name, String value)
    {
      if (value != null && LengthOf(value) > 0)
        AddRequestHeader(name, value);
    }
    protected internal void AddCustomIntHeader(String name, int value)
    {
      HeaderEntry entry = new HeaderEntry();
      entry.SetName(name);
      entry.SetValue(value);
      this.StoreHeader(this.CustomHeaders, entry, false);
    }
    protected internal void AddCustomHeader(String name, String value)
    {
      AddHeaderEntry(this.CustomHeaders, name, value, false);
    }
    protected internal void AddHeaderEntry(HeaderList2 headers, String name, String value, bool allowDuplicates)
    {
      HeaderEntry entry = new HeaderEntry();
      entry.SetName(name);
      entry.SetValue(value);
      this.StoreHeader(headers, entry, allowDuplicates);
    }
    /// <summary>
    /// Entries with an empty name are dropped. Without duplicates, the existing value is
    /// overwritten in place; for example, adding "X" twice leaves one entry holding the second
    /// value.
    /// </summary>
    private void StoreHeader(HeaderList2 headers, HeaderEntry entry, bool allowDuplicates)
    {
      if (LengthOf(entry.GetName()) == 0)
        return;
      
      int index = allowDuplicates ? -1 : this.FindHeaderIndex(headers, entry.GetName());
      if (index >= 0)
        ((HeaderEntry) headers.GetItem(index)).SetValue(entry.GetValue());
      else
        headers.Add(entry);
    }
    protected internal void AddIntHeaderIf(bool condition, String name, int value)
    {
      if (condition)
        this.AddCustomIntHeader(name, value);
    }
    protected internal void AddHeaderIf(bool condition, String name, String value)
    {
      if (condition)
        this.AddCustomHeader(name, value);
    }
    protected internal void AddHeaderIfValid(String name, String value)
    {
      AddHeaderIf(value != null && LengthOf(value) > 0, name, value);
    }
    protected internal bool ContainsHeader(HeaderList2 headers, String name)
    {
      return this.FindHeaderIndex(headers, name) >= 0;
    }
    /// <summary>
    /// Returns the index of the first entry for which j(name, entryName) returns 0, or -1 when none
    /// does.
    /// </summary>
    protected internal int FindHeaderIndex(HeaderList2 headers, String name)
    {
      for (int index = 0; index < headers.GetCount(); index++)
      {
        HeaderEntry entry = (HeaderEntry) headers.GetItem(index);
        
        if (j(name, entry.GetName()) == 0)
          return index;
      }
      
      return -1;
    }
    protected internal void ReadHeaderLines(String text, String separator, IResultSink sink)
    {
      ParseHeaderLines(text, separator, sink, true, false, false);
    }
    /// <summary>
    /// Splits text on separator and passes each line to sink.J after sink.n() is called. Lines are
    /// trimmed when trim is true, and empty lines are skipped unless allowEmpty is set. Lines for
    /// which sink.O returns 0 or more are skipped unless allowDuplicates is set.
    /// </summary>
    protected internal void ParseHeaderLines(String text, String separator, IResultSink sink, bool trim, bool allowEmpty, bool allowDuplicates)
    {
      if (LengthOf(text) == 0)
        return;
      
      HeaderParser parser = new HeaderParser(text, separator, false);
      parser.SetSkipEmpty(!allowEmpty);
      sink.n();
      
      TextBuffer line = new TextBuffer();
      
      while (parser.HasNext())
      {
        line.SetText(parser.Next());
        
        if (trim)
        {
          line.Trim();
          if (!allowEmpty && line.GetLength() == 0)
            continue;
        }
        
        if (!allowDuplicates && sink.O(line.GetText()) >= 0)
          continue;
        
        sink.J(line.GetText());
      }
    }
    protected internal void RequireNotEmpty(String value, String message)
    {
      RequireValue(value, message, false);
    }
    /// <summary>
    /// A null or empty value throws 604 when missing is true and 202 otherwise.
    /// </summary>
    protected internal void RequireValue(String value, String message, bool missing)
    {
      if (!(value != null && LengthOf(value) > 0))
        throw new LibraryException(missing ? 604 : 202, message);
    }
    /// <summary>
    /// -2 tells UpdateProgress that a transfer ended.
    /// </summary>
    public override void OnEndTransfer(int direction)
    {
      if (transferEvents != null)
        transferEvents.FireEndTransfer(direction);
      
      UpdateProgress(direction, -2);
    }
    public override void OnError(int code, String description)
    {
      if (transferEvents != null)
        transferEvents.FireError(code, description);
    }
    /// <summary>
    /// Hook for TransferLoop; the default never aborts.
    /// </summary>
    public virtual void CheckAbort(int fragment, int fragmentCount, bool[] abort)
    {
    }
    public override void OnHeader(String field, String value)
    {
      if (transferEvents != null)
        transferEvents.FireHeader(field, value);
    }
    public override void OnLog(int level, String message, String type)
    {
      if (transferEvents != null)
        transferEvents.FireLog(level, message, type);
    }
    /// <summary>
    /// Called by FireProgressIfDue and by TransferLoop for empty uploads; without a listener it
    /// does nothing.
    /// </summary>
    public void OnProgress(int direction, long bytesTransferred, long totalBytes, int percent)
    {
      if (transferEvents != null)
        transferEvents.FireProgress(direction, bytesTransferred, totalBytes, percent);
    }
    /// <summary>
    /// -1 tells UpdateProgress that a transfer started.
    /// </summary>
    public override void OnStartTransfer(int direction)
    {
      if (transferEvents != null)
        transferEvents.FireStartTransfer(direction);
      
      UpdateProgress(direction, -1);
    }
    /// <summary>
    /// Progress uses GetBytesTransferred rather than the event's own arguments.
    /// </summary>
    public override void OnTransferData(int direction, long bytesTransferred, int percent, byte[] text)
    {
      if (transferEvents != null)
        transferEvents.FireTransfer(direction, bytesTransferred, percent, text);
      UpdateProgress(direction, GetBytesTransferred());
    }

    /// <summary>
    /// Byte prefix that ReadResponseBody removes from response bodies before decoding.
    /// </summary>
    public static byte[] Utf8Bom = new byte[] {(byte) 239, (byte) 187, (byte) 191};
  }
}
