/*
 * Defines the SOAP signer's exception type and adds no state of its own. Every constructor
 * forwards straight to SecureBlackboxException, and GetObjectData only defers to the base, so
 * serialization goes entirely through the base class.
 */
using System;
using System.Runtime.Serialization;

namespace nsoftware.SecureBlackbox {

	[Serializable]
	public class SecureBlackboxSoapsignerException: SecureBlackboxException {

		public SecureBlackboxSoapsignerException() 
		        : base() {
		}

		public SecureBlackboxSoapsignerException(string message) 
            : base(message) {
		}

        public SecureBlackboxSoapsignerException(string message, Exception e) 
            : base(message, e) {
        }

        protected SecureBlackboxSoapsignerException(
               SerializationInfo info, 
               StreamingContext context) 
            : base(info, context) {
        }

        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Builds the exception from an internal zi value by passing it unchanged to the base
        /// constructor.
        /// </summary>
        internal SecureBlackboxSoapsignerException(sbx220w.zi e): base(e) 
        {
        }

    }
}
