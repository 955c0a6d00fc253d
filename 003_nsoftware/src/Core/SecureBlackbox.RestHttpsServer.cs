/*
 * Extends the HTTPS server component so that requests using custom HTTP methods can go to an
 * external event sink, and adds JSON and XML reply helpers plus an intercept hook before start and
 * stop. CreateServer turns custom requests on. The request callback then sends hmCustom requests
 * to the sink kept by SetEventSink when one is set, and everything else to the base handler. A
 * nested descriptor singleton creates instances and drives registration through the component
 * factory.
 */
using System;

namespace Core {
    public class RestHttpsServer : HttpsServerComponent {
        /// <summary>
        /// The base class builds the server first, then AllowCustomRequests is switched on so
        /// requests with non-standard methods are admitted; the hmCustom branch of the request
        /// callback relies on this.
        /// </summary>
        protected internal override SBSSLServer.TElSimpleSSLServer CreateServer() {
            SBSSLServer.TElSimpleSSLServer server = base.CreateServer();
            FHTTPSServer.AllowCustomRequests = true;
            return server;
        }
        /// <summary>
        /// Only a sink implementing IHttpExternalSignEvents is kept; any other sink leaves
        /// EventSink as it was, and the base method is not called.
        /// </summary>
        protected internal override void SetEventSink(object sink, object context) {
            if (sink is IHttpExternalSignEvents) {
                EventSink = sink as IConnectionEvents;
            }
        }
        protected internal override void SubscribeServerEvents() {
            base.SubscribeServerEvents();
        }
        protected internal override void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled) {
            // Custom-method requests go to the sink only when one is set; all other requests, and
            // custom ones arriving with no sink, fall through to the base handler.
            if (EventSink != null && Request.Method == SBHTTPSCommon.TSBHTTPMethod.hmCustom) {
                // Handled is wrapped in a one-element array so the sink can change it, and the
                // array value is copied back into the ref parameter afterwards.
                bool[] handled = ValueUtilities.PackBool(Handled);
                (EventSink as IHttpExternalSignEvents).FireCustomRequest(ConnectionId, Request.URL, Request.CustomMethod, handled);
                Handled = ValueUtilities.UnpackBool(handled);
            } else {
                base.tsbsimpleHttpsServerRequestEventCallback(Sender, ConnectionId, Request, Response, ref Handled);
            }
        }
        public RestHttpsServer(object owner, object syncRoot) : base(owner, syncRoot) {
        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        public static void Register() {
            RegisterType(RestHttpsServer.RestHttpsServerDescriptor.Instance69);
        }
        public static void Unregister() {
            UnregisterType(RestHttpsServer.RestHttpsServerDescriptor.Instance69);
        }
        public override void Start() {
            RestHttpsServer self = this;
            // Intercept op 0 is raised with the underlying server before the base start runs, so
            // handlers can work with FServer first.
            self.RaiseIntercept(0, "CRESTServer.BeforeStartServer.HTTPSServer", FServer);
            base.Start();
        }
        public override void Stop() {
            RestHttpsServer self = this;
            // Intercept op 0 is raised with the underlying server before the base stop runs.
            self.RaiseIntercept(0, "CRESTServer.BeforeStopServer.HTTPSServer", FServer);
            base.Stop();
        }
        public void RespondJson(long connectionId, string body, string extra) {
            RestHttpsServer self = this;
            // Content type is fixed to application/json; body and extra pass through to
            // WriteResponseString unchanged.
            self.WriteResponseString(connectionId, body, "application/json", extra);
        }
        public void RespondXml(long connectionId, string body, string extra) {
            RestHttpsServer self = this;
            // Same as RespondJson but with content type application/xml.
            self.WriteResponseString(connectionId, body, "application/xml", extra);
        }
        public override ComponentBase.ValueConverter GetConverter() {
            return RestHttpsServer.RestHttpsServerDescriptor.Instance69;
        }
        public static void RegisterType(ComponentBase.ValueConverter converter) {
            // Registration goes through Open2 on the shared HttpsServerComponent factory instance.
            HttpsServerComponent.ComponentFactory.Instance38.Open2();
        }
        public static void UnregisterType(ComponentBase.ValueConverter converter) {
            HttpsServerComponent.ComponentFactory.Instance38.Close2();
        }
        public class RestHttpsServerDescriptor : HttpsServerComponent.ComponentFactory {
            /// <summary>
            /// Single shared descriptor, built by the static constructor; GetConverter, Register
            /// and Unregister all hand out this same instance.
            /// </summary>
            public static readonly RestHttpsServer.RestHttpsServerDescriptor Instance69;
            protected internal RestHttpsServerDescriptor() {
            }
            static RestHttpsServerDescriptor() {
                Instance69 = new RestHttpsServer.RestHttpsServerDescriptor();
            }
            public override System.Type GetComponentType() {
                return typeof(RestHttpsServer);
            }
            public override object CreateComponent(object owner, object syncRoot) {
                return new RestHttpsServer(owner, syncRoot);
            }
            public override void Open2() {
                RestHttpsServer.RegisterType(this);
            }
            public override void Close2() {
                RestHttpsServer.UnregisterType(this);
            }
        }
    }
}
