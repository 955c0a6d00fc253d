/*
 * Exception type whose constructors all pass through to IPWorksSSNMPException; the internal one
 * wraps an SnmpException from the parsing layer, and the protected one together with GetObjectData
 * supports runtime serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
namespace nsoftware.IPWorksSSNMP {
    [Serializable]
    public class IPWorksSSNMPMibbrowserException : IPWorksSSNMPException {
        public IPWorksSSNMPMibbrowserException() {}
        public IPWorksSSNMPMibbrowserException(string msg) : base(msg) { }
        public IPWorksSSNMPMibbrowserException(string msg, Exception e) : base(msg, e) {}
        protected IPWorksSSNMPMibbrowserException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        /// <summary>
        /// The override only defers to the base, under the serialization formatter permission
        /// demand.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) { base.GetObjectData(info, context); }

        internal IPWorksSSNMPMibbrowserException(MibParsing.SnmpException e) : base(e) { }
    }
}
