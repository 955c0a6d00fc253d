/*
 * Adapts ipn61ax callbacks for an ipn61r owner, converting packet and user fields and forwarding
 * them to the owner's a, b or c overloads. When the owner is not an ipn61r, every callback does
 * nothing. aa reads or writes the TrapPort, TrapAgentAddress, TrapCommunity, TrapEnterprise,
 * Timeout and AuthenticationProtocol settings and defers the rest to the base class. Credential
 * callbacks let the owner replace key material in place.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;

internal class ipn61d : ipn61ax {
  private ipn61r iy;

  // constructors
  public ipn61d(object owner, object context) : base(owner, context) { 
    if (owner is ipn61r) {
      iy = (ipn61r)(owner);
    }
    hj = 2;
    b(false);
  }
  // internal methods
  protected internal override nsoftware.core.j2cs.ipn61i aa(ipn61a setting) {
    nsoftware.core.j2cs.ipn61i result;
    if (setting.a(nsoftware.core.j2cs.ipn61i.a("TrapPort"))) {
      // Each branch writes when setting.a() is false and then returns ipn61ae.d. When it is true,
      // the branch returns ipn61ae.d joined with the current value. TrapPort is kept directly in
      // the ha field.
      if (!setting.a()) {
        ha = setting.b();
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(ipn61ae.d) + ha);
      }      
    }
    else if (setting.a(nsoftware.core.j2cs.ipn61i.a("TrapAgentAddress"))) {
      if (!setting.a()) {      
        k(setting.f());
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(ipn61ae.d, c());      
      }
    }
    else if (setting.a(nsoftware.core.j2cs.ipn61i.a("TrapCommunity"))) {
      if (!setting.a()) {      
        d(setting.f());
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(ipn61ae.d, z());      
      }
    }
    else if (setting.a(nsoftware.core.j2cs.ipn61i.a("TrapEnterprise"))) {
      if (!setting.a()) {      
        c(setting.f());
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(ipn61ae.d, ab());      
      }
    }
    else if (setting.a(nsoftware.core.j2cs.ipn61i.a("Timeout"))) {
      if (!setting.a()) {      
        ab(setting.b());
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(ipn61ae.d) + ba());      
      }
    }
    else if (setting.a(nsoftware.core.j2cs.ipn61i.a("AuthenticationProtocol"))) {
      if (!setting.a()) {
        // On write the protocol text is turned into a code by ipn61ax.a; on read the stored code
        // is converted back by ipn61ax.c.
        j(ipn61ax.a(setting.f()));
        result = ipn61ae.d;      
      } else {
        result = nsoftware.core.j2cs.ipn61i.a(ipn61ae.d, ipn61ax.c(l()));
      }      
    }
    else {
      result = base.aa(setting);      
    }
    return result;    
  }
  // methods
  public void a(nsoftware.core.j2cs.ipn61i target, nsoftware.core.j2cs.ipn61i first, nsoftware.core.j2cs.ipn61i second) {
    // Both overloads insert the value of g() right after target before handing on.
    a(target, g(), first, second);
  }
  public void a(nsoftware.core.j2cs.ipn61i target) {
    a(target, g());
  }

  public override void j(byte[] engineId, int engineBoots, int engineTime, nsoftware.core.j2cs.ipn61i user, int authProtocol, byte[] authPassword, int privProtocol, byte[] privPassword) {
    // Only the user and the converted protocols and passwords reach the owner; the engine ID,
    // boots and time are not passed on, unlike in ipn61l.
    if (iy != null)
      iy.a(user, ipn61ax.c(authProtocol), ipn61h.b(authPassword), ipn61ax.b(privProtocol), ipn61h.b(privPassword));
  }

  public override void q(byte[] data, int mode, nsoftware.core.j2cs.ipn61i address, int port) {
    if (iy != null) {
      iy.a(data, mode, address, port);
    }
  }
  public override void k(ipn61p user, int[] accept) {
    if (iy != null) {
      iy.a(ipn61h.b(user.c), user.g, accept);
    }
  }
  public override void l(ipn61p user, int securityLevel) {
    // Security level 0 asks nothing. Level 1 asks the owner for user.e under code 1, and any other
    // nonzero level also asks for user.f under code 2. Each value travels in a one-element array,
    // converted by ipn61h.c on the way out and by ipn61h.b on the way back, so the owner's
    // replacement is stored on the user.
    if (iy == null || securityLevel == 0)
      return;

    nsoftware.core.j2cs.ipn61i[] values;
    values = new nsoftware.core.j2cs.ipn61i[1];
    values[0] = ipn61h.c(user.e);
    iy.a(1, ipn61h.b(user.c), values);
    user.e = ipn61h.b(values[0]);

    if (securityLevel == 1)
      return;

    values = new nsoftware.core.j2cs.ipn61i[1];
    values[0] = ipn61h.c(user.f);
    iy.a(2, ipn61h.b(user.c), values);
    user.f = ipn61h.b(values[0]);
  }
  public override void a(ipn61ag packet) {
    if (iy != null) {
      int[] errorIndex, errorStatus;
      nsoftware.core.j2cs.ipn61i errorDescription;
      // Index and status travel in one-element arrays so the owner's handler can change them, and
      // they are written back afterwards. The description is derived from the status before the
      // call. b, c and d repeat this pattern, and only this overload also passes packet.ag and
      // packet.ah.
      errorIndex = new int[] {packet.ab};
      errorStatus = new int[] {packet.aa};
      errorDescription = ipn61ax.d(packet.aa);
      iy.a(packet.z, packet.q(), packet.ac, packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, packet.ag, packet.ah, errorIndex, errorStatus, errorDescription);
      packet.ab = errorIndex[0];
      packet.aa = errorStatus[0];    
    }
  }
  public override void b(ipn61ag packet) {
    if (iy != null) {
      int[] errorIndex, errorStatus;
      nsoftware.core.j2cs.ipn61i errorDescription;
      errorIndex = new int[] {packet.ab};
      errorStatus = new int[] {packet.aa};
      errorDescription = ipn61ax.d(packet.aa);
      iy.a(packet.z, packet.q(), packet.ac, packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, errorIndex, errorStatus, errorDescription);
      packet.ab = errorIndex[0];
      packet.aa = errorStatus[0];    
    }
  }
  public override void c(ipn61ag packet) {
    if (iy != null) {
      int[] errorIndex, errorStatus;
      nsoftware.core.j2cs.ipn61i errorDescription;
      errorIndex = new int[] {packet.ab};
      errorStatus = new int[] {packet.aa};
      errorDescription = ipn61ax.d(packet.aa);
      // c forwards to the owner's c, while d below forwards to the owner's b, so the method
      // letters do not line up.
      iy.c(packet.z, packet.q(), packet.ac, packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, errorIndex, errorStatus, errorDescription);
      packet.ab = errorIndex[0];
      packet.aa = errorStatus[0];    
    }
  }
  public override void d(ipn61ag packet) {
    if (iy != null) {
      int[] errorIndex, errorStatus;
      nsoftware.core.j2cs.ipn61i errorDescription;
      errorIndex = new int[] {packet.ab};
      errorStatus = new int[] {packet.aa};
      errorDescription = ipn61ax.d(packet.aa);
      iy.b(packet.z, packet.q(), packet.ac, packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, errorIndex, errorStatus, errorDescription);
      packet.ab = errorIndex[0];
      packet.aa = errorStatus[0];    
    }
  }
  public override void ad(int code, nsoftware.core.j2cs.ipn61i description) {
    if (iy != null) {
      iy.a(code, description);
    }
  }
  public override void t(ipn61ag packet, bool[] accept) {
    if (iy != null) {
      iy.a(packet.hy, packet.hz.ix, packet.hz.b, packet.dn.b(), packet.dn.p(), accept);
    }
  }
  public override void x(ipn61ag packet, bool[] accept) {
    if (iy != null) {
      // ii is split into its value shifted right by 31 and its low 31 bits; for ii = 2^32 + 7 this
      // gives 2 and 7.
      iy.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, accept);
    }
  }
  public override void y(ipn61ag packet, bool[] accept) {
    if (iy != null) {
      iy.a(packet.hz.g, (int)(packet.ii >> 31), (int)(packet.ii & 2147483647), packet.hz.a(), packet.at, packet.hz.ix, packet.hz.b, accept);
    }
  }
  public override void z(nsoftware.core.j2cs.ipn61i name, int count, nsoftware.core.j2cs.ipn61i[] values) {
    if (iy != null) {
      iy.a(name, count, values);    
    }
  }
}

}
