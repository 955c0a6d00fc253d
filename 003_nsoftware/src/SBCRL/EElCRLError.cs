/*
 * Defines the exception type raised for CRL failures, derived from ESecureBlackboxError so
 * handlers that catch the base type also receive it. Every constructor only forwards its
 * arguments, in the same order, to the base constructor with the matching parameter list. None of
 * them adds state or logic, so message building and code storage happen entirely in the base
 * class.
 */
using System;
using SBASN1Tree;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBASN1;
using SBRDN;
using SBCustomCertStorage;
using SBEncoding;
using SBBaseClasses;

namespace SBCRL
{
    /// <summary>
    /// Adds no fields of its own; catch this type to tell CRL errors apart from other
    /// ESecureBlackboxError failures.
    /// </summary>
    public class EElCRLError : SBBaseClasses.ESecureBlackboxError
    {
        /// <summary>
        /// Message-only form: no error code is supplied, which leaves that value to the base
        /// constructor.
        /// </summary>
        public EElCRLError(string AMessage) : base(AMessage)
        {
            
        }
        
        public EElCRLError(int AErrorCode, string AMessage): base(AErrorCode, AMessage)
        {
            
        }
        
        /// <summary>
        /// ASupplErrorCode carries a second, supplementary code alongside AErrorCode, and both are
        /// passed on unchanged.
        /// </summary>
        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage)
        {
            
        }
        
        /// <summary>
        /// Hands the causing exception to the base constructor along with the code and message.
        /// </summary>
        public EElCRLError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// The bool is forwarded as given, and the base constructor acts on it for the message
        /// text.
        /// </summary>
        public EElCRLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        /// <summary>
        /// From here on, overloads pair a format string with one to four string or int parameters,
        /// and a call must match one signature's types and order exactly. For example, (code, fmt,
        /// "x", 5) selects the string-then-int form, while (code, fmt, 5, "x") selects the
        /// int-then-string one.
        /// </summary>
        public EElCRLError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        /// <summary>
        /// These overloads combine the supplementary code with a format string and its parameters.
        /// </summary>
        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
// namespace SBCRL
