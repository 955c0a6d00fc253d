/*
 * Exception type for the symmetric cryptography module; each constructor passes its arguments
 * unchanged to the ESecureBlackboxError constructor with the same parameter list and adds no state
 * or logic.
 */
using System;


namespace SBSymmetricCrypto {
  public class EElSymmetricCryptoError : SBBaseClasses.ESecureBlackboxError {
    /// <summary>
    /// Message-only form; no error code is passed.
    /// </summary>
    public EElSymmetricCryptoError(string AMessage)  : base(AMessage)
    {
    } // !Create
    
    /// <summary>
    /// Adds a numeric error code alongside the message.
    /// </summary>
    public EElSymmetricCryptoError(int AErrorCode, string AMessage)  : base(AErrorCode, AMessage)
    {
    } // !Create
    
    /// <summary>
    /// Carries a second, supplementary error code next to the main one.
    /// </summary>
    public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage)  : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    } // !Create
    
    /// <summary>
    /// Keeps the causing exception as the inner exception so its details travel with this error.
    /// </summary>
    public EElSymmetricCryptoError(int AErrorCode, string AMessage, System.Exception InnerException)  : base(AErrorCode, AMessage, InnerException)
    {
    } // !Create
    
    /// <summary>
    /// The flag is forwarded as is; how the message uses the code is decided by the base
    /// constructor.
    /// </summary>
    public EElSymmetricCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)  : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    } // !Create
    
    /// <summary>
    /// The format-string overloads differ only in whether each parameter is a string or an int, so
    /// the compiler picks one from the argument types.
    /// </summary>
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1)  : base(AErrorCode, AMessageFormat, Param1)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1)  : base(AErrorCode, AMessageFormat, Param1)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)  : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)  : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)  : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    } // !Create
    
    /// <summary>
    /// Combines the supplementary code with a format string and its parameters.
    /// </summary>
    public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
    
    public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    } // !Create
  } // EElSymmetricCryptoError
} // namespace SBSymmetricCrypto
