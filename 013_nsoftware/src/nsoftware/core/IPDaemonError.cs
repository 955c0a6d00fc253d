/*
 * Maps IPDaemon error codes to fixed English messages, building the text only when first requested
 * and caching it in dy.
 */
namespace nsoftware.core {

  internal class IPDaemonError : ips61a7 {

    /// <summary>
    /// The message starts null so a() can fill it in from the code.
    /// </summary>
    internal IPDaemonError(int code) : base(code, (nsoftware.core.j2cs.ips61n) null) {
    }

    public override nsoftware.core.j2cs.ips61n a() {
      if (dy == null) {
        switch (dx) {
          case 127: 
            dy = nsoftware.core.j2cs.ips61n.a("Invalid connectionID.");
            break;

          case 105: 
            dy = nsoftware.core.j2cs.ips61n.a("IPDaemon is already listening.");
            break;

          case 107: 
            dy = nsoftware.core.j2cs.ips61n.a("Cannot change LocalPort when IPDaemon is listening.");
            break;

          case 108: 
            dy = nsoftware.core.j2cs.ips61n.a("Cannot change LocalHost when IPDaemon is listening.");
            break;

          // Other codes fall to base.a(); its return is ignored and dy is returned.
          default: 
            base.a();
            break;
        }
      }
      return dy;
    }
  }
}
