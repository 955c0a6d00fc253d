using System;
using System.Collections.Generic;

namespace PaymentGateway {
  /// <summary>Base of the engines: charset, sync root, config keys and the pending handler error.</summary>
  internal partial class StringHelper : IDisposable {
    private object syncRoot;
    /// <summary>The component that owns the engine.</summary>
    public object W;
    /// <summary>No client certificate (for a connection that uses none).</summary>
    public static readonly CertificateData abn = null;
    /// <summary>FIPS-only mode: off.</summary>
    public static readonly bool Q = false;
    private string charset = "iso-8859-1";
    private GatewayException handlerError;
    protected readonly Dictionary<string, string> Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public StringHelper() : this(null) {}
    public StringHelper(object syncRoot) { this.syncRoot = syncRoot ?? new object(); }

    // No licence bypass: the components always go through their licence check.
    public static bool L() { return false; }
    public static bool IsLicenseCheckDisabled() { return L(); }
    public static bool IsLicenseCheckSkipped() { return L(); }
    public static bool IsLicensed() { return L(); }
    public static bool IsLicenseExempt() { return L(); }

    public string P() { return charset; }
    public object X() { return syncRoot; }
    public void V(object value) { syncRoot = value; }
    public string GetCharset() { return P(); }
    public object GetSyncRoot() { return X(); }
    public void SetSyncRoot(object value) { V(value); }
    public int N(string value) { return value == null ? 0 : value.Length; }
    public int i(string value) { int n; int.TryParse(value, out n); return n; }

    // An exception thrown by an event handler is kept and thrown when the current call ends.
    public void Z(GatewayException error) { handlerError = error; }
    public void RaiseError(GatewayException error) { Z(error); }
    public void HandleError(GatewayException error) { Z(error); }
    protected void ThrowHandlerError() {
      GatewayException e = handlerError; handlerError = null;
      if (e != null) throw e;
    }

    /// <summary>Config("name") reads a setting, Config("name=value") writes one.</summary>
    public virtual string m(string configuration) {
      int eq = configuration.IndexOf('=');
      if (eq < 0) {
        if (configuration == "Charset") return charset;
        string v; return Settings.TryGetValue(configuration, out v) ? v : "";
      }
      string name = configuration.Substring(0, eq).Trim(), value = configuration.Substring(eq + 1);
      if (name == "Charset") charset = value; else Settings[name] = value;
      return "";
    }

    public virtual string Config(string configuration) { return m(configuration); }

    public virtual void Dispose() {}
  }
}
