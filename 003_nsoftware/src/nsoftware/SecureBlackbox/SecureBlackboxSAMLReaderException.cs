/*
 * Defines the exception type for SAMLReader errors, a thin subclass of SecureBlackboxException
 * whose constructors pass their arguments straight to the base class.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox
{
    #region Exceptions

    /// <summary>
	/// The exceptions that is thrown when there is an error with SAMLReader.
	/// </summary>
	[Serializable] 
    public class SecureBlackboxSAMLReaderException : SecureBlackboxException 
    {
        #region Constructors and Methods

        public SecureBlackboxSAMLReaderException()
        {

        }

        public SecureBlackboxSAMLReaderException(String msg)
            : base(msg)
        {
        }

        public SecureBlackboxSAMLReaderException(String msg, Exception e)
            : base(msg, e)
        {
        }

        /// <summary>
        /// Lets code inside the assembly build this exception directly from an internal library
        /// error.
        /// </summary>
        internal SecureBlackboxSAMLReaderException(SecureBlackboxErrorBase e)
            : base(e)
        {
        }

        #endregion
	}

	#endregion
}
