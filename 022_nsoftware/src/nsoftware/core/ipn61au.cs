/*
 * Adapts ipn61ax callbacks for an ipn61n owner. Each override unpacks packet fields and passes
 * them to an overload of the owner's a method. When the owner passed to the constructor is not an
 * ipn61n, every callback does nothing. aa handles only the ForceLocalPort setting and hands every
 * other setting to the base class.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;

internal class ipn61au : ipn61ax {
  private ipn61n a;

  // constructors
  public ipn61au(object owner, object context) : base(owner, context) {
    if (owner is ipn61n) {
      this.a = (ipn61n)(owner);
    }
    hj = 1;
    this.b(true);
  }
  // internal methods
  protected internal override nsoftware.core.j2cs.ipn61i aa(ipn61a setting) {
    nsoftware.core.j2cs.ipn61i result;
    if (setting.a(nsoftware.core.j2cs.ipn61i.a("ForceLocalPort"))) {
      // When setting.a() is false, the value from setting.d() is stored through c and ipn61ae.d is
      // returned. Otherwise the current s() value is appended to ipn61ae.d as text.
      if (!setting.a()) {
        this.c(setting.d());
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(ipn61ae.d) + s());      
      }
    }
    else {
      result = base.aa(setting);      
    }
    return result;    
  }
  // methods
  public override void q(byte[] data, int mode, nsoftware.core.j2cs.ipn61i address, int port) {
    if (a != null) {
      a.a(data, mode, address, port);
    }
  }
  public override void r(ipn61ag packet, bool[] accept) {
    if (a != null) {
      // ii is split into its value shifted right by 31 and its low 31 bits; for ii = 2^31 + 5 this
      // gives 1 and 5.
      a.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b);
    }
  }
  
  public override void s(ipn61ag packet, bool[] accept) {
    if (a != null) {
      a.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b);
    }
  }
  public override void ad(int code, nsoftware.core.j2cs.ipn61i description) {
    if (a != null) {
      a.a(code, description);
    }
  }
  public override void t(ipn61ag packet, bool[] accept) {
    if (a != null) {
      a.a(packet.hy, packet.hz.ix, packet.hz.b, packet.dn.b(), packet.dn.p(), accept);
    }
  }
  public override void u(ipn61ag packet) {
    if (a != null) {
      int[] errorIndex, errorStatus;
      nsoftware.core.j2cs.ipn61i errorDescription;
      // Status and index go in one-element arrays so the owner's handler can change them, and they
      // are copied back to the packet after the call. errorDescription is derived from the status
      // as it was before the call.
      errorIndex = new int[] {packet.ab};
      errorStatus = new int[] {packet.aa};
      errorDescription = ipn61ax.d(packet.aa);
      a.a(packet.z, packet.q(), packet.ac, ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b, errorIndex, errorStatus, errorDescription);
      packet.ab = errorIndex[0];
      packet.aa = errorStatus[0];    
    }    
  }
  public override void v(ipn61ag packet) {
    if (a != null) {
      // Unlike u, this passes the status and index by value, so the handler cannot change them on
      // the packet.
      a.a(packet.z, packet.q(), packet.ac, ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b, packet.ab, packet.aa, ipn61ax.d(packet.aa));
    }
  }
  public override void w(ipn61ag packet) {
    if (a != null) {
      a.a(packet.z, packet.q(), packet.ac, ipn61h.b(packet.hz.c), packet.at, packet.i(), packet.m(), packet.hz.ix, packet.hz.b);
    }
  }
  public override void x(ipn61ag packet, bool[] accept) {
    if (a != null) {
      a.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b, accept);
    }
  }
  public override void y(ipn61ag packet, bool[] accept) {
    if (a != null) {
      a.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b, accept);
    }
  }
  public override void z(nsoftware.core.j2cs.ipn61i name, int count, nsoftware.core.j2cs.ipn61i[] values) {
    if (a != null) {
      a.a(name, count, values); 
    }
  }
}

}
