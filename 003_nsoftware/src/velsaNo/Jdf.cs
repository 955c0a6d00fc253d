/*
 * Sets up a REST-style server on top of the shared server base. It turns on custom request methods
 * when the server object is built. It hands requests whose method code is 8 to a JdJ owner's
 * FireCustomRequest and leaves every other request to the base handler. The two send helpers pass
 * JSON or XML bodies to P with the matching content type.
 */
using System;

namespace velsaNo {
  // JSON/XML REST server component.
  public class Jdf : oP {

    protected override SBSSLServer.TElSimpleSSLServer kA() {
      SBSSLServer.TElSimpleSSLServer server = base.kA();
      eri.AllowCustomRequests = true;
      return server;
    }

    /// <summary>
    /// An owner that is not a JdJ leaves fbs unset, so C then sends every request to base.C.
    /// </summary>
    protected override void Em(object owner, object context) {
      if (owner is JdJ) fbs = (JdJ) owner;
    }

    protected override void kV() => base.kV();

    /// <summary>
    /// The custom-request event is raised only when there is an owner and the method code is 8.
    /// handled goes through aT.qg to build the bool array the event takes, and is read back from it
    /// through aT.qm.
    /// </summary>
    protected override void C(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled) {
      if (fbs != null && (int) request.Method == 8) {
        bool[] isHandled = aT.qg(handled);
      
        ((JdJ) fbs).FireCustomRequest(connectionId, request.URL, request.CustomMethod, isHandled);
      
        handled = aT.qm(isHandled);
      } else base.C(sender, connectionId, request, response, ref handled);
    }
  
  public Jdf(object owner, object context) : base(owner, context) {
  }

    public override void xC() => base.xC();

    // Used internally.
    public override void kC() {
      // The cast to object keeps this call off the local U(long, string, string) overload, because
      // an object argument cannot bind to a string parameter.
      U(0, "CRESTServer.BeforeStartServer.HTTPSServer", (object) fbq);

      base.kC();
    }

    // Used internally.
    public override void ky() {
      U(0, "CRESTServer.BeforeStopServer.HTTPSServer", (object) fbq);
      
      base.ky();
    }

    // Sends a response with 'application/json' content-type.
    public void U(long connectionId, string status, string json) {
      P(connectionId, status, "application/json", json);
    }
  
    // Sends a response with 'application/xml' content-type.
    public void f(long connectionId, string status, string xml) {
      P(connectionId, status, "application/xml", xml);
    }
  
    public override aN.sd xT() => sN.f;
  
    public new class sN : oP.ea {
      internal static readonly sN f = new sN();
      public sN() {
      }

      public override Type xH() => typeof (Jdf);

      public override object p(object owner, object context) => new Jdf(owner, context);

      public override void xd() => base.xd();

      public override void xS() => base.xS();
    }
  }
}
