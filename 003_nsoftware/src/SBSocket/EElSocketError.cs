/*
 * Declares the socket exception type, which derives from ESecureBlackboxError and adds no state or
 * behavior of its own. Each constructor passes its arguments unchanged to the base constructor
 * with the same parameter list. Because of this derivation, the catch blocks for
 * ESecureBlackboxError in SocketIoThread also catch these errors and report their ErrorCode.
 */
using System;

namespace SBSocket
{
	using SBBaseClasses;

	/// <summary>
	/// Base exception type for socket wrapper.
	/// </summary>
	public class EElSocketError : ESecureBlackboxError
	{
		public EElSocketError(string AMessage) : base(AMessage)
		{ }

		public EElSocketError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{ }

		public EElSocketError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{ }

		public EElSocketError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{ }

		/// <summary>
		/// The compiler picks an overload from the argument types. A bool third argument binds
		/// here, a string binds to the next overload and an int to the one after it.
		/// </summary>
		public EElSocketError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{ }

		/// <summary>
		/// The four-argument forms differ only in the order of their types. For example, (1, "fmt",
		/// "p", 2) binds here and (1, "fmt", 2, "p") binds to the next overload.
		/// </summary>
		public EElSocketError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }

		public EElSocketError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{ }

		/// <summary>
		/// A leading pair of ints selects the forms that take a supplementary code. For example,
		/// (1, 2, "fmt", "p") binds here rather than to any form that begins with a code and a
		/// format.
		/// </summary>
		public EElSocketError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }

		public EElSocketError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }

		public EElSocketError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElSocketError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElSocketError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }
	}
}
