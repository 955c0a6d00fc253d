/*
 * Declares the FTPS error exception, which adds no state or behaviour of its own: each constructor
 * forwards its arguments unchanged to the matching ESecureBlackboxError constructor. The overloads
 * let callers pass an error code, an optional supplementary code, a plain message or a format
 * string with up to four int or string parameters, and an inner exception. Catching this type also
 * catches its subclasses, such as EElFTPSUnacceptedReplyError.
 */
using System;
using SBUtils;
using Core;

namespace SBSimpleFTPS
{
public class EElFTPSError : SBBaseClasses.ESecureBlackboxError {

    /// <summary>
    /// Message-only form; the error code passed to the base is 0.
    /// </summary>
    public EElFTPSError(string AMessage)
        : base(0, AMessage) {
    }

    public EElFTPSError(int AErrorCode, string AMessage)
        : base(AErrorCode, AMessage) {
    }

    /// <summary>
    /// The supplementary code is passed to the base type alongside the main code.
    /// </summary>
    public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessage)
        : base(AErrorCode, ASupplErrorCode, AMessage) {
    }

    public EElFTPSError(int AErrorCode, string AMessage, Exception InnerException)
        : base(AErrorCode, AMessage, InnerException) {
    }

    public EElFTPSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
        : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
    }

    /// <summary>
    /// From here on the message is a format string; the base fills it with the given parameters,
    /// and the parameter types select which base overload runs.
    /// </summary>
    public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }
    public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
    }
    /// <summary>
    /// Overloads that take a supplementary code accept at most two format parameters, fewer than
    /// the four allowed without one.
    /// </summary>
    public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
}
}
