/*
 * Defines the WebDAV client exception, passing a message, an inner exception or an internal
 * SecureBlackboxException2 straight to the SecureBlackboxException base constructors.
 */
using System;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox
{
    [System.Serializable]
    public class SecureBlackboxWebDAVClientException : SecureBlackboxException
    {
        public SecureBlackboxWebDAVClientException() : base() { }
        public SecureBlackboxWebDAVClientException(string msg) : base(msg) { }
        public SecureBlackboxWebDAVClientException(string msg, Exception e) : base(msg, e) { }
        internal SecureBlackboxWebDAVClientException(SecureBlackboxException2 e) : base(e) { }
    }
}
