/*
 * Declares EElPOP3Error, the exception type of the POP3 client, plus an empty Unit class that only
 * inherits SBPOP3Client.__Global. Every constructor forwards its arguments, in order and
 * unchanged, to ESecureBlackboxError.
 */
using System;
using SBConstants;
using SBBaseClasses;

namespace SBPOP3Client
{
    /// <summary>
    /// Adds no fields or behaviour of its own. Its value is the distinct type, which lets callers
    /// catch POP3 failures apart from other ESecureBlackboxError errors.
    /// </summary>
    public class EElPOP3Error : ESecureBlackboxError 
    {
        public EElPOP3Error(string AMessage) : base(AMessage) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

        /// <summary>
        /// ASupplErrorCode is a second code carried next to AErrorCode. Both go to the base
        /// constructor as they are.
        /// </summary>
        public EElPOP3Error(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

        /// <summary>
        /// Keeps the caught exception as InnerException, so the underlying failure stays reachable
        /// from this one.
        /// </summary>
        public EElPOP3Error(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

        /// <summary>
        /// The flag is passed through untouched; this class does not act on it.
        /// </summary>
        public EElPOP3Error(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

        /// <summary>
        /// From here on, the overloads take a format string plus one to four string or integer
        /// parameters. The parameter types pick the overload at compile time, and the values reach
        /// the base in the same order.
        /// </summary>
        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElPOP3Error(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

        /// <summary>
        /// These overloads add ASupplErrorCode ahead of the format string and otherwise match the
        /// ones above.
        /// </summary>
        public EElPOP3Error(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElPOP3Error(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElPOP3Error(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPOP3Error(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPOP3Error(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }


	/// <summary>
	/// @exclude
	/// </summary>
	public class Unit : SBPOP3Client.__Global
	{
	}
}
