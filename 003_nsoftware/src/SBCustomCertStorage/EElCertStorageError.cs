/*
 * Exception type for certificate storage errors. Every constructor passes its arguments unchanged
 * to the matching ESecureBlackboxError constructor and adds no fields or logic of its own. The
 * overloads differ only in which codes, message and parameters they carry, so the compiler picks
 * one by the argument types given. How codes, format strings and parameters are turned into the
 * final message is left to the base class.
 */
using System;
using SBBaseClasses;

namespace SBCustomCertStorage
{
	public class EElCertStorageError : ESecureBlackboxError
	{
		/// <summary>
		/// This is the message-only form, with no error code argument passed.
		/// </summary>
		public EElCertStorageError(string AMessage) : 
			base(AMessage)
		{
		}
		
		/// <summary>
		/// Pairs a numeric error code with a fixed message.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Carries ASupplErrorCode as a second code alongside the main error code.
		/// </summary>
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Passes the causing exception through so it can stay attached to this error.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is handed to the base class, which decides whether the code is put into the
		/// message text.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// From here on the message is a format string followed by one to four string or int
		/// parameters, given in the order the format expects.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1,
			string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1,	int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These are the same format-and-parameter forms as above, with ASupplErrorCode added after
		/// the main error code.
		/// </summary>
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
		base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}			
	}
}
