/*
 * Defines an exception type for the Key Vault crypto provider layer. It derives from
 * EElCryptoProviderError and adds no fields or logic. Every constructor passes its arguments
 * unchanged to the base constructor with the same parameter list, so message building and
 * error-code storage happen entirely in the base class.
 */
using System;

using SBCryptoProv;

namespace SBCryptoProvKeyVault
{
	/// <summary>
	/// Handlers that catch EElCryptoProviderError also catch this type, while a handler for this
	/// type alone sees only errors raised as this Key Vault provider error.
	/// </summary>
	public class EElKeyVaultCryptoProviderError : EElCryptoProviderError {
		public EElKeyVaultCryptoProviderError(string AMessage) : base(AMessage)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Carries a supplementary code alongside the main error code; both integers reach the base
		/// exactly as given.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Keeps the causing exception as InnerException through the base constructor, so the
		/// original failure stays reachable after this error is thrown.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format overloads from here on differ only in the number and types of their
		/// parameters. Each one mirrors a base overload with the same signature, so a new
		/// combination needs a matching base constructor first.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// These overloads pair a supplementary code with format parameters and map one for one
		/// onto base overloads.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
