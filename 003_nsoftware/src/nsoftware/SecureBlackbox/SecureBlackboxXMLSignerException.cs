/*
 * Defines the exception type for XML signer errors, layered on SecureBlackboxException. Its public
 * constructors follow the usual empty, message and message-plus-inner-exception pattern, and all
 * of them defer to the base class.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
    #region XMLSignerException
    /// <include file='docs.xml' path='docs/class[@name="SecureBlackboxXMLSignerException"]/*'/>
    [Serializable]
    public class SecureBlackboxXMLSignerException : SecureBlackboxException {
                                    
        /// <include file='docs.xml' path='docs/cons[@name="SecureBlackboxXMLSignerException"]/*'/>
        public SecureBlackboxXMLSignerException() {}
        /// <include file='docs.xml' path='docs/cons[@name="SecureBlackboxXMLSignerException-1"]/*'/>
        public SecureBlackboxXMLSignerException(string msg) : base(msg) {}
        /// <include file='docs.xml' path='docs/cons[@name="SecureBlackboxXMLSignerException-2"]/*'/>
        public SecureBlackboxXMLSignerException(string msg, Exception e) : base(msg, e) { }

        /// <summary>
        /// The internal constructors can only be called from inside this assembly, and they hand an
        /// existing error object to the base class.
        /// </summary>
        internal SecureBlackboxXMLSignerException(SecureBlackboxErrorBase e) : base(e) { }

        internal SecureBlackboxXMLSignerException(SecureBlackboxException2 e) : base(e) { }
    }
    #endregion
}
