/*
 * Holds shared OCSP constants and small helpers: server status codes, certificate status values,
 * responder ID kinds, raw byte identifier constants, and a block of error codes with matching
 * descriptions. The reason helpers convert between bit flag values and small integer indexes, and
 * ReadAsnInteger drops a leading zero byte from an integer buffer. Initialize passes the error
 * descriptions to SBErrors once, guarded by the shared Initialized flag.
 */
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBErrors;

namespace SBOCSPCommon
{
	public class __Global
	{
        /// <summary>
        /// Server response status values 0 through 6; GetOCSPServerErrorStr maps each to text and
        /// anything else to "unknown".
        /// </summary>
        public const short oseSuccessful = 0;
        public const short oseMalformedRequest = 1;
        public const short oseInternalError = 2;
        public const short oseTryLater = 3;
        public const short oseUnused1 = 4;
        public const short oseSigRequired = 5;
        public const short oseUnauthorized = 6;
        public const short csGood = 0;
        public const short csRevoked = 1;
        public const short csUnknown = 2;
        public const short ritName = 0;
        public const short ritKeyHash = 1;
        /// <summary>
        /// Stored as raw encoded bytes rather than dotted text.
        /// </summary>
        public static readonly TByteArrayConst SB_OCSP_OID_BASIC_RESPONSE = (TByteArrayConst)"\x2b\x06\x01\x05\x05\x07\x30\x01\x01";
        public static readonly TByteArrayConst SB_OCSP_OID_NONCE = (TByteArrayConst)"\x2b\x06\x01\x05\x05\x07\x30\x01\x02";
        public static readonly TByteArrayConst SB_OCSP_OID_OCSP_RESPONSE = (TByteArrayConst)"\x2b\x06\x01\x05\x05\x07\x30\x01\x04";
        public static readonly TByteArrayConst SB_OID_OCSP_RESPONSE = (TByteArrayConst)"\x2b\x06\x01\x05\x05\x07\x10\x02";

        public const int ERROR_FACILITY_OCSP = 0x13000;
        public const int ERROR_OCSP_PROTOCOL_ERROR_FLAG = 0x00000800;

        /// <summary>
        /// Each code ORs the facility, the protocol flag and a sequence number; for example
        /// NO_CERTIFICATES is 0x13000 | 0x800 | 1 = 0x13801, and WRONG_HTTP_REPLY is 0x1380A.
        /// </summary>
        public const int SB_OCSP_ERROR_NO_CERTIFICATES = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 1;
        public const int SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 2;
        public const int SB_OCSP_ERROR_WRONG_DATA = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 3;
        public const int SB_OCSP_ERROR_NO_EVENT_HANDLER = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 4;
        public const int SB_OCSP_ERROR_NO_PARAMETERS = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 5;
        public const int SB_OCSP_ERROR_NO_REPLY = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 6;
        public const int SB_OCSP_ERROR_WRONG_SIGNATURE = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 7;
        public const int SB_OCSP_ERROR_UNSUPPORTED_ALGORITHM = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 8;
        public const int SB_OCSP_ERROR_INVALID_RESPONSE = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 9;
        public const int SB_OCSP_ERROR_WRONG_HTTP_REPLY = ERROR_FACILITY_OCSP | ERROR_OCSP_PROTOCOL_ERROR_FLAG | 10;

        /// <summary>
        /// FIRST and LAST bound the contiguous range 0x13801 to 0x1380A handed to RegisterErrors,
        /// so a new code must move LAST and add a description.
        /// </summary>
        public const int SB_OCSP_ERROR_FIRST = SB_OCSP_ERROR_NO_CERTIFICATES;
        public const int SB_OCSP_ERROR_LAST = SB_OCSP_ERROR_WRONG_HTTP_REPLY;

        /// <summary>
        /// Ten entries in the same order as sequence numbers 1 through 10 above, so the entry at
        /// index i describes code FIRST + i.
        /// </summary>
        internal static readonly string[] ErrorDescriptions =
 { "No certificates", "No issuer certificates", "Invalid data", "No event handler", "No parameters", "No reply", "Invalid signature", "Unsupported algorithm", "Invalid response", "Invalid HTTP reply" };
        /// <summary>
        /// Set by Initialize before registration so later calls skip it.
        /// </summary>
        internal static bool Initialized = false;


