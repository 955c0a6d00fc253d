/*
 * Defines the exception type for compound-file write failures. Like EElCompoundFileStructureError
 * it holds no fields, and each constructor simply relays its arguments to the matching
 * EElCompoundFileError constructor. Its only effect is a distinct type, so code can catch write
 * failures separately, or catch them together with other compound-file errors through the base
 * class.
 */
using System;
namespace SBCompoundFile {
    /// <summary>
    /// No behaviour is added here; the error code, the supplementary code, the message text and any
    /// formatting are all handled by the base constructors.
    /// </summary>
    public class EElCompoundFileWriteError : EElCompoundFileError {
        public EElCompoundFileWriteError(string AMessage) : base(AMessage) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
        }

        public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
        }

        /// <summary>
        /// The causing exception is passed on to the base constructor together with the code and
        /// the message.
        /// </summary>
        public EElCompoundFileWriteError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
        }

        /// <summary>
        /// The flag is forwarded as is; its effect on the message is decided by the base
        /// constructor.
        /// </summary>
        public EElCompoundFileWriteError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
        }

        /// <summary>
        /// From here the overloads pair a format string with typed int or string parameters, so the
        /// caller chooses the one whose parameter types fit its values.
        /// </summary>
        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
        }

        /// <summary>
        /// A second, supplementary code precedes the format string in these overloads, which cover
        /// fewer parameter combinations than the single-code forms.
        /// </summary>
        public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
    }
}
