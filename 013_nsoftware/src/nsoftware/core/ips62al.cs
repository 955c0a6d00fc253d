/*
 * Supplies the error message for a numeric code: when none is set, code 10144 gets a fixed text
 * and other codes defer to the base class.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core {
  internal class ips62al : ips62cg {
    internal ips62al(int code) : this(code, null) {
    }
    internal ips62al(int code, ips62t message) : base(code, message) {
    }
    public override ips62t cc() {
      ips62t result;
      if (ej == null) {
        switch (ei) {
          case 10144:
            ej = ips62t.a("No certificate selected.  Please select a certificate first.");
            break;
          default:
            base.cc();
            break;
        }
      }
      // Read after the switch, so any value base.cc() stored in ej is returned too.
      result = ej;
      return result;
    }
  }
}
