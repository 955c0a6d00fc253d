/*
 * Defines the exception type for KMIP errors as a thin subclass of ESecureBlackboxError. Every
 * constructor passes its arguments straight to the matching base constructor and does nothing
 * else. Error codes, supplementary codes, inner exceptions and message formatting therefore all
 * behave as in the base class.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Security;
using System.Net.Mail;
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBSharedResource;
using SBTypes;

using System.Runtime.CompilerServices;

namespace SBKMIPConstants
{
	/// <summary>
	/// Adds no state or behaviour. As a separate type, it lets handlers tell KMIP errors apart from
	/// other ESecureBlackboxError failures.
	/// </summary>
	public class EElKMIPError : ESecureBlackboxError
	{
		public EElKMIPError(string AMessage) : base(AMessage)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Both AErrorCode and ASupplErrorCode are forwarded; the base class decides how they are
		/// stored and shown.
		/// </summary>
		public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The inner exception is handed to the base constructor so the underlying cause stays
		/// attached to this error.
		/// </summary>
		public EElKMIPError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// AInsertErrorCodeToMessage is forwarded as is; whether the code is inserted into the
		/// message text is left to the base class.
		/// </summary>
		public EElKMIPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// The widest format overload, accepting up to four integer parameters for the message
		/// format.
		/// </summary>
		public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
