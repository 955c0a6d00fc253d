/*
 * Defines the exception type for JAdES errors as a subclass of EElJWCryptoError. Every constructor
 * forwards its arguments unchanged to the base constructor with the same signature. Message
 * building, formatting and error-code storage therefore all happen in the base class. The
 * overloads differ only in whether they take a supplementary code, an inner exception, a flag, or
 * one to four int or string format parameters. The other types in this document throw it with a
 * numeric code and a message.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBJWCrypto;

namespace SBJAdESCore
{
	/*
	* JAdES error exception.
	*/
	public class EElJAdESError : EElJWCryptoError
	{
		public EElJAdESError(string AMessage) : 
			base(AMessage)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}

		public EElJAdESError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is passed on as is; what it changes is decided by the base class.
		/// </summary>
		public EElJAdESError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// The timestamp container uses this overload with the format "Index out of bounds ({0})."
		/// and the offending index as Param1.
		/// </summary>
		public EElJAdESError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElJAdESError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// The supplementary code travels alongside the main code and is passed to the base
		/// unchanged.
		/// </summary>
		public EElJAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

    }
}
