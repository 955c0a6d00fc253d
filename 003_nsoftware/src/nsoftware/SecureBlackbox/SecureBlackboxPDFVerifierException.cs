using Core;

using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	///   Thrown by the PDF verifier in case of an error.
	/// </summary>
	[Serializable]
	public class SecureBlackboxPDFVerifierException : SecureBlackboxException
	{

		///  <summary>Creates an instance of SecureBlackboxPDFVerifierException.</summary>
		public SecureBlackboxPDFVerifierException()
			 : base()
		{
		}

		///  <summary>Creates an instance of SecureBlackboxPDFVerifierException.</summary>
		///  <param name="msg">A message describing the error.</param>
		public SecureBlackboxPDFVerifierException(string msg)
			 : base(msg)
		{	
		}

		///  <summary>Creates an instance of SecureBlackboxPDFVerifierException.</summary>
		///  <param name="msg">A message describing the error.</param>
		///  <param name="e">Another exception that may have triggered this one</param>
		public SecureBlackboxPDFVerifierException(string msg, Exception e)
			 : base(msg, e)
		{	
		}


		/// <summary>
		/// Wraps an internal error object so the verifier can raise its own errors as this public
		/// exception type.
		/// </summary>
		internal SecureBlackboxPDFVerifierException(SecureBlackboxErrorBase e) : base(e)
		{}
	}
}
