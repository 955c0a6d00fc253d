/*
 * Carries one incoming ICMP message to DataIn handlers. Icmp.FireDataIn fills the internal fields
 * and the component's charset, and handlers read them through get-only properties.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
    public class IcmpDataInEventArgs : EventArgs {

        internal String Charset = null;
        internal int _MessageType = 0;
        internal int _MessageSubType = 0;
        /// <summary>
        /// Stores the array given to FireDataIn without copying it, and MessageDataB returns that
        /// same reference.
        /// </summary>
        internal byte[] _MessageDataB = null;
        internal int _Checksum = 0;
        internal String _SourceAddress = null;

        public int MessageType {
            get { return _MessageType; }
        }

        public int MessageSubType {
            get { return _MessageSubType; }
        }

        public byte[] MessageDataB {
            get { return _MessageDataB; }
        }

        /// <summary>
        /// Decodes the raw bytes with the charset on every read.
        /// </summary>
        public String MessageData {
            get { return StringUtilities.FromBytes(MessageDataB, Charset); }
        }

        public int Checksum {
            get { return _Checksum; }
        }

        public String SourceAddress {
            get { return _SourceAddress; }
        }

        public IcmpDataInEventArgs() {
        }
    }
}
