namespace nsoftware.InEDI {
  /// <summary>Firewall settings; wraps the engine's Yl.</summary>
  public class Firewall {
    private ibe160C.Yl obj;

    internal Firewall(ibe160C.Yl obj) {
      this.obj = obj;
    }

    internal ibe160C.Yl Unwrap() {
      return obj;
    }
  }
}
