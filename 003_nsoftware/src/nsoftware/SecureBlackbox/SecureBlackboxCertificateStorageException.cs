/*
 * Declares the exception type that CertificateStorage's methods, pinned-object properties and
 * state properties throw when the core raises an error. It derives from SecureBlackboxException.
 */
using nsoftware.SecureBlackbox;
using System;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

using System.Security.Permissions;
using System.Security;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// The base exception for SecureBlackbox CertificateStorage.
    /// </summary>
    [Serializable]
    public class SecureBlackboxCertificateStorageException : SecureBlackboxException
	{
		public SecureBlackboxCertificateStorageException() : base() {}
		
        public SecureBlackboxCertificateStorageException(string msg) : base(msg) {}
		
        public SecureBlackboxCertificateStorageException(string msg, Exception e) : base(msg, e) {}
		
        /// <summary>
        /// This wrapper is internal, so only library code can build one from a
        /// Core.SecureBlackboxErrorBase, as CertificateStorage does in its catch blocks.
        /// </summary>
        internal SecureBlackboxCertificateStorageException(Core.SecureBlackboxErrorBase e) : base(e) {}
	} 
}
