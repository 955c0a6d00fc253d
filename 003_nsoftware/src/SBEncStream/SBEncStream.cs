/*
 * Declares two exception types for chunked encrypting and decrypting streams, both derived from
 * ESecureBlackboxError, each with the same nineteen constructors. Every constructor has an empty
 * body and hands its arguments to the base constructor of the same shape, in the same order, so
 * all message building and code storage happens in the base class. Having two types lets callers
 * catch encryption and decryption failures separately while still catching both as
 * ESecureBlackboxError.
 */
using System;
using SBBaseClasses;
namespace SBEncStream
{
	/// <summary>
	/// Raised for the encrypting side; it adds no fields or members of its own, so it differs from
	/// the base type only as a distinct type for catch clauses.
	/// </summary>
	public class EElChunkedEncryptingStreamError : ESecureBlackboxError
	{
		/// <summary>
		/// The only overload without an error code argument; just the message reaches the base
		/// constructor.
		/// </summary>
		public EElChunkedEncryptingStreamError(string AMessage) : base(AMessage)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Both integers come before the message here, the second being the supplementary code,
		/// which keeps this signature apart from the overload that takes an int after the message.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Passes the causing exception on to the base constructor's InnerException parameter along
		/// with the code and message.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// Overload resolution picks this one only for a bool third argument, e.g. (5, "text",
		/// true) binds here, while (5, "text", "x") binds to the string Param1 overload below.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here on the message argument is a format followed by one to four parameters of
		/// fixed types, and the type at each position decides the overload a call binds to, e.g.
		/// (5, "fmt", 7) binds to the int Param1 version below rather than this one.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Longest parameter list: four int parameters after the message format.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// These overloads take a supplementary code as a second int before the message format; (7,
		/// 3, "fmt", 9) binds to the (int, int, string, int) overload, not to the one taking (int,
		/// string, int, int), because the string sits in a different position.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Decrypting counterpart with the same nineteen signatures forwarding to the same base
	/// overloads, so code that raises one type can raise the other with identical arguments.
	/// </summary>
	public class EElChunkedDecryptingStreamError : ESecureBlackboxError
	{
		public EElChunkedDecryptingStreamError(string AMessage) : base(AMessage)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
