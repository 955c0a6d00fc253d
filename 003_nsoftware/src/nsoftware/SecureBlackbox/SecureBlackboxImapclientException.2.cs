/*
 * Exception type for the IMAP client that forwards each constructor to SecureBlackboxException and
 * adds no fields or behavior of its own.
 */
namespace nsoftware.SecureBlackbox
{

    using System;
    using System.Runtime.Serialization;

    [Serializable()]
	public class SecureBlackboxImapclientException : SecureBlackboxException {
		
		public SecureBlackboxImapclientException() : base() {
		}

		public SecureBlackboxImapclientException(String msg) : base(msg) {
		}

        public SecureBlackboxImapclientException(String msg, Exception e) : base(msg, e) {
		}

        /// <summary>
        /// Deserialization constructor that the Serializable attribute calls for; it lets the base
        /// class restore its saved state.
        /// </summary>
        protected SecureBlackboxImapclientException(SerializationInfo info,
            StreamingContext context) : base(info, context) {
        }

        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
		    base.GetObjectData(info, context);
        }

        internal SecureBlackboxImapclientException(sbx220w.zi e) : base(e) {
       }

    }
}
