/*
 * Defines a license-error exception that adds no state or logic of its own. Each constructor hands
 * its arguments, unchanged and in the same order, to the EElNonCatchableError constructor with the
 * matching parameter list. The type itself is all that sets these errors apart. A catch clause on
 * EElLicenseError takes only these errors, while one on EElNonCatchableError takes them as well.
 */
using System;

namespace SBBaseClasses
{
    public class EElLicenseError : EElNonCatchableError
    {
        /// <summary>
        /// This is the message-only form. No error code is passed, so the code is whatever the base
        /// constructor sets for this case.
        /// </summary>
        public EElLicenseError(string AMessage) : base(AMessage)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// ASupplErrorCode is a second code carried beside AErrorCode. Every overload that takes it
        /// keeps it directly after AErrorCode.
        /// </summary>
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// InnerException is passed to the base constructor as given.
        /// </summary>
        public EElLicenseError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// From here on, the overloads take a message format followed by one to four string or int
        /// values. Each order of string and int arguments has its own overload, so a call binds by
        /// that exact order. For example, (code, format, "x", 5) picks the string-then-int form.
        /// </summary>
        public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// These overloads combine the supplementary code with format values, again forwarded by
        /// position only.
        /// </summary>
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

    }

}
