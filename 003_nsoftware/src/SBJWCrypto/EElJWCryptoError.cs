/*
 * Defines an exception type for the SBJWCrypto namespace that adds no state or behaviour of its
 * own. Every constructor hands its arguments, in the same order, to the base constructor with the
 * same parameter list. Callers can catch this type to single out these errors, or catch the base
 * type to handle them together with other errors of that family.
 */
using System;

namespace SBJWCrypto
{
	/// <summary>
	/// Because the class derives from ESecureBlackboxError, any handler written for that base type
	/// also receives these errors.
	/// </summary>
	public class EElJWCryptoError : SBBaseClasses.ESecureBlackboxError
	{
    	/// <summary>
    	/// Message-only form: no error code is passed, so whatever the base sets in that case
    	/// applies.
    	/// </summary>
    	public EElJWCryptoError(string AMessage) : base(AMessage) {}
    	public EElJWCryptoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
    	public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
    	/// <summary>
    	/// This is the only overload that takes an inner exception, so wrapping a caught failure
    	/// must go through it and must also supply an error code.
    	/// </summary>
    	public EElJWCryptoError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
    	public EElJWCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
    	/// <summary>
    	/// From here the overloads differ only in the number and types of the values after the
    	/// message format; each value reaches the base unchanged.
    	/// </summary>
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
    	public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
    	/// <summary>
    	/// These overloads follow the same pattern, with a supplementary code placed between the
    	/// error code and the format.
    	/// </summary>
    	public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
    	public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
    	public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    	public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    	public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
