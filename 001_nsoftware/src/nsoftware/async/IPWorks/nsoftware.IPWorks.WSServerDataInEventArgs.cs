/*
 * Event data for DataIn: holds the connection identifier, a data format code, the received bytes,
 * and the EOM and EOL flags. Text decodes those bytes with Charset on each read.
 */
using System.Threading;
using Common;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the DataIn event.
    /// </summary>
    public class WSServerDataInEventArgs : AsyncEventArgs {
        public WSServerDataInEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }
        
        internal int _DataFormat;
        public int DataFormat { get { return _DataFormat; } }

        internal byte[] _TextB;
        public byte[] TextB { get { return _TextB; } }
        /// <summary>
        /// Decodes TextB through TextCodec with Charset on every access, so repeated reads produce
        /// a new string each time while TextB keeps the raw bytes.
        /// </summary>
        public string Text { get { return TextCodec.DecodeText(TextB, Charset); } }

        internal bool _EOM;
        public bool EOM { get { return _EOM; } }

        internal bool _EOL;
        public bool EOL { get { return _EOL; } }
        
    }

}
