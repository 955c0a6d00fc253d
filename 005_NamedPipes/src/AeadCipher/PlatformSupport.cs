using System;
using System.Text;

namespace AeadCipher {
  // Root of the engines: lock object, disposal, pending error, charset and the Config dispatcher.
  internal class PlatformSupport {
    protected internal const int ErrorUnsupported = 426;
    protected internal const int ErrorCannotOpenFile = 427;
    protected internal const uint GenericWriteAccess = 0x40000000;
    // interrupted
    protected internal const int ErrorInterrupted = 114;
    // record file cannot be opened / written
    protected internal const int ErrorCannotOpenRecordFile = 428;
    protected internal const int ErrorCannotWriteRecordFile = 429;

    protected internal object SyncRoot;
    protected internal bool IsDisposed;
    protected internal ServiceException PendingException;
    private string productName = "";
    private string buildNumber = "";
    private string charset = "";
    protected internal string EndOfLine = "\r\n";

    internal PlatformSupport(object a) {
      SyncRoot = a ?? new object();
    }

    protected internal object SyncLock { get { return SyncRoot; } }
    protected internal bool AlreadyDisposed { get { return IsDisposed; } }
    protected internal ServiceException PendingError { get { return PendingException; } set { PendingException = value; } }

    // Named pipes are reached through the kernel32 calls of PipeTransport.
    public static bool IsSupported() { return true; }
    // Registry and Windows time-zone data are at hand.
    public static bool IsWindows() { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
    public static bool UsesNativeSocketErrors() { return Type.GetType("Mono.Runtime") != null; }
    public static int GetLength(string a) { return a == null ? 0 : a.Length; }

    public object GetSyncRoot() { return SyncRoot; }
    public void SetSyncRoot(object a) { SyncRoot = a; }
    public void SetProductName(string a) { productName = a; }
    public void SetBuildNumber(string a) { buildNumber = a; }
    public string GetCharset() { return charset; }
    public Encoding GetEncoding() { return charset.Length == 0 ? Encoding.UTF8 : Encoding.GetEncoding(charset); }
    protected internal Encoding TextEncoder { get { return GetEncoding(); } }

    // records an error for the waiting call to throw
    protected internal void RecordError(ServiceException e) { PendingException = e; }
    public void ReportError(ServiceException e) { RecordError(e); }
    public void RaiseError(ServiceException e) { RecordError(e); }
    // throws the recorded error once
    protected internal void ThrowPending() {
      ServiceException e = PendingException;
      if (e != null) {
        PendingException = null;
        throw e;
      }
    }

    public string Config(string a) {
      PropertyReader r = new PropertyReader(a);
      if (r.Name.Equals("Charset", StringComparison.OrdinalIgnoreCase)) {
        if (r.IsQuery()) return charset;
        charset = r.GetValue();
        return "";
      }
      string result = ApplySetting(r);
      if (result == null) {
        throw new ServiceException(ErrorUnsupported, "Unknown configuration setting: " + r.Name + ".");
      }
      return result;
    }

    public void Dispose() {
      OnInterruptRequest(true);
      IsDisposed = true;
    }

    protected internal virtual string ApplySetting(PropertyReader a) { return null; }
    public virtual void OnInterruptRequest(bool a) { }
    public virtual void SetGuiAvailable(bool a) { }
    public virtual bool GetGuiAvailable() { return false; }
  }

  // One "Name" or "Name=Value" configuration string.
  internal class PropertyReader {
    public string Name;
    private string value;
    public PropertyReader(string a) {
      int i = a.IndexOf('=');
      Name = (i < 0 ? a : a.Substring(0, i)).Trim();
      value = i < 0 ? null : a.Substring(i + 1).Trim();
    }
    public bool NameIs(string a) { return string.Equals(Name, a, StringComparison.OrdinalIgnoreCase); }
    public bool Matches(string a) { return NameIs(a); }
    public bool HasName(string a) { return NameIs(a); }
    public bool IsQuery() { return value == null; }
    public bool IsGet() { return IsQuery(); }
    public bool IsLookup() { return IsQuery(); }
    public string GetValue() { return value ?? ""; }
    public string GetValueText() { return GetValue(); }
    public string GetStringValue() { return GetValue(); }
    public int GetInt() { return int.Parse(GetValue()); }
    public int GetIntValue() { return GetInt(); }
    public bool GetBool() { string v = GetValue().ToLowerInvariant(); return v == "true" || v == "1" || v == "on"; }
    public bool GetBoolValue() { return GetBool(); }
  }

  internal class Clock {
    // milliseconds
    public static long NowMilliseconds() { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
  }

  // Message pump for GUI threads; the engines here run without one.
  internal class GuiHelper {
    public static bool HasMessagePump { get { return false; } }
    public static void PumpMessages() { }
  }
}
