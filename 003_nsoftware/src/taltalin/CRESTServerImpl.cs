/*
 * Extends the EY HTTPS server so that requests whose method value matches CustomHttpMethod go to
 * the owning DIk component as custom requests, and all other requests take the base path. The
 * owner is captured in rI and checked on every request in v. The application answers a custom
 * request by calling FinishJSONRequest or FinishXMLRequest with the connection id it received.
 */
namespace taltalin
{
    using System;

    /// <summary>
    /// The class implements a CREST server.<br />
    /// Use <em>CRESTServer</em> to implement a web server that supports<br />
    /// CREST functionality.
    /// </summary>
    public class CRESTServerImpl : EY
    {
        /// <summary>
        /// Compared in v with the request's Method cast to int.
        /// </summary>
        private const int CustomHttpMethod = 8;

        /// <summary>
        /// Takes the server built by base.dC() and sets AllowCustomRequests on T before returning
        /// that same server.
        /// </summary>
        protected override SBSSLServer.TElSimpleSSLServer dC()
        {
            SBSSLServer.TElSimpleSSLServer server = base.dC();
            T.AllowCustomRequests = true;
            return server;
        }

        /// <summary>
        /// Only a DIk owner is stored; while fad is null, v passes every request to the base
        /// handler.
        /// </summary>
        protected override void rI(object owner, object context)
        {
            if (owner is DIk ownerComponent)
                fad = ownerComponent;
        }

        protected override void dE()
        {
            base.dE();
        }

        protected override void v(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, SBHTTPSServer.TElHTTPServerResponseParams responseParams, ref bool handled)
        {
            if (fad == null ? false : (int)requestParams.Method == CustomHttpMethod)
            {
                // handled is carried in an array so the CustomRequest handler can set it, then
                // copied back into the ref parameter.
                bool[] handledFlag = pW.Wq(handled);
                (fad as DIk).FireCustomRequest(connectionId, requestParams.URL, requestParams.CustomMethod, handledFlag);
                handled = pW.Wx(handledFlag);
            }
            else
                base.v(sender, connectionId, requestParams, responseParams, ref handled);
        }

        public CRESTServerImpl(object owner, object context) : base(owner, context)
        {
        }

        public override void ys()
        {
            base.ys();
        }

        public override void ds()
        {
            // Calls k with a step name and fab before the base start; dM does the same before the
            // base stop.
            k(0, "CRESTServer.BeforeStartServer.HTTPSServer", fab);
            base.ds();
        }

        public override void dM()
        {
            k(0, "CRESTServer.BeforeStopServer.HTTPSServer", fab);
            base.dM();
        }

        /// <summary>
        /// Finishes a JSON custom request.
        /// </summary>
        /// <param name="connectionId">HTTP connection ID.</param>
        /// <param name="status">HTTP response status code.</param>
        /// <param name="body">Response body.</param>
        public void FinishJSONRequest(long connectionId, string status, string body)
        {
            // Example: FinishJSONRequest(7, "200", "{}") calls u(7, "200", "application/json",
            // "{}"); FinishXMLRequest differs only in the content type.
            u(connectionId, status, "application/json", body);
        }

        /// <summary>
        /// Finishes an XML custom request.
        /// </summary>
        /// <param name="connectionId">HTTP connection ID.</param>
        /// <param name="status">HTTP response status code.</param>
        /// <param name="body">Response body.</param>
        public void FinishXMLRequest(long connectionId, string status, string body)
        {
            u(connectionId, status, "application/xml", body);
        }

        public override pu.wy yn()
        {
            return Factory.Instance;
        }

        public class Factory : EY.wn
        {
            /// <summary>
            /// Shared instance that yn returns for every server object.
            /// </summary>
            internal static readonly CRESTServerImpl.Factory Instance = new CRESTServerImpl.Factory();

            public Factory()
            {
            }

            public override System.Type yZ()
            {
                return typeof(CRESTServerImpl);
            }

            public override object W(object d, object g)
            {
                return new CRESTServerImpl(d, g);
            }

            public override void dT()
            {
                base.dT();
            }

            public override void dr()
            {
                base.dr();
            }
        }
    }
}
