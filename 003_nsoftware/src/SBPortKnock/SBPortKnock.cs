/*
 * Collects the shared pieces of the port-knock support. These are a parse-error message constant
 * on __Global, an empty Unit class that inherits it, the EElPortKnockError exception type, and
 * TElPortKnockEntry, which holds a port and a protocol as two integers. None of these types has
 * behaviour beyond storing values or forwarding constructor arguments.
 */
using System;
using SBTypes;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBBaseClasses;

namespace SBPortKnock
{
    /// <summary>
	/// @exclude
	/// </summary>
    public class __Global
    {
        /// <summary>
        /// Denotes knock rule parsing error
        /// </summary>
        public const string SErrorParsingKnockRules = "Error occured when trying to parse the knock rule";
    }
    
    /// <summary>
	/// @exclude
	/// </summary>
	public class Unit : SBPortKnock.__Global
	{
	}

    /// <summary>
    /// Exception type for port-knock failures. Each constructor hands every argument, unchanged and
    /// in order, to ESecureBlackboxError, and the class adds no state.
    /// </summary>
    public class EElPortKnockError : ESecureBlackboxError 
    {
        /// <summary>
        /// Message-only form, with no error code attached.
        /// </summary>
        public EElPortKnockError(string AMessage) : base(AMessage) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

        /// <summary>
        /// ASupplErrorCode travels next to AErrorCode as a second number.
        /// </summary>
        public EElPortKnockError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

        /// <summary>
        /// Wraps a caught exception, so the original cause stays available through InnerException.
        /// </summary>
        public EElPortKnockError(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

        /// <summary>
        /// The format overloads differ only in how many string or integer parameters follow the
        /// format string. The compiler picks one by the argument types.
        /// </summary>
        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElPortKnockError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

        /// <summary>
        /// Same as the format overloads above, with ASupplErrorCode placed before the format
        /// string.
        /// </summary>
        public EElPortKnockError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElPortKnockError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElPortKnockError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPortKnockError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPortKnockError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }   

    /// <summary>
	/// @exclude
	/// </summary>
    public class TElPortKnockEntry
    {
        /// <summary>
        /// A plain Int32. Nothing in this class checks it against the valid port range, so any
        /// value, negative included, can be stored.
        /// </summary>
        protected internal Int32 Port;
        /// <summary>
        /// Also a bare Int32 with no enumeration or check behind it.
        /// </summary>
        protected internal Int32 Protocol;
    }
}
