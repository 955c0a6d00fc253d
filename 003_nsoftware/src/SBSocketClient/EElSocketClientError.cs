/*
 * Base exception for the socket client module, deriving from ESecureBlackboxError. Both SFTP
 * exception types shown derive from it, so a single catch of this type covers them. It declares
 * only constructors, each passing its arguments straight to the ESecureBlackboxError constructor
 * with the matching parameter list.
 */
using System;
using SBUtils;
using SBTypes;
using SBConstants;
using SBStringList;
using SBBaseClasses;
using SBStrUtils;
using SBBufferUtils;
using SBX509;
using SBSocket;

namespace SBSocketClient
{
	/// <summary>Signals an error in SBSocket client module</summary>
	public class EElSocketClientError : ESecureBlackboxError
	{
		/// <summary>
		/// Message only, without an error code.
		/// </summary>
		public EElSocketClientError(string AMessage) : base(AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Main error code followed by a supplementary code and the message.
		/// </summary>
		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode,
			ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Keeps the causing exception as the inner exception.
		/// </summary>
		public EElSocketClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode,
			AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is forwarded unchanged; the base class decides what it does to the message.
		/// </summary>
		public EElSocketClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Overloads from here vary only in the count and the string or int types of the parameters
		/// after the format; overload resolution uses the arguments' static types.
		/// </summary>
		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Format overloads that put a supplementary code before the format.
		/// </summary>
		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
