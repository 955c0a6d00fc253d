namespace nsoftware.InEDI {
  /// <summary>Firewall settings; wraps the engine's FirewallSettings.</summary>
  public class Firewall {
    private ibe160C.FirewallSettings obj;

    internal Firewall(ibe160C.FirewallSettings obj) {
      this.obj = obj;
    }

    internal ibe160C.FirewallSettings Unwrap() {
      return obj;
    }
  }
}
