/*
 * Price-level exception type with no state of its own: each constructor passes its arguments
 * straight to ZenviRioException. The internal overload lets library code wrap an engine
 * NativeException.
 */
#pragma warning disable 1591

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using App.Transactions;

namespace nsoftware.ZenviRio {
    [Serializable]
    public class ZenviRioPricelevelException:ZenviRioException {
        public ZenviRioPricelevelException() : base() {
        }
        public ZenviRioPricelevelException(string msg) : base(msg) {
        }
        public ZenviRioPricelevelException(string msg,Exception e) : base(msg,e) {
        }
        protected ZenviRioPricelevelException(SerializationInfo info,StreamingContext context) : base(info, context) {
        }

        /// <summary>
        /// Serialization defers entirely to the base, so the type round-trips with exactly what
        /// ZenviRioException stores.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        internal ZenviRioPricelevelException(NativeException e) : base(e) {
        }
    }
}
