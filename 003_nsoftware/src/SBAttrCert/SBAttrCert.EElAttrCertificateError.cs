/*
 * Exception type raised for malformed or incomplete attribute certificate data. Every constructor
 * passes its arguments unchanged to the ESecureBlackboxError constructor with the same parameter
 * shape and adds no state or behavior. The overloads differ only in whether they take an error
 * code, a supplementary code, and either a plain message or a format string with one to four
 * string or integer parameters. Choosing an overload therefore only chooses which base constructor
 * builds the message.
 */
using System;

using SBBaseClasses;

namespace SBAttrCert
{
	public class EElAttrCertificateError : ESecureBlackboxError
	{
		public EElAttrCertificateError(string AMessage) : base(AMessage)
		{
		}
		
		
		/// <summary>
		/// The attribute certificate loaders and savers in this document throw only through this
		/// form. They pair 37377 with the wrong-format message, 37378 with the
		/// missing-mandatory-field message and 37379 with the wrong-field-value message.
		/// </summary>
		public EElAttrCertificateError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		
		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		
		public EElAttrCertificateError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		

		public EElAttrCertificateError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The format overloads leave building the message text to the base constructor, which
		/// receives AMessageFormat and the parameters in the same order.
		/// </summary>
		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}


		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}


		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}


		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}


		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		
		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		
		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
	
	
		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}


		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}


		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
