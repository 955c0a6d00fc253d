/*
 * Event data for WebSocketOpenRequest: exposes the request URI, Host and Origin headers, offered
 * extensions and the full request headers read-only. SubProtocols, StatusCode and ResponseHeaders
 * can be set, so a handler can shape the response to the opening request.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the WebSocketOpenRequest event.
    /// </summary>
    public class WSServerWebSocketOpenRequestEventArgs : AsyncEventArgs {
        public WSServerWebSocketOpenRequestEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal string _RequestURI;
        public string RequestURI { get { return _RequestURI; } }

        internal string _HostHeader;
        public string HostHeader { get { return _HostHeader; } }

        internal string _OriginHeader;
        public string OriginHeader { get { return _OriginHeader; } }

        internal string _SubProtocols;
        /// <summary>
        /// Writable, unlike the other request values, so a handler can replace the subprotocol list
        /// that was offered.
        /// </summary>
        public string SubProtocols { get { return _SubProtocols; } set { _SubProtocols = value; } }

        internal string _Extensions;
        public string Extensions { get { return _Extensions; } }

        internal string _RequestHeaders;
        public string RequestHeaders { get { return _RequestHeaders; } }

        internal int _StatusCode;
        /// <summary>
        /// A handler can assign a status code here; it is kept as a plain int with no range check.
        /// </summary>
        public int StatusCode { get { return _StatusCode; } set { _StatusCode = value; } }

        internal string _ResponseHeaders;
        /// <summary>
        /// Response headers are held as one string that a handler can set; no parsing or validation
        /// happens in this class.
        /// </summary>
        public string ResponseHeaders { get { return _ResponseHeaders; } set { _ResponseHeaders = value; } }
        
    }

}
