/*
 * Defines the exception type raised for certificate-storage failures, such as the not-found and
 * not-a-certificate cases that the certificate storage context throws with codes 152065 and
 * 152066. Because it derives from the key-storage error type, a handler that catches key-storage
 * errors also catches these. Each constructor passes its arguments unchanged to the base
 * constructor with the same parameter list and adds no state or logic of its own, so any message
 * formatting happens in the base classes.
 */
using System;
using SBUniversalKeyStorage;
namespace SBUniversalCertStorage
{
	/// <summary>
	/// Adds no fields. Its only role is to be a distinct type that callers can catch apart from
	/// general key-storage errors, while it still matches handlers for the base type.
	/// </summary>
	public class EElUniversalCertStorageError : EElUniversalKeyStorageError
	{
		/// <summary>
		/// Message-only form, with no error code argument passed on.
		/// </summary>
		public EElUniversalCertStorageError(string AMessage) : base(AMessage)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{

		}
		/// <summary>
		/// Carries a supplementary code next to the main one and passes both codes to the base in
		/// this order. The later overloads that take ASupplErrorCode follow the same pattern.
		/// </summary>
		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{

		}
		/// <summary>
		/// Wraps a lower-level exception so the original cause travels with the storage error as
		/// its inner exception.
		/// </summary>
		public EElUniversalCertStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{

		}
		/// <summary>
		/// From here on, the overloads take a format string plus string or int parameters. The
		/// values reach the base unformatted and in the order given.
		/// </summary>
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{

		}
		/// <summary>
		/// Combines the supplementary code with a format string and parameters. As above, nothing
		/// is formatted in this class.
		/// </summary>
		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
	}
}
