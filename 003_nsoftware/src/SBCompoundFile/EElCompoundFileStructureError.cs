/*
 * Defines the exception type for compound-file structure failures. It adds no state or logic of
 * its own: every constructor forwards its arguments unchanged to the constructor of
 * EElCompoundFileError with the same shape. Because it is a separate subclass, a catch clause can
 * tell structure failures apart from other compound-file errors by type alone, such as the write
 * failures raised with EElCompoundFileWriteError. A handler for the shared base still catches
 * both.
 */
using System;
namespace SBCompoundFile {
    /// <summary>
    /// Any message building, code storage or formatting happens in the base class; this subclass
    /// only decides which base overload runs.
    /// </summary>
    public class EElCompoundFileStructureError : EElCompoundFileError {
        public EElCompoundFileStructureError(string AMessage) : base(AMessage) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
        }

        public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
        }

        /// <summary>
        /// The lower-level exception is handed to the base constructor together with the code and
        /// the message.
        /// </summary>
        public EElCompoundFileStructureError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
        }

        /// <summary>
        /// The boolean is passed through untouched, so what it changes in the resulting message
        /// depends only on the base constructor.
        /// </summary>
        public EElCompoundFileStructureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
        }

        /// <summary>
        /// The overloads from here on take a format string plus int or string arguments in fixed
        /// positions, so a caller picks the overload that matches the argument types it has.
        /// </summary>
        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
        }

        /// <summary>
        /// These overloads put a supplementary error code before the format string. They accept a
        /// smaller set of argument combinations than the overloads without it.
        /// </summary>
        public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
    }
}
