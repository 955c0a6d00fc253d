/*
 * Exception type for timeouts in the simple SFTP module. It derives from EElSocketClientError, so
 * a handler catching that type or ESecureBlackboxError also catches it. It adds no state: each
 * constructor hands its arguments, in the same order, to the matching base constructor.
 */
using System;

using SBSharedResource;
using SBUtils;
using SBSSHCommon;
using SBTypes;
using SBStrUtils;
using SBConstants;
using SBStringList;
using SBBaseClasses;
using SBBufferUtils;
using SBX509;
using SBSocket;
using SBSocketClient;

namespace SBSimpleSftp
{
	/// <summary>Signals a timeout issue.</summary>
	public class EElSFTPTimeout : EElSocketClientError
	{
		/// <summary>
		/// Message only, with no error code.
		/// </summary>
		public EElSFTPTimeout(string AMessage) : base(AMessage)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Takes a main error code and a separate supplementary code ahead of the message.
		/// </summary>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode,
			AMessage)
		{
		}

		/// <summary>
		/// Keeps the causing exception as the inner exception.
		/// </summary>
		public EElSFTPTimeout(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage,
			InnerException)
		{
		}

		/// <summary>
		/// The flag is passed on unchanged; its effect on the message is decided by the base class.
		/// </summary>
		public EElSFTPTimeout(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The overloads from here differ only in how many string or int parameters follow the
		/// message format. C# picks one by the static types of the arguments, so an int passed
		/// where a string was meant selects a different overload.
		/// </summary>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// The same set of format overloads, with a supplementary code placed ahead of the format.
		/// </summary>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
