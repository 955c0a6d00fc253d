/*
 * Extends kf for a REST server. Custom HTTP methods are allowed on the inner server, and requests
 * that use one are sent to the attached vcB owner's FireCustomRequest instead of the base handler.
 * Start and stop first call O with a named hook and dfd, then defer to the base. JSON and XML
 * replies go through M with the matching media type.
 */
using System;

using SBHTTPSConstants;
using SBHTTPSServer;
using SBSSLServer;


namespace sbx200N {
public class RESTServerCore : kf
{
    protected override TElSimpleSSLServer pt()
    {
        TElSimpleSSLServer d = base.pt();
        dah.AllowCustomRequests = true;
        return d;
    }

    protected override void tu(object d, object h) 
    {
        // Any other owner type leaves dff unchanged, so custom requests keep taking the base path.
        if (d is vcB) {
            dff = (vcB)d;
        }
    }
    
    protected override void po() => base.po();

    protected override void B(
        object d, long h, TElHTTPServerRequestParams o,
        TElHTTPServerResponseParams p, ref bool t
    )
    {
        if (dff != null && o.Method == THttpMethod.hmCustom) {
            // The ref flag travels as the array u, so the handler can set it; t is read back from
            // u after the call.
            bool[] u = Di.xx( t );

            (dff as vcB).FireCustomRequest(
                h, o.URL, o.CustomMethod, u
            );
            t = Di.xp( u );
        } else {
            base.B(d, h, o, p, ref t);
        }
    }
    
    public RESTServerCore(object d, object h) : base(d, h) {
    }
    
    public override void oh() => base.oh();
    
    public override void pp() {
        RESTServerCore d = this;
        d.O(0, "CRESTServer.BeforeStartServer.HTTPSServer", dfd);
        base.pp();
    }
    
    public override void pu() {
        RESTServerCore d = this;
        d.O(0, "CRESTServer.BeforeStopServer.HTTPSServer", dfd);
        base.pu();
    }
    
    public void SendJSONResponse(long d, string h) {
        RESTServerCore o = this;
        o.M(d, h, "application/json");
    }
    
    public void SendXMLResponse(long d, string h) {
        RESTServerCore o = this;
        o.M(d, h, "application/xml");
    }
    
    public override Dr.Az oB() => MetaClass.Instance;
    
    public class MetaClass : kf.AG
    {
        internal static readonly MetaClass Instance;
        public MetaClass() { }
        
        public override Type oR() => typeof(RESTServerCore);
        
        static MetaClass()
        {
            Instance = new MetaClass();
        }
        public override object C(object d, object h) => new RESTServerCore(d, h);
        public override void on() => base.on();
        public override void ov() => base.ov();
    }
}
}
