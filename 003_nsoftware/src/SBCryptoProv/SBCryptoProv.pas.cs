/*
 * Declares the exceptions raised by the cryptographic provider code. EElCryptoProviderManagerError
 * derives from EElCryptoProviderError, which derives from ESecureBlackboxError, so a handler for
 * the provider error also receives manager errors. Every constructor only forwards its arguments
 * to the base constructor of the same shape and adds no state or logic. The overloads differ in
 * whether they take an error code, a supplementary code, an inner exception, a message flag, or up
 * to four string or integer parameters after a message format.
 */
using System;
using SBConstants;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBTypes;
using SBMath;
using SBStrUtils;
using SBStringList;
using SBX509Ext;
using SBBufferUtils;
using SBRDN;

namespace SBCryptoProv
{
/// <summary>
/// Manager-specific error. It derives from EElCryptoProviderError, so catch blocks for the general
/// provider error also catch it.
/// </summary>
public class EElCryptoProviderManagerError : SBCryptoProv.EElCryptoProviderError
{
    /// <summary>
    /// Message-only form; no error code is passed to the base.
    /// </summary>
    public EElCryptoProviderManagerError(string AMessage) : base(AMessage)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }
    
    /// <summary>
    /// Takes a supplementary code beside the main code, and both go unchanged to the base.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    /// <summary>
    /// Hands the underlying exception to the base constructor as the inner exception.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    /// <summary>
    /// The flag is passed on, and its effect on the message is left to the base class.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    /// <summary>
    /// From here on, the overloads take a message format followed by one to four typed parameters.
    /// Each mix of string and integer needs its own overload because the parameters are typed
    /// rather than an object array.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    /// <summary>
    /// The widest integer form, with four integer parameters after the format.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    /// <summary>
    /// The same format overloads again, with a supplementary code ahead of the format.
    /// </summary>
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
}
public class Unit : __Global
{
    public Unit()
    {
    }
}
/// <summary>
/// General provider error derived from ESecureBlackboxError. Its overloads mirror the manager
/// error's one for one, so each manager constructor has a matching base to call.
/// </summary>
public class EElCryptoProviderError : SBBaseClasses.ESecureBlackboxError
{
    /// <summary>
    /// Each constructor below forwards to the ESecureBlackboxError constructor with the same
    /// parameters.
    /// </summary>
    public EElCryptoProviderError(string AMessage) : base(AMessage)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    /// <summary>
    /// Keeps the causing exception as the inner exception.
    /// </summary>
    public EElCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    /// <summary>
    /// The format and its parameters are passed on as they are; any formatting happens in the base
    /// class.
    /// </summary>
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    /// <summary>
    /// The supplementary code sits between the main code and the format, as in the manager error's
    /// matching overload.
    /// </summary>
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    /// <summary>
    /// Two string parameters after a supplementary code; this is the last overload in the set.
    /// </summary>
    public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
}
}
