/*
 * Event data for Ping: holds the connection identifier, the raw payload bytes and a Response flag.
 */
using System.Threading;
using Common;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the Ping event.
    /// </summary>
    public class WSServerPingEventArgs : AsyncEventArgs {
        public WSServerPingEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal byte[] _PayloadB;
        public byte[] PayloadB { get { return _PayloadB; } }
        /// <summary>
        /// Decodes PayloadB with Charset through TextCodec each time it is read; PayloadB keeps the
        /// undecoded bytes.
        /// </summary>
        public string Payload { get { return TextCodec.DecodeText(PayloadB, Charset); } }

        internal bool _Response;
        public bool Response { get { return _Response; } }
    }

}
