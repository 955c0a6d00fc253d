/*
 * Declares two exception types derived from EElCryptoProviderError that add no fields, properties
 * or logic of their own. Each constructor passes its arguments unchanged to the base constructor
 * with the same parameter list, so message formatting and error-code storage happen entirely in
 * the base class. The two types differ from the base only by their type, which lets a catch clause
 * single them out while reading the same codes and message. Both expose the same overload set, so
 * a throw site can switch between them, or to the base type, without changing its arguments.
 */
using System;
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBASN1;

namespace SBCryptoProv
{
/// <summary>
/// Has no state of its own; catching this type instead of EElCryptoProviderError separates this
/// failure from other provider errors.
/// </summary>
public class EElCryptoKeyError : SBCryptoProv.EElCryptoProviderError
{
	/// <summary>
	/// Message-only overload: no error code argument is given, so the exception carries only what
	/// the base constructor sets from the text.
	/// </summary>
	public EElCryptoKeyError(string AMessage) : base(AMessage)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}

	/// <summary>
	/// ASupplErrorCode is a second code passed alongside AErrorCode; the Apple provider's
	/// ReportOSError fills the same slot on its own error type with the operating-system error
	/// code.
	/// </summary>
	public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	/// <summary>
	/// Use this overload when wrapping another exception, so the cause reaches the base as
	/// InnerException instead of being dropped.
	/// </summary>
	public EElCryptoKeyError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}

	/// <summary>
	/// The flag is only forwarded; whether the code ends up in the message text is decided by the
	/// base constructor.
	/// </summary>
	public EElCryptoKeyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <summary>
	/// Format overloads take a template plus string or int parameters in fixed positions, and the
	/// parameter types pick the overload: (code, fmt, "name", 5) binds to the string,int variant,
	/// while (code, fmt, 5, "name") binds to int,string.
	/// </summary>
	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <summary>
	/// Four int parameters is the largest format argument list offered; a message needing more
	/// values, or other types, must be built before calling the message-only overloads.
	/// </summary>
	public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <summary>
	/// These overloads combine a supplementary code with a format template and one or two
	/// parameters, mirroring the Apple error type's overloads.
	/// </summary>
	public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Same constructor set as EElCryptoKeyError, forwarded the same way; it exists as a separate type
/// so handlers can catch this failure apart from other provider errors.
/// </summary>
public class EElCryptoProviderInvalidSignatureError : SBCryptoProv.EElCryptoProviderError
{
	public EElCryptoProviderInvalidSignatureError(string AMessage) : base(AMessage)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	/// <summary>
	/// Passing the causing exception here keeps the lower-level failure available to whoever
	/// catches this error.
	/// </summary>
	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}
}
