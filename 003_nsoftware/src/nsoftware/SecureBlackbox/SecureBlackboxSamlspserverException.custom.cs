/*
 * Defines the exception type for Samlspserver errors. Each constructor only forwards to the
 * matching SecureBlackboxException constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
namespace nsoftware.SecureBlackbox
{
    [Serializable()]
    public class SecureBlackboxSamlspserverException : SecureBlackboxException
    { 
        public SecureBlackboxSamlspserverException() : base()
        {
        }
         
        public SecureBlackboxSamlspserverException(String msg) : base(msg)
        {
        }
         
        public SecureBlackboxSamlspserverException(String msg, Exception e) : base(msg, e)
        {
        }
         
        /// <summary>
        /// Serialization constructor, used when a serialized instance is rebuilt; it adds no fields
        /// of its own.
        /// </summary>
        protected SecureBlackboxSamlspserverException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
         
        /// <summary>
        /// Adds no data and just calls the base, keeping the SecurityCritical attribute on the
        /// override.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

		/// <summary>
		/// Builds the exception from an internal zi value through the base constructor.
		/// </summary>
		internal SecureBlackboxSamlspserverException(sbx220w.zi e) : base(e)
        {
        }

    }

}
