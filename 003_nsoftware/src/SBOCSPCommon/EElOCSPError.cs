/*
 * Defines the exception type shared by OCSP code. Each constructor is a direct pass-through to the
 * ESecureBlackboxError constructor with an identical parameter list, adding no state of its own.
 * Callers choose an overload by supplying an error code, optionally a supplementary code, a
 * message or format string, and up to four int or string parameters. C# overload resolution binds
 * the call by the order and types of those arguments.
 */
using System;
using SBConstants;
using SBBaseClasses;

namespace SBOCSPCommon
{
	public class EElOCSPError : ESecureBlackboxError
	{
		public EElOCSPError(String AMessage) : base(AMessage) {}
		public EElOCSPError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// With two leading ints and a string, the second int is taken as the supplementary code. A
		/// call (code, msg, n) binds to the overload taking an int format parameter instead.
		/// </summary>
		public EElOCSPError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// The inner exception goes straight to the base, so a lower-level failure can be wrapped
		/// without losing it.
		/// </summary>
		public EElOCSPError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElOCSPError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		/// <summary>
		/// String-then-int binds here. Int-then-string binds to the next overload, so the format
		/// parameters must be passed in this order.
		/// </summary>
		public EElOCSPError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElOCSPError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		/// <summary>
		/// These overloads combine a supplementary code with formatted parameters, keeping both
		/// error codes ahead of the format string.
		/// </summary>
		public EElOCSPError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElOCSPError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElOCSPError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOCSPError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOCSPError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
