/*
 * Exception type thrown by the Icmp component: each of its property accessors and methods catches
 * an Err and rethrows it wrapped in this type. Serialization works by passing everything to the
 * base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

using norviNor;

namespace nsoftware.IPWorks {
    [Serializable]
    public class IPWorksIcmpException : IPWorksException {

        public IPWorksIcmpException() {
        }

        public IPWorksIcmpException(String msg) : base(msg) {
        }

        public IPWorksIcmpException(String msg, Exception e) : base(msg, e) {
        }

        protected IPWorksIcmpException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Passes the caught Err straight to the base class and adds no state of its own.
        /// </summary>
        internal IPWorksIcmpException(Err e) :
            base(e) {
        }
    }
}
