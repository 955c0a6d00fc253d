/*
 * Defines the exception raised when OCSP data cannot be parsed, as a subclass of
 * ESecureBlackboxError. Each constructor hands its arguments unchanged to the base constructor
 * with the same parameter list, so the error code, the optional supplementary code, the message or
 * message format with up to four string or integer parameters, an inner exception, and the flag
 * for putting the code into the message are all stored and formatted by the base class.
 */
using System;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBASN1;
using SBPublicKeyCrypto;

namespace SBOCSPCommon 
{
    /// <summary>
    /// Adds no fields or behavior of its own, so a catch block can tell OCSP parse failures apart
    /// from other ESecureBlackboxError errors by type alone.
    /// </summary>
    public class EElOCSPParseError: SBBaseClasses.ESecureBlackboxError
    {
        public EElOCSPParseError(string AMessage) : base(AMessage)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Keeps the exception that caused the parse failure, so the original error stays reachable
        /// through the inner exception.
        /// </summary>
        public EElOCSPParseError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// AInsertErrorCodeToMessage is forwarded as is; the base class decides how the code is put
        /// into the text.
        /// </summary>
        public EElOCSPParseError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// In the format overloads, the base class merges the Param values into AMessageFormat, so
        /// the placeholders in the format must match the number and order of the parameters given.
        /// </summary>
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// Overloads that take ASupplErrorCode carry a second code next to AErrorCode, combined
        /// with the same format and parameter forms as above.
        /// </summary>
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

}
