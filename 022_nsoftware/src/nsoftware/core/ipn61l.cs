/*
 * Adapts ipn61ax callbacks for an ipn61c owner, converting packet and user fields and forwarding
 * them to the owner's a overloads. With any other owner, every callback does nothing. aa handles
 * only ForceLocalPort; every other setting goes to the base class.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
internal class ipn61l : ipn61ax {
  private ipn61c a;

  // constructors
  public ipn61l(object owner, object context) : base(owner, context) {
    if (owner is ipn61c) {
      this.a = (ipn61c)(owner);
    }
    hj = 1;
    this.b(false);
  }
  // internal methods
  protected internal override nsoftware.core.j2cs.ipn61i aa(ipn61a setting) {
    nsoftware.core.j2cs.ipn61i result;
    if (setting.a(nsoftware.core.j2cs.ipn61i.a("ForceLocalPort"))) {
      // When setting.a() is false, the value from setting.d() is stored through c and ipn61ae.d is
      // returned. Otherwise s() is appended to ipn61ae.d as text.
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
  public override void j(byte[] engineId, int engineBoots, int engineTime, nsoftware.core.j2cs.ipn61i user, int authProtocol, byte[] authPassword, int privProtocol, byte[] privPassword) {
    // All eight values reach the owner. Protocol codes are converted by ipn61ax.c and ipn61ax.b,
    // and passwords by ipn61h.b.
    if (a != null)
      a.a(engineId, engineBoots, engineTime, user, ipn61ax.c(authProtocol), ipn61h.b(authPassword), ipn61ax.b(privProtocol), ipn61h.b(privPassword));    
  }	
  public override void q(byte[] data, int mode, nsoftware.core.j2cs.ipn61i address, int port) {
    if (a != null) {
      a.a(data, mode, address, port);
    }
  }
  public override void k(ipn61p user, int[] accept) {
    if (a != null) {
      a.a(ipn61h.b(user.c), user.g, accept);
    }
  }
  public override void l(ipn61p user, int securityLevel) {
    // Level 0 does nothing, level 1 asks for user.e under code 1, and any other level also asks
    // for user.f under code 2, each time also passing user.g. The owner may replace the value in
    // its one-element array, which is converted back by ipn61h.b and stored on the user.
    if (a == null || securityLevel == 0)
      return;

    nsoftware.core.j2cs.ipn61i[] values;
    values = new nsoftware.core.j2cs.ipn61i[1];
    values[0] = ipn61h.c(user.e);
    a.a(1, ipn61h.b(user.c), user.g, values);
    user.e = ipn61h.b(values[0]);

    if (securityLevel == 1)
      return;

    values = new nsoftware.core.j2cs.ipn61i[1];
    values[0] = ipn61h.c(user.f);
    a.a(2, ipn61h.b(user.c), user.g, values);
    user.f = ipn61h.b(values[0]);
  }  
  public override void m(ipn61ag packet, bool flag, bool[] accept) {
    if (a != null) {
      int upper, lower;
      ipn61p info;
      // ii splits into its value shifted right by 31 and its low 31 bits; for ii = 3 * 2^31 + 10
      // these are 3 and 10.
      upper = (int)(packet.ii >> 31);
      lower = (int)(packet.ii & 2147483647);
      info = packet.hz;
      a.a(info.g, upper, lower, ipn61h.b(info.c), packet.at, packet.hz.ix, packet.hz.b, flag, accept);
    }
  }
  public override void w(ipn61ag packet) {
    if (a != null) { 
      a.a(packet.z, packet.q(), packet.ac, ipn61h.b(packet.hz.c), packet.at, packet.i(), packet.m(), packet.ai, packet.hz.ix, packet.hz.b);
    }
  }
  public override void u(ipn61ag packet) {
    if (a != null) {
      int[] errorIndex, errorStatus;
      nsoftware.core.j2cs.ipn61i errorDescription;
      // The status and index go in one-element arrays so the handler can change them, and they are
      // copied back afterwards. The description comes from the status as it was before the call.
      errorIndex = new int[] {packet.ab};
      errorStatus = new int[] {packet.aa};
      errorDescription = ipn61ax.d(packet.aa);
      a.a(packet.z, packet.q(), packet.ac, ipn61h.b(packet.hz.c), packet.at, packet.hz.ix, packet.hz.b, errorIndex, errorStatus, errorDescription);
      packet.ab = errorIndex[0];
      packet.aa = errorStatus[0];    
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
  public override void x(ipn61ag packet, bool[] accept) {
    if (a != null) {
      a.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, accept);
    }
  }
  public override void y(ipn61ag packet, bool[] accept) {
    if (a != null) {
      a.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, accept);
    }
  }
  public override void z(nsoftware.core.j2cs.ipn61i name, int count, nsoftware.core.j2cs.ipn61i[] values) {
    if (a != null) {
      a.a(name, count, values); 
    }
  }
}

}
