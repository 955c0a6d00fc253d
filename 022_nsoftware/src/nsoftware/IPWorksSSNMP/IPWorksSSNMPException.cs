using System;
using System.Runtime.Serialization;

namespace nsoftware.IPWorksSSNMP {
    /// <summary>
    /// Base error type of the SNMP components: the engine's error code and message.
    /// </summary>
    [Serializable]
    public class IPWorksSSNMPException : Exception {
        private int code = 0;
        public IPWorksSSNMPException() {}
        public IPWorksSSNMPException(string msg) : base(msg) { }
        public IPWorksSSNMPException(string msg, Exception e) : base(msg, e) {}
        protected IPWorksSSNMPException(SerializationInfo info, StreamingContext context) : base(info, context) {}
        internal IPWorksSSNMPException(MibParsing.SnmpException e) : base(e.GetDescription(), e) { code = e.GetErrorCode(); }

        /// <summary>The error code the engine gave.</summary>
        public int Code { get { return code; } }
    }
}
