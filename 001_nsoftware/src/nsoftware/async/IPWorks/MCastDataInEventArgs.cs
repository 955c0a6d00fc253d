/*
 * Carries one received multicast datagram to the event handler: its raw bytes, the sender's
 * address and port, and a text view decoded on demand.
 */
using Common;
using System.Threading;

namespace nsoftware.@async.IPWorks {
    /// <summary>Provides received datagrams to the application.</summary>
    public class MCastDataInEventArgs : AsyncEventArgs {
        internal string Charset;
        #region Constructors

        public MCastDataInEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Filled by the raising code; the getter hands out this same array reference.
        /// </summary>
        internal byte[] _DatagramB;
        public byte[] DatagramB {
            get { return _DatagramB; }
        }

        /// <summary>
        /// Decodes DatagramB with the Charset field on every read, with no caching.
        /// </summary>
        public string Datagram {
            get { return TextCodec.DecodeText(DatagramB, Charset); }
        }

        internal string _SourceAddress;
        public string SourceAddress {
            get { return _SourceAddress; }
        }

        internal int _SourcePort;
        public int SourcePort {
            get { return _SourcePort; }
        }

        #endregion Properties
    }
}
