/*
 * Define event-argument objects for the TLS stages of a WebSocket client connection: certificate
 * request, server certificate validation, handshake start and completion, pre-shared key lookup
 * and shutdown. Each class exposes public getters over internal fields, which code in the same
 * assembly fills before raising the event. Accept and Abort also have setters, so a handler can
 * write a decision back into the object for the raiser to read afterwards.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox{
    public class WebsocketclientTLSCertNeededEventArgs : EventArgs{
        public string Host { get { return _Host; } }
        public string CANames { get { return _CANames; } }

        internal string Charset = null;
        internal string _Host;
        internal string _CANames;
    }

    public class WebsocketclientTLSCertValidateEventArgs : EventArgs{
        public string ServerHost { get { return _ServerHost; } }
        public string ServerIP { get { return _ServerIP; } }
        /// <summary>
        /// Starts false, so a handler that never assigns it leaves the rejecting value in place.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }

        internal string Charset = null;
        internal string _ServerHost;
        internal string _ServerIP;
        internal bool _Accept = false;
    }

    public class WebsocketclientTLSEstablishedEventArgs : EventArgs{
        public string Host { get { return _Host; } }
        public string Version { get { return _Version; } }
        public string Ciphersuite { get { return _Ciphersuite; } }
        /// <summary>
        /// Returns the stored array itself rather than a copy, so changes a handler makes to its
        /// elements show in this object.
        /// </summary>
        public byte[] ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Defaults to false; it changes only if a handler sets it to true.
        /// </summary>
        public bool Abort { get { return _Abort; } set { _Abort = value; } }

        internal string Charset = null;
        internal string _Host;
        internal string _Version;
        internal string _Ciphersuite;
        internal byte[] _ConnectionId;
        internal bool _Abort = false;
    }

    public class WebsocketclientTLSHandshakeEventArgs : EventArgs{
        public string Host { get { return _Host; } }
        /// <summary>
        /// Same false default and writable pattern as Abort in the established-event class.
        /// </summary>
        public bool Abort { get { return _Abort; } set { _Abort = value; } }

        internal string Charset = null;
        internal string _Host;
        internal bool _Abort = false;
    }

    public class WebsocketclientTLSPSKEventArgs : EventArgs{
        public string Host { get { return _Host; } }
        public string Hint { get { return _Hint; } }

        internal string Charset = null;
        internal string _Host;
        internal string _Hint;
    }

    public class WebsocketclientTLSShutdownEventArgs : EventArgs{
        public string Host { get { return _Host; } }

        internal string Charset = null;
        internal string _Host;
    }
}
