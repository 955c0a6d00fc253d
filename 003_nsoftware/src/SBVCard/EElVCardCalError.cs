/*
 * Declares the exception type for vCard and vCalendar errors, a subclass of ESecureBlackboxError
 * that adds no fields or logic. Each constructor forwards its arguments unchanged to the matching
 * base constructor, so codes, supplementary codes, format strings, parameters and inner exceptions
 * are all handled there.
 */
namespace SBVCard
{
using System;

using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBLists;

/// <summary>
/// VCard and vCalendar format errors.
///</summary>
/// 
    public class EElVCardCalError : SBBaseClasses.ESecureBlackboxError
    {
        /// <summary>
        /// Message only; no error code is passed.
        /// </summary>
        public EElVCardCalError(string AMessage) : base(AMessage)
        {
        }

        /// <summary>
        /// Takes an error code plus ready-made message text.
        /// </summary>
        public EElVCardCalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// ASupplErrorCode is passed to the base class as a second number next to the main code.
        /// </summary>
        public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// InnerException keeps the underlying failure attached when this error wraps another
        /// exception.
        /// </summary>
        public EElVCardCalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// AInsertErrorCodeToMessage is handed to the base class, which decides whether the code
        /// appears in the text.
        /// </summary>
        public EElVCardCalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// From here on, AMessageFormat and its Param values are passed as separate arguments
        /// rather than as preformatted text. The overloads differ only in how many parameters they
        /// take and how strings and ints are mixed, up to four ints.
        /// </summary>
        public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// These overloads combine the supplementary code with a format string and one or two
        /// parameters.
        /// </summary>
        public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

    }
}
