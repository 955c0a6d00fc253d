/*
 * Exception that PGPKeyring methods throw for core errors. The internal constructor wraps a
 * Core.SecureBlackboxErrorBase, and the public ones pass a message and inner exception to
 * SecureBlackboxException.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
[Serializable()]
public class SecureBlackboxPGPKeyringException : SecureBlackboxException{

    public SecureBlackboxPGPKeyringException()
        : base() { }

    public SecureBlackboxPGPKeyringException(string msg) : base(msg) { }
    public SecureBlackboxPGPKeyringException(string msg, System.Exception e) : base(msg, e) { }
    
    internal SecureBlackboxPGPKeyringException(Core.SecureBlackboxErrorBase e) : base(e) { }

}

}
