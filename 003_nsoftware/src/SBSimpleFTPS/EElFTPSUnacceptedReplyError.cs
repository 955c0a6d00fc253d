/*
 * Declares a more specific FTPS error for replies that were not accepted. It derives from
 * EElFTPSError, so handlers for the general FTPS error catch it too, while handlers that catch
 * this type see only this case. It has no state of its own: every constructor mirrors an
 * EElFTPSError overload and passes its arguments straight through. The code, supplementary code,
 * message or format parameters and inner exception therefore all end up in the shared base.
 */
using System;
using SBUtils;
using Core;

namespace SBSimpleFTPS
{
public class EElFTPSUnacceptedReplyError : EElFTPSError {

    /// <summary>
    /// Reaches the base's message-only constructor, which sets the error code to 0.
    /// </summary>
    public EElFTPSUnacceptedReplyError(string AMessage)
        : base(AMessage) {
    }

    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessage)
        : base(AErrorCode, AMessage) {
    }

    public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessage)
        : base(AErrorCode, ASupplErrorCode, AMessage) {
    }

    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessage, Exception InnerException)
        : base(AErrorCode, AMessage, InnerException) {
    }

    /// <summary>
    /// The flag is passed through to the base, which decides whether the code is inserted into the
    /// message text.
    /// </summary>
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
        : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
    }

    /// <summary>
    /// Format-string overloads: the parameter types pick the matching EElFTPSError overload, which
    /// in turn reaches the same-shaped base constructor.
    /// </summary>
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
    }
    /// <summary>
    /// As in the parent type, overloads with a supplementary code stop at two format parameters.
    /// </summary>
    public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
}
}
