/*
 * Defines the exception type for OAuth2 errors. It adds no fields or behaviour of its own: every
 * constructor passes its arguments unchanged to the ESecureBlackboxError constructor with the same
 * parameter list. The overloads differ only in whether a supplementary error code is given and in
 * the int or string types of up to four format parameters. The compiler picks one from the
 * argument types at each throw site.
 */
using System;
using SBConstants;
using SBBaseClasses;

namespace SBOAuth2
{
	public class EElOAuth2Error : ESecureBlackboxError
	{
		public EElOAuth2Error(String AMessage) : base(AMessage) {}
		public EElOAuth2Error(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// The supplementary code comes second, so (1, 2, msg) binds here. By contrast, (1, msg, 2)
		/// binds to the overload with an int format parameter. Swapping argument order silently
		/// changes which base constructor runs.
		/// </summary>
		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// Passes the caught exception to the base as InnerException, so a wrapped failure can
		/// carry its cause.
		/// </summary>
		public EElOAuth2Error(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElOAuth2Error(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		/// <summary>
		/// Argument order selects between this overload and the next one: (code, fmt, "x", 5) binds
		/// here, while (code, fmt, 5, "x") binds to the int-then-string form.
		/// </summary>
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElOAuth2Error(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2Error(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
