/*
 * Declares the error type raised for BackBlaze data storage failures, plus an empty Unit class
 * deriving from SBUtils.__Global. Each constructor of EElBackBlazeDataStorageError passes its
 * arguments unchanged to the matching EElDataStorageError constructor and adds no fields or logic
 * of its own, so handlers that catch EElDataStorageError also catch this type.
 */
using System;
using SBBaseClasses;

using SBUtils;
using SBDataStorage;
using SBStringList;
using SBCustomCertStorage;
using SBStrUtils;
using SBX509;
using SBSharedResource;
using SBMessages;

namespace SBBackBlazeDataStorage
{
    /// <summary>
    /// Has no members of its own; everything it offers is inherited from SBUtils.__Global.
    /// </summary>
    public class Unit : SBUtils.__Global
    { }


    /// <summary>
    /// Description of BackBlaze specific errors.
    /// </summary>
    public class EElBackBlazeDataStorageError : EElDataStorageError
    {
        /// <summary>
        /// The overloads below differ only in which codes, message or format and parameter types
        /// they accept; each hands them to the base constructor in the same order.
        /// </summary>
        public EElBackBlazeDataStorageError(string AMessage) : base(AMessage) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        /// <summary>
        /// ASupplErrorCode travels to the base alongside AErrorCode as a second code.
        /// </summary>
        public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// Passes InnerException to the base together with the code and message, so the underlying
        /// failure stays attached to this error.
        /// </summary>
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        /// <summary>
        /// AInsertErrorCodeToMessage is only forwarded; the base decides whether the code appears
        /// in the message text.
        /// </summary>
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        /// <summary>
        /// From here on AMessageFormat and the ParamN values go to the base unchanged, and the base
        /// combines them.
        /// </summary>
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// These overloads pair a supplementary code with the format string and its parameters.
        /// </summary>
        public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
}
