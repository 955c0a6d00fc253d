/*
 * Defines the ECIES error type, a subclass of the library's base error. Each constructor forwards
 * its arguments unchanged to the matching base constructor and adds no logic. The overloads differ
 * by whether they take a primary code, a supplementary code, an inner exception, an insert-code
 * flag, or a format string with one to four string or int arguments. Code in this namespace can
 * pair the format overloads with the message constants in __Global, for example
 * SUnsupportedEncAlgorithm with an int argument.
 */
using System;
using SBUtils;


using SBECCommon;
using SBASN1;
using SBRSAKeyUtil;
using SBAlgorithmicMath;
using SBECFieldMath;
using SBECMath;
using SBBlockCipher;
using SBHMAC;
using SBHashFunction;
using SBMathUtils;
using SBRNG;
using SBConstants;
using SBBlobUtils;
using SBASN1Tree;

namespace SBECIESCrypto
{
  /* #$REGION 'EElECIESCryptoError'*/

  public class EElECIESCryptoError : SBBaseClasses.ESecureBlackboxError 
  {
    /// <summary>
    /// Message-only form: no error code is passed, so the code is whatever the base constructor
    /// assigns.
    /// </summary>
    public EElECIESCryptoError(string AMessage) : base(AMessage)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// ASupplErrorCode is a second code carried beside AErrorCode and is handed to the base as
    /// given.
    /// </summary>
    public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Use when wrapping a lower-level failure; the cause goes to the base with the code and
    /// message.
    /// </summary>
    public EElECIESCryptoError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// The flag goes to the base untouched, and the base decides how it changes the message text.
    /// </summary>
    public EElECIESCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// Format and arguments travel separately, so a caller passes e.g. SUnsupportedHashAlgorithm
    /// plus the algorithm number rather than a prebuilt string.
    /// </summary>
    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// Widest plain format form: four int arguments.
    /// </summary>
    public EElECIESCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// Forms with a supplementary code take at most two format arguments.
    /// </summary>
    public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECIESCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
  }
  /* #$ENDREGION*/
}
