/*
 * Defines the exception type for key-storage failures, such as the key-not-found case that the key
 * storage context throws with code 151553. It derives from ESecureBlackboxError, and the
 * certificate-storage error type in turn derives from it, so catching this type also catches
 * certificate-storage errors. Every constructor forwards its arguments unchanged to the base
 * constructor of the same shape and adds nothing else.
 */
using System;
using SBBaseClasses;
namespace SBUniversalKeyStorage
{
	/// <summary>
	/// Adds no fields or behaviour. It exists so that storage failures can be told apart from other
	/// errors raised through the same base type.
	/// </summary>
	public class EElUniversalKeyStorageError : ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form, with no error code argument passed on.
		/// </summary>
		public EElUniversalKeyStorageError(string AMessage) : base(AMessage)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{

		}
		/// <summary>
		/// Passes a supplementary code after the main code. The later overloads with
		/// ASupplErrorCode keep that order.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{

		}
		/// <summary>
		/// Keeps the causing exception as the inner exception, so callers can inspect what failed
		/// underneath.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{

		}
		/// <summary>
		/// The format overloads hand the format string and its string or int parameters to the base
		/// as given; nothing is formatted here.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{

		}
		/// <summary>
		/// Supplementary code combined with format parameters, forwarded in the same order.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
	}
}
