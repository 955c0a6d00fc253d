/*
 * Defines the exception type for the Box data storage code. Every constructor passes its
 * arguments, in the same order, to the matching constructor of EElDataStorageError. It adds no
 * fields or behaviour of its own. Because it derives from the general data storage error, callers
 * can catch Box storage failures on their own or together with other storage errors.
 */
using System;
using SBDataStorage;
using SBSharedResource;

namespace SBBoxDataStorage
{
    /// <summary>
    /// In this document it is thrown by TElBoxComments with code 129043, when there is no owning
    /// file, and 129069, when a server response has no entries array.
    /// </summary>
    public class EElBoxDataStorageError : SBDataStorage.EElDataStorageError
    {
        public EElBoxDataStorageError(string AMessage) : base(AMessage)
        {
        }

        /// <summary>
        /// AErrorCode is the numeric code the error carries, such as 129043 or 129069 in this
        /// document.
        /// </summary>
        public EElBoxDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// ASupplErrorCode is a second code carried alongside AErrorCode, and both reach the base
        /// unchanged.
        /// </summary>
        public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
            AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// The causing exception goes to the base constructor together with the code and message.
        /// </summary>
        public EElBoxDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(
            AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// The flag is forwarded as it is, and the base class decides whether the code appears in
        /// the message text.
        /// </summary>
        public EElBoxDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
            AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The overloads with Param values pass a format string plus one to four string or integer
        /// values, and the base class merges them into the message.
        /// </summary>
        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(
            AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(
            AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
            AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
            AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
            AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2,
            int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2,
            int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
            int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// These overloads match the ones above but take the supplementary code right after
        /// AErrorCode.
        /// </summary>
        public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
            int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
            string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
            string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
