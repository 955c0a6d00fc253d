using System;

namespace XmlEncryption {
  /// <summary>Base of the engines: FIPS flag, code page and the Config entry point (written from its callers).</summary>
  internal class CharsetProvider {
    /// <summary>Empty input marking the end of data.</summary>
    protected internal static readonly byte[] jhr = new byte[0];
    /// <summary>Whether the FIPS compliant API was asked for.</summary>
    protected internal bool jhu;
    private object syncRoot;
    private string productName = "", buildNumber = "";
    private string charset = "UTF-8";

    public CharsetProvider(object syncRoot) { this.syncRoot = syncRoot; }

    public string GetCharset() { return charset; }
    /// <summary>The length of a text (0 for null).</summary>
    public int e(string text) { return text == null ? 0 : text.Length; }
    public object GetSyncRoot() { return syncRoot; }
    public void SetSyncRoot(object value) { syncRoot = value; }
    public void SetProductName(string value) { productName = value; }
    public void SetBuildNumber(string value) { buildNumber = value; }

    /// <summary>Whether a platform (CNG) key handle can be used: Windows only.</summary>
    public static bool W() { return Environment.OSVersion.Platform == PlatformID.Win32NT; }

    /// <summary>Queries ("Name") or sets ("Name=Value") a setting.</summary>
    public string Config(string configurationString) {
      return ApplySetting(new ConfigReader(configurationString));
    }

    protected internal virtual string ApplySetting(ConfigReader setting) {
      return GetOrSetSetting(setting);
    }

    protected internal virtual string GetOrSetSetting(ConfigReader setting) {
      if (setting.S("UseFIPSCompliantAPI")) {
        if (setting.b()) return jhu.ToString();
        jhu = setting.l();
      }
      else if (setting.S("CodePage")) {
        if (setting.b()) return charset;
        charset = setting.f();
      }
      else throw new EngineException(101, "Unknown configuration setting: " + setting.Name);
      return "";
    }

    public virtual void FireError(int code, string description) {}

    // The same members under the names the Salsa20 component calls.
    public string S() { return GetCharset(); }
    public object p() { return GetSyncRoot(); }
    public void CB(object value) { SetSyncRoot(value); }
    public void p(string value) { SetProductName(value); }
    public void xz(string value) { SetBuildNumber(value); }
    public string GetOrSetSetting(string configurationString) { return Config(configurationString); }
    /// <summary>Keeps an error raised inside an Error event handler (it is not fired again).</summary>
    public void SetHandlerError(EngineException error) { handlerError = error; }
    private EngineException handlerError;
    public void Dispose() {}
  }
}
