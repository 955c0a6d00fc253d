/*
 * Declares an exception class and an empty Unit class. The exception has no fields or logic of its
 * own. Each constructor hands its arguments unchanged to the ESecureBlackboxError constructor with
 * the same parameter list, so a handler can catch this type by itself or as its base type.
 */
using System;

using SBConstants;

namespace SBPunycode {
/* Errors */
public class EElPunycodeError : SBBaseClasses.ESecureBlackboxError {
    /// <summary>
    /// The only form without an error code; every other overload takes AErrorCode first.
    /// </summary>
    public EElPunycodeError(string AMessage) : base(AMessage) {  }
    public EElPunycodeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {  }
    /// <summary>
    /// ASupplErrorCode is a second code carried beside AErrorCode, and both reach the base without
    /// any checks here.
    /// </summary>
    public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {  }
    /// <summary>
    /// Passes InnerException on to the base, so the failure that led to this error stays attached
    /// to it.
    /// </summary>
    public EElPunycodeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {  }
    public EElPunycodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
    /// <summary>
    /// From this overload on, the message is a format string with typed parameters. They are
    /// forwarded exactly as given, and this class does no formatting itself.
    /// </summary>
    public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
    /// <summary>
    /// These overloads combine the supplementary code with a format string and its parameters,
    /// still only delegating.
    /// </summary>
    public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
}


/// <summary>
/// An empty class that derives from __Global and declares no members.
/// </summary>
public class Unit : __Global {}

}
