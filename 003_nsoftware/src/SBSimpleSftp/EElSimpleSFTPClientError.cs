/*
 * Exception type for errors raised by the simple SFTP client. It derives from
 * EElSocketClientError, so code catching socket client errors also receives it. It declares only
 * constructors, and each one forwards its arguments unchanged to the base constructor with the
 * same parameter list.
 */
using System;
using SBSharedResource;
using SBSSHClient;
using SBSSHCommon;
using SBUtils;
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
	/// <summary>Signals an error on the Sftp client side.</summary>
	public class EElSimpleSFTPClientError : EElSocketClientError
	{
		/// <summary>
		/// Message only; no error code is given.
		/// </summary>
		public EElSimpleSFTPClientError(string AMessage) : base(AMessage)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Carries a main error code plus a supplementary code before the message.
		/// </summary>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode,
			ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Wraps the causing exception as the inner exception.
		/// </summary>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode,
			AMessage, InnerException)
		{
		}

		/// <summary>
		/// Whether the code is inserted into the message is left to the base class; the flag is
		/// only passed through.
		/// </summary>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here the overloads differ only by the count and the string or int types of the
		/// parameters after the format, and the compiler chooses among them by the arguments'
		/// static types.
		/// </summary>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Format overloads that also take a supplementary code before the format.
		/// </summary>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
