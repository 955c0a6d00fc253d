/*
 * Exception type for JAdES signer errors; the internal constructor passes a
 * Core.SecureBlackboxErrorBase to the base SecureBlackboxException constructor.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    [Serializable]
    public class SecureBlackboxJAdESSignerException : SecureBlackboxException
    {
        public SecureBlackboxJAdESSignerException():base() { }
        public SecureBlackboxJAdESSignerException(String msg):base(msg) { }        
        public SecureBlackboxJAdESSignerException(String msg, Exception e):base(msg, e) { }
        internal SecureBlackboxJAdESSignerException(Core.SecureBlackboxErrorBase e):base(e) { }    
    }
}
