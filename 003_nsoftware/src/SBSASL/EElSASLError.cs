/*
 * Declares EElSASLError, the exception type used by the SASL code. Every constructor passes its
 * arguments unchanged to ESecureBlackboxError, and the class adds no fields.
 */
using System;
using SBConstants;
using SBBaseClasses;

namespace SBSASL
{
    /// <summary>
    /// Exists so that SASL failures can be caught by type, apart from other ESecureBlackboxError
    /// errors.
    /// </summary>
    public class EElSASLError : ESecureBlackboxError 
    {
        /// <summary>
        /// Message only, with no numeric code.
        /// </summary>
        public EElSASLError(string AMessage) : base(AMessage) {}

        public EElSASLError(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

        /// <summary>
        /// Carries a supplementary code alongside the main one. Both are stored by the base, not
        /// here.
        /// </summary>
        public EElSASLError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

        /// <summary>
        /// Chains the causing exception as InnerException.
        /// </summary>
        public EElSASLError(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

        public EElSASLError(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

        /// <summary>
        /// These overloads take a message format and one to four parameters. The argument types
        /// select the overload, and the values reach the base in the same order.
        /// </summary>
        public EElSASLError(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElSASLError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

        /// <summary>
        /// Same format forms as above, with ASupplErrorCode inserted before the format string.
        /// </summary>
        public EElSASLError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElSASLError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElSASLError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElSASLError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElSASLError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }
}
