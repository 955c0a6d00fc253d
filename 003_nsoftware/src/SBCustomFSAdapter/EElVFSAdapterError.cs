/*
 * Defines the error type for this namespace, whose constructors pass every argument unchanged to
 * the matching ESecureBlackboxError constructor and add no state or behaviour of their own. Unit,
 * at the end, derives from the namespace's __Global class and adds nothing but an empty
 * constructor.
 */
using System;

namespace SBCustomFSAdapter
{
    public class EElVFSAdapterError : SBBaseClasses.ESecureBlackboxError
    {
        /// <summary>
        /// Creates an instance of the class with specified error message.
        /// </summary>
        /// <param name="AMessage">The error message.</param>
        public EElVFSAdapterError(string AMessage) : base(AMessage)
        {
        }

        /// <summary>
        /// Creates an instance of the class with specified error code and error message.
        /// </summary>
        /// <param name="AErrorCode">The error code.</param>
        /// <param name="AMessage">The error message.</param>
        public EElVFSAdapterError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Creates an instance of the class with specified error code, supplemental error code and error message.
        /// </summary>
        /// <param name="AErrorCode">The error code.</param>
        /// <param name="ASupplErrorCode">The supplemental error code.</param>
        /// <param name="AMessage">The error message.</param>
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Hands the inner exception to the base along with the code and message.
        /// </summary>
        public EElVFSAdapterError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// The flag is passed to the base as it is; this class does not read it.
        /// </summary>
        public EElVFSAdapterError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// This and the next overloads differ only in how many parameters follow the format text
        /// and whether each is a string or an int, so the compiler picks one by argument types:
        /// (code, fmt, 5) binds to the int form below, (code, fmt, "x") to this one. A call such as
        /// (code, 7, "text") has an int second argument and binds to the supplemental-code
        /// constructor instead.
        /// </summary>
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Three-parameter forms; the first parameter is a string or an int, the rest are ints.
        /// </summary>
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// Same shapes as above with a supplemental code placed between the error code and the
        /// format text.
        /// </summary>
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Inherits everything from __Global and declares no members of its own.
    /// </summary>
    public class Unit : SBCustomFSAdapter.__Global
    {
        public Unit()
        {
        }
    }
}
