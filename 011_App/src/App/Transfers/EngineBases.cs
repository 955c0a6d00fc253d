using System;
using System.Threading;

namespace App.Transfers
{
  /// <summary>
  /// Root of the engine classes: the charsets (Codec), the synchronization object, and the licence
  /// bypass test, which is always false.
  /// </summary>
  class ICharsetSource
  {
    /// <summary>Appended when a key or IV text is not hex (nothing: the text's own bytes follow).</summary>
    public static readonly byte[] te = new byte[0];

    protected internal TextCodec Codec = new TextCodec();
    private Object syncRoot;

    public ICharsetSource(Object syncRoot)
    {
      this.syncRoot = syncRoot;
    }

    /// <summary>No licence bypass exists: every component goes through its licence check.</summary>
    public static bool u()
    {
      return false;
    }

    public String GetCharset() { return Codec.Name(); }
    public Object GetSyncRoot() { return syncRoot; }
    public void SetSyncRoot(Object value) { syncRoot = value; }
  }

  /// <summary>Timeout (seconds, 0 = none) and DoEvents.</summary>
  class IEventPumpOptions : ICharsetSource
  {
    private int timeout = 60;

    public IEventPumpOptions(Object syncRoot) : base(syncRoot) { }

    public int GetTimeout() { return timeout; }

    public void SetTimeout(int value)
    {
      if (value < 0)
        throw new LibraryException(202, "Timeout cannot be negative.");
      timeout = value;
    }

    /// <summary>The engine runs each request on the caller's thread; nothing is queued, so this
    /// only yields the thread.</summary>
    public void DoEvents()
    {
      Thread.Sleep(0);
    }
  }

  /// <summary>Whether the engine closes the caller's streams after a transfer (CloseStreamAfterTransfer).</summary>
  class IEncryptionHost : IEventPumpOptions
  {
    protected internal bool CloseStreams = true;

    public IEncryptionHost(Object syncRoot) : base(syncRoot) { }

    public bool GetCloseStreams() { return CloseStreams; }
  }

  /// <summary>Per direction (0 upload, 1 download) state of the current request.</summary>
  class TransferState
  {
    /// <summary>Length of the body in this direction, -1 when not known.</summary>
    public long Length = -1;
  }

  class ResponseHolder : IEncryptionHost
  {
    protected internal TransferState[] Directions = { new TransferState(), new TransferState() };

    public ResponseHolder(Object syncRoot) : base(syncRoot) { }
  }

  /// <summary>Waits on the component's synchronization object while an event is marshalled.</summary>
  static class AsyncWaitHelper
  {
    public static bool Wait(Object syncObj, int milliseconds)
    {
      return Monitor.Wait(syncObj, milliseconds);
    }
  }

  /// <summary>The NodeID setting: this machine's name.</summary>
  static class ConfigHelper
  {
    public static String k()
    {
      return Environment.MachineName;
    }
  }

  /// <summary>Transfer events raised on the owner (the S3client component implements it).</summary>
  public interface IFileTransferOptions
  {
    void FireEndTransfer(int direction);
    void FireError(int errorCode, String description);
    void FireHeader(String field, String value);
    void FireLog(int logLevel, String message, String logType);
    void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }

  /// <summary>TLS events raised on the owner.</summary>
  public interface ISecurityOptions
  {
    void FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept);
    void FireSSLStatus(String message);
  }
}
