/*
 * Declares the exception type that the Win32 crypto provider code throws, plus an empty class for
 * the unit. Every constructor of the exception passes its arguments unchanged to the matching
 * EElCryptoProviderError constructor, so codes, message formatting and inner exceptions behave
 * exactly as in that base type. The subclass only lets callers tell this provider's failures
 * apart. The overloads differ only in their arguments: a bare message, a code with a message, a
 * code with a supplementary code, or a format string with one to four string or integer
 * parameters.
 */
namespace SBCryptoProvWin32
{
using System;
using SBConstants;
using SBMath;
using SBUtils;
using SBCryptoProv;
using SBBlockCipher;
using SBStreamCipher;
using SBRSA;
using SBWinCrypt;
using SBASN1Tree;
using SBASN1;

/// <summary>
/// Because this derives from EElCryptoProviderError, a handler for the base type also catches it; a
/// handler meant only for this provider must come before the base-type handler.
/// </summary>
public class EElWin32CryptoProviderError : EElCryptoProviderError
{
  // Constructors
  public EElWin32CryptoProviderError(string AMessage) : base(AMessage)
  {
  } // EElWin32CryptoProviderError.Create

  public EElWin32CryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
  {
  } // EElWin32CryptoProviderError.CreateCode

  /// <summary>
  /// ASupplErrorCode holds a second code next to AErrorCode, for example a platform error value
  /// that goes with the library's own code.
  /// </summary>
  public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
  {
  } // EElWin32CryptoProviderError.CreateCode2

  public EElWin32CryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
  {
  } // EElWin32CryptoProviderError.CreateCode3

  /// <summary>
  /// AInsertErrorCodeToMessage is only forwarded; whether the code shows up in the text is decided
  /// by the base constructor.
  /// </summary>
  public EElWin32CryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
  {
  } // EElWin32CryptoProviderError.CreateCodeDsp

  /// <summary>
  /// From here on, the format overloads pass AMessageFormat and its parameters to the base type,
  /// which fills placeholders such as {0}.
  /// </summary>
  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmtInt

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt2

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt2Int

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt2Ints

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt2Strs

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt3

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt3Ints

  public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmt4Ints

  public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmtSuppl1

  /// <summary>
  /// TElWin32CryptoContext uses this overload when CryptDuplicateKey fails: it passes the value
  /// from Marshal.GetLastWin32Error both as ASupplErrorCode and as the {0} parameter.
  /// </summary>
  public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmtSuppl1Int

  public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmtSuppl2Ints

  public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmtSuppl2IntStr

  public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
  {
  } // EElWin32CryptoProviderError.CreateCodeDspFmtSuppl2Strs
} // EElWin32CryptoProviderError

/// <summary>
/// Unit adds nothing to __Global; its constructor only runs the base constructor.
/// </summary>
public class Unit : __Global
{
  public Unit()
  {
  } // Unit.Create
} // Unit

} // namespace SBCryptoProvWin32
