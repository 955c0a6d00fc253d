/*
 * Declares a designer type editor for the message verifier, which adds no members of its own, and
 * an exception type for OAuth client errors.
 */
namespace nsoftware.SecureBlackbox
{
    using System;
    using System.Runtime.InteropServices;
    using Core;

    [ComVisible(false)]
    public class AboutMessageVerifierTypeEditor : TypeEditorBase
    {
        public AboutMessageVerifierTypeEditor()
        {
        }
    }

    /// <summary>
    /// Each constructor forwards its message, inner exception or error object to
    /// SecureBlackboxException.
    /// </summary>
    [Serializable]
    public class SecureBlackboxOAuthClientException : SecureBlackboxException
    {
        public SecureBlackboxOAuthClientException()
        {
        }

        public SecureBlackboxOAuthClientException(string msg) : base(msg)
        {
        }

        public SecureBlackboxOAuthClientException(string msg, Exception e) : base(msg, e)
        {
        }

        internal SecureBlackboxOAuthClientException(SecureBlackboxErrorBase e) : base(e)
        {
        }
    }
}
