/*
 * Defines an exception type for hash-set errors that derives from ESecureBlackboxError. It adds no
 * fields or behaviour of its own. Each constructor passes its arguments unchanged to the base
 * constructor with the same parameter list, so the error code, message and message composition all
 * follow the base class. This lets callers raise and catch hash-set errors as their own type while
 * keeping the base's error-code model.
 */
using System;

namespace SBDictionary
{
	#region EElHashSetError

	public class EElHashSetError : SBBaseClasses.ESecureBlackboxError
	{
        /// <summary>
        /// The message-only form supplies no error code, so any code the exception carries comes
        /// from the base's defaults.
        /// </summary>
        public EElHashSetError(String AMessage) : base(AMessage) {}
        public EElHashSetError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
        /// <summary>
        /// ASupplErrorCode is passed to the base as a second code next to AErrorCode, not merged
        /// into it.
        /// </summary>
        public EElHashSetError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
        /// <summary>
        /// Keeps the wrapped exception as the inner exception through the base, so the original
        /// failure stays reachable from this error.
        /// </summary>
        public EElHashSetError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
        /// <summary>
        /// AInsertErrorCodeToMessage is passed through as given, and the base decides whether
        /// AErrorCode is added to the message text.
        /// </summary>
        public EElHashSetError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
        /// <summary>
        /// In this and the next overloads, the format string and up to four string or integer
        /// parameters go to the base in the order given, and the base builds the final message from
        /// them.
        /// </summary>
        public EElHashSetError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElHashSetError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
        /// <summary>
        /// The remaining overloads combine a supplementary code with a format string and one or two
        /// parameters, in the same pass-through way.
        /// </summary>
        public EElHashSetError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElHashSetError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElHashSetError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElHashSetError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElHashSetError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }
	#endregion

}
