/*
 * Defines the error type for elliptic-curve math, derived from the library's base error. Every
 * constructor is a pass-through: its body is empty and it hands each argument, in the same order,
 * to the base overload with the same signature. Overloads cover a plain message, a primary code, a
 * supplementary code, an inner exception, an insert-code flag, and format strings with one to four
 * string or int arguments.
 */
using System;

namespace SBECMath
{
  /* #$REGION 'EElECMathError'*/

  public class EElECMathError : SBBaseClasses.ESecureBlackboxError 
  {
    /// <summary>
    /// No code supplied here; the base constructor decides the code value.
    /// </summary>
    public EElECMathError(string AMessage) : base(AMessage)
    {
    }

    public EElECMathError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Carries a supplementary code alongside the primary one, both passed through unchanged.
    /// </summary>
    public EElECMathError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Wraps a lower-level exception so the cause reaches the base together with the code and
    /// message.
    /// </summary>
    public EElECMathError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// The flag only reaches the base, which controls its effect on the message.
    /// </summary>
    public EElECMathError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// From here on the message is a format whose arguments are passed separately for the base to
    /// combine.
    /// </summary>
    public EElECMathError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElECMathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// The largest plain format overload takes four int arguments.
    /// </summary>
    public EElECMathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// Overloads with a supplementary code allow at most two format arguments.
    /// </summary>
    public EElECMathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECMathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElECMathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECMathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElECMathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
  }
  /* #$ENDREGION*/
}
