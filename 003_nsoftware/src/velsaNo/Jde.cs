using System;

namespace velsaNo {
  // JSON/XML REST client component.
  public class Jde : bs {
    public Jde(object owner, object context) : base(owner, context) {
    }

    public override void xC() => base.xC();
  
    // Sends data with 'application/json' content-type to the remote host.
    public void EQ(string url, string json) {
      // The content type is set on dzy before the transfer and stays set for later requests on the
      // same client.
      dzy.kc("application/json");
      
      K(url, json);
    }

    // Sends data with 'application/json' content-type to the peer.
    public void El(string url, string json) {
      // Same content-type setup as EQ, but the body is sent through s instead of K.
      dzy.kc("application/json");

      s(url, json);
    }

    // Sends data with 'application/xml' content-type to the remote host.
    public void EF(string url, string xml) {
      dzy.kc("application/xml");
      
      K(url, xml);
    }

    // Sends data with 'application/xml' content-type to the peer.
    public void Ei(string url, string xml) {
      dzy.kc("application/xml");

      s(url, xml);
    }
    
    public override aN.sd xT() => sw.U;
  
    public new class sw : bs.eJ {
      internal static readonly sw U = new sw();
      public sw() {
      }

      public override Type xH() => typeof (Jde);

      public override object p(object owner, object context) => new Jde(owner, context);

      public override void xd() => base.xd();

      public override void xS() => base.xS();
    }
  }
}