        /// <summary>
        /// Maps a single reason bit to its index: 1 through 64 give 0 through 6 and 256 through
        /// 1024 give 8 through 10, so 32 gives 5. Values with several bits set, or with no listed
        /// bit, return 0.
        /// </summary>
        public static int ReasonFlagToEnum(int Value)
        {
            int result;
            switch (Value)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                    result = 1;
                    break;
                case 4:
                    result = 2;
                    break;
                case 8:
                    result = 3;
                    break;
                case 16:
                    result = 4;
                    break;
                case 32:
                    result = 5;
                    break;
                case 64:
                    result = 6;
                    break;
                case 128:
                    result = 0;
                    break;
                case 256:
                    result = 8;
                    break;
                case 512:
                    result = 9;
                    break;
                case 1024:
                    result = 10;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds a single reason bit from an index, the reverse of ReasonFlagToEnum for indexes 1
        /// to 6 and 8 to 10; for example 3 gives 8. Every other index, including 0 and 7, falls
        /// through to 1.
        /// </summary>
        public static int EnumToReasonFlag(int Value)
        {
            int result;
            switch (Value)
            {
                case 1:
                    result = 2;
                    break;
                case 2:
                    result = 4;
                    break;
                case 3:
                    result = 8;
                    break;
                case 4:
                    result = 16;
                    break;
                case 5:
                    result = 32;
                    break;
                case 6:
                    result = 64;
                    break;
                case 8:
                    result = 256;
                    break;
                case 9:
                    result = 512;
                    break;
                case 10:
                    result = 1024;
                    break;
                default:
                    result = 1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns a new buffer holding the integer bytes without one leading zero pad byte, so
        /// {0x00, 0x80} becomes {0x80}; a buffer whose first byte is nonzero is cloned unchanged.
        /// </summary>
        public static byte[] ReadAsnInteger(byte[] IntBuf)
        {
            byte[] result = null;
            int len = IntBuf != null ? IntBuf.Length : 0;
            // Only one zero byte is removed, so {0x00, 0x00, 0x05} becomes {0x00, 0x05}, and a
            // lone {0x00} leaves a zero-length result.
            if (len > 0 && IntBuf[0] == 0)
            {
                SBUtils.__Global.SetLength(ref result, len - 1);
                // With a length of 1 there is nothing after the zero byte, so the copy is skipped.
                if (len > 1)
                    SBBufferUtils.__Global.SBMove(IntBuf, 1, result, 0, result != null ? result.Length : 0);
            }
            else
                result = SBBufferUtils.__Global.CloneArray(IntBuf);
            return result;
        }

        /// <summary>
        /// Builds a combined flag set bit by bit, so several reasons can be set at once. Bits 128
        /// through 1024 pass through unchanged, and bit 1 is never copied to the result.
        /// </summary>
        public static int EnumToReasonFlags(int Value)
        {
            int result = 0;
            if ((Value & 1024) == 1024)
                result = result | 1024;
            if ((Value & 512) == 512)
                result = result | 512;
            if ((Value & 256) == 256)
                result = result | 256;
            if ((Value & 128) == 128)
                result = result | 128;
            // Bits 64 down to 2 come out in reverse order: 64 becomes 2, 32 becomes 4, down to 2
            // becoming 64. Input 0x41 (bits 64 and 1) therefore yields 2.
            if ((Value & 64) == 64)
                result = result | 2;
            if ((Value & 32) == 32)
                result = result | 4;
            if ((Value & 16) == 16)
                result = result | 8;
            if ((Value & 8) == 8)
                result = result | 16;
            if ((Value & 4) == 4)
                result = result | 32;
            if ((Value & 2) == 2)
                result = result | 64;
            return result;
        }

        public static string GetOCSPServerErrorStr(short Code)
        {
            string result;
            switch (Code)
            {
                case oseSuccessful:
                    result = "success";
                    break;
                case oseMalformedRequest:
                    result = "malformed request";
                    break;
                case oseInternalError:
                    result = "internal error";
                    break;
                case oseTryLater:
                    result = "try later";
                    break;
                case oseUnused1:
                    result = "unused";
                    break;
                case oseSigRequired:
                    result = "signature required";
                    break;
                case oseUnauthorized:
                    result = "unauthorized";
                    break;
                default:
                    result = "unknown";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Runs the one-time setup; calling it again does nothing.
        /// </summary>
        public static void Initialize()
        {
            if (!Initialized)
            {
                // The flag is set before InternalInitialize runs, so a call back into Initialize
                // during setup returns at once and does not register twice.
                Initialized = true;
                InternalInitialize();
            }
        }

        internal static void InternalInitialize()
        {
            RegisterErrors();
        }

        internal static void InternalFinalize()
        {
        }

        public static void RegisterErrors()
        {
            // Passes the ten descriptions together with the code range that they line up with in
            // order.
            SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_OCSP_ERROR_FIRST, SB_OCSP_ERROR_LAST);
        }

    }
}
