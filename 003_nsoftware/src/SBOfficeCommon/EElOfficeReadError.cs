/*
 * Defines an exception type that derives from EElOfficeError and adds no state or behaviour of its
 * own. Each constructor passes its arguments unchanged to the matching base constructor. The
 * overloads mirror the base's combinations of error code, supplementary code, message or format
 * string, up to four string or int parameters, an inner exception, and a flag. A handler for
 * EElOfficeError therefore also catches this type, while a handler can name this type to catch
 * only these errors.
 */
using System;


namespace SBOfficeCommon
{
    public class EElOfficeReadError: EElOfficeError
    {
        public EElOfficeReadError(string AMessage) : base(AMessage)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// ASupplErrorCode is a second code carried next to AErrorCode; this class never reads
        /// either code itself.
        /// </summary>
        public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// This is the only overload that keeps an inner exception, so a caught lower-level error
        /// can be attached as the cause.
        /// </summary>
        public EElOfficeReadError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// The bool goes to the base as it is; whether the code ends up in the message text is
        /// decided there.
        /// </summary>
        public EElOfficeReadError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The Param overloads hand the format string and its values to the base separately; any
        /// joining into final message text happens in the base constructor.
        /// </summary>
        public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// These overloads pair the supplementary code with a format string and one or two int or
        /// string values.
        /// </summary>
        public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

    }

}
