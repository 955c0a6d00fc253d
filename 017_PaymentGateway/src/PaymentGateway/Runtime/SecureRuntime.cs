using System;
using System.ComponentModel;
using System.Text;

// The runtime classes the Threedsecure component and its engine call (the other runtime generation of this part).
namespace nsoftware.core {
  /// <summary>Error of the engine: a code and a description.</summary>
  internal class ibp50gv : Exception {
    private readonly int code;
    public ibp50gv(int code, string message) : base(message) { this.code = code; }
    public ibp50gv(Exception inner, int code, string message) : base(message, inner) { this.code = code; }
    public int a() { return code; }
    public string b() { return Message; }
  }

  /// <summary>The SSL callbacks a component receives from its engine.</summary>
  internal interface ibp50fl {
    void t(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void b7(string message);
  }

  /// <summary>The callbacks of the Threedsecure component: card range, data packet in, data packet out.</summary>
  internal interface ibp50ch : ibp50fl {
    void a(string rangeStart, string rangeEnd, string rangeAction);
    void a(byte[] dataPacket);
    void b(byte[] dataPacket);
  }

  /// <summary>Proxy settings (the public Proxy wraps its PaymentGateway.ProxyData form).</summary>
  internal class ibp50u {}

  /// <summary>A certificate (the public Certificate wraps its PaymentGateway.CertificateData form).</summary>
  internal class ibp50jz {}

  /// <summary>Licence helper written to refuse: no key is derived and no runtime key passes.</summary>
  internal static class ibp50ml {
    public static string a(int product, Type type, ref int result) { result = 0; return null; }
    public static string a(int product, Type type, ref int result, ref string serial, bool flag) { result = 0; return null; }
    public static void a(int product, Type type, string runtimeKey) {
      throw new ibp50gv(-1, "No valid runtime license for " + type.Name + ".");
    }
  }

  /// <summary>Licence context used for runtime validation; it holds no saved keys.</summary>
  internal sealed class ibp50g3 : LicenseContext {
    public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
  }

  internal static class ibp50if {
    public static string a() { return Environment.MachineName; }
  }

  internal static class ibp50jb {
    public static void a(object sync, int milliseconds) { System.Threading.Thread.Sleep(milliseconds); }
  }

  /// <summary>Bytes and their text form (one character a byte).</summary>
  internal static class ibp50h {
    private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    public static string a(byte[] data) { return data == null ? "" : Latin1.GetString(data); }
    public static byte[] a(string text) { return Latin1.GetBytes(text ?? ""); }
  }

  internal static class ibp50eb {
    public static byte[] i(byte[] data, int offset, int length) { byte[] r = new byte[length]; Array.Copy(data, offset, r, 0, length); return r; }
  }

  /// <summary>Base of the engines: sync root, timeout, interrupt, errors raised from event handlers.</summary>
  internal class ibp50h5 : IDisposable {
    private object syncRoot;
    protected int timeout = 30;
    protected volatile System.Net.WebRequest running;
    protected ibp50gv handlerError;
    /// <summary>Licence bypass: never set.</summary>
    public static bool a() { return false; }
    public ibp50h5(object syncRoot) { this.syncRoot = syncRoot; }
    public object GetSyncRoot() { return syncRoot; }
    public void SetSyncRoot(object value) { syncRoot = value; }
    public int GetTimeout() { return timeout; }
    public void SetTimeout(int value) { timeout = value; }
    public void Interrupt() { System.Net.WebRequest r = running; if (r != null) r.Abort(); }
    public void SetHandlerError(ibp50gv error) { handlerError = error; }
    /// <summary>Throws an error an event handler raised during the last callback.</summary>
    protected void CheckHandler() { ibp50gv e = handlerError; handlerError = null; if (e != null) throw e; }
    public virtual void Dispose() { Interrupt(); }
  }
}

namespace nsoftware.core.j2cs {
  /// <summary>Array list of the engines (the card ranges of the Threedsecure engine).</summary>
  internal class ibp50s : System.Collections.ArrayList {}
}
