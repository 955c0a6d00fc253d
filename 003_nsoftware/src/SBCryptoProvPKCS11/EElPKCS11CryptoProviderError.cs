/*
 * Exception type whose constructors each pass their arguments unchanged to the matching
 * EElCryptoProviderError constructor, adding no state or logic of its own. Because it is a
 * distinct subclass, callers can catch it apart from other provider errors, while a catch of the
 * base type still receives it. The overloads differ only in which combination of message, error
 * code, supplementary code, inner exception and format parameters they accept.
 */
using System;
using SBConstants;
using SBCryptoProv;

namespace SBCryptoProvPKCS11
{
	public class EElPKCS11CryptoProviderError: EElCryptoProviderError
	{
		public EElPKCS11CryptoProviderError(string AMessage): base(AMessage)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage): base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The second int is a supplementary code kept apart from the primary code, and both reach
		/// the base in the same order.
		/// </summary>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// A bool third argument selects this overload, while a string third argument selects the
		/// format overload below instead.
		/// </summary>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format overloads hand the format string and its parameters to the base untouched. C#
		/// chooses among them by argument types, so (code, fmt, 5) resolves to the int overload
		/// below and (code, fmt, "x") resolves here.
		/// </summary>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1): base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1): base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// These overloads carry a second int, the supplementary code, before the format string.
		/// For example, (1, 2, fmt, "x") resolves here, while (1, fmt, "a", "b") resolves to the
		/// string-string overload above.
		/// </summary>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
