/*
 * Exception raised for LDAP failures; it adds no state of its own, so each constructor and the
 * serialization override pass straight to GardeLiaException.
 */
using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia
{
    [Serializable()]
    public class GardeLiaLdapException : GardeLiaException
    {
        public GardeLiaLdapException() { }
        public GardeLiaLdapException(string msg) : base(msg) { }
        public GardeLiaLdapException(string msg, Exception e) : base(msg, e) { }
        /// <summary>
        /// Binary deserialization calls this constructor to rebuild the exception.
        /// </summary>
        protected GardeLiaLdapException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Internal, so only library code can wrap an FtpClient.EngineException2 this way.
        /// </summary>
        internal GardeLiaLdapException(FtpClient.EngineException2 e) : base(e) { }
    }
}
