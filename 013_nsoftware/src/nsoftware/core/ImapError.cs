/*
 * Turns IMAP error codes into fixed messages on first request, caching the text in dy; a message
 * given to the constructor takes precedence over the lookup.
 */
namespace nsoftware.core {

  internal class ImapError : ips61a7 {

    internal ImapError(int code, nsoftware.core.j2cs.ips61n message) : base(code, message) {
    }

    /// <summary>
    /// Code-only form leaves the message null for lazy lookup in a().
    /// </summary>
    internal ImapError(int code) : base(code, (nsoftware.core.j2cs.ips61n) null) {
    }

    public override nsoftware.core.j2cs.ips61n a() {
      if (dy == null) {
        switch (dx) {
          case 311: 
            dy = nsoftware.core.j2cs.ips61n.a("Imap protocol error.");
            break;

          case 312: 
            dy = nsoftware.core.j2cs.ips61n.a("Busy performing current action.");
            break;

          case 313: 
            dy = nsoftware.core.j2cs.ips61n.a("Invalid Action code");
            break;

          case 314: 
            dy = nsoftware.core.j2cs.ips61n.a("Please select a mailbox first.");
            break;

          case 317: 
            dy = nsoftware.core.j2cs.ips61n.a("Unknown content encoding.");
            break;

          // Codes 315 and 316 and any other unlisted code go to base.a().
          default: 
            base.a();
            break;
        }
      }
      return dy;
    }
  }
}
