/*
 * Defines the exception type for failures in the OAuth2 redirect receiver. It has no state or
 * logic beyond its base: each constructor forwards its arguments as they are to the
 * ESecureBlackboxError constructor with the matching signature. The overload set mirrors the
 * general OAuth2 error type, so the same argument list works with either class. Which constructor
 * runs depends only on the static types and order of the arguments.
 */
using System;
using SBConstants;
using SBBaseClasses;

namespace SBOAuth2
{
	public class EElOAuth2RedirectReceiverError : ESecureBlackboxError
	{
		public EElOAuth2RedirectReceiverError(String AMessage) : base(AMessage) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// Error code first, then the supplementary code, then the message. A call such as (5, 7,
		/// text) lands here rather than on the formatted overloads.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// The extra bool is handed to the base unchanged. With two ints and a string the call goes
		/// elsewhere, so only a literal or typed bool reaches this form.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		/// <summary>
		/// Both format parameters are strings. A call passing one int and one string binds to the
		/// mixed overloads above instead.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		/// <summary>
		/// This is the widest unsupplemented form, taking four int format parameters. Anything with
		/// a string among them must use a shorter overload.
		/// </summary>
		public EElOAuth2RedirectReceiverError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElOAuth2RedirectReceiverError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
