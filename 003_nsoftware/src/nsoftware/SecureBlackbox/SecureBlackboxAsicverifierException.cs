/*
 * Exception type for the verifier component. It has the standard three constructors, a
 * serialization constructor, and an internal constructor taking a zi. Each of them, and
 * GetObjectData, only forwards to SecureBlackboxException without adding state.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Remoting;
using System.Security;
using System.Security.Permissions;
using sbx220w;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Reports SecureBlackbox "Asicverifier" errors.
    /// </summary>
    [Serializable()]
    public class SecureBlackboxAsicverifierException : SecureBlackboxException
    {
        public SecureBlackboxAsicverifierException() : base() {}

        public SecureBlackboxAsicverifierException(String msg) : base(msg) {}

        public SecureBlackboxAsicverifierException(String msg, Exception e) : base(msg, e) {}

        /// <summary>
        /// Needed so the [Serializable] type can be rebuilt when it is deserialized.
        /// </summary>
        protected SecureBlackboxAsicverifierException(SerializationInfo info, StreamingContext context) : base(info, context) {}
        /// <summary>
        /// Adds no fields, so it only forwards to the base.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
          base.GetObjectData(info, context); }

        internal SecureBlackboxAsicverifierException(zi e) : base(e) {
        }

    }

	
}
