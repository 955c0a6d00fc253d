/*
 * Defines the numeric error codes, failure-info values and OID byte constants used for time-stamp
 * protocol handling, along with description strings for the error codes. Initialize registers the
 * two description tables with SBErrors once, guarded by the Initialized flag. RegisterErrors
 * passes each table together with the first and last code of its range.
 */
namespace SBTSPCommon {
	public class __Global {
		public const int ERROR_FACILITY_TSP = 81920;
		/// <summary>
		/// Protocol-side codes are the facility plus this flag plus an index: 81920 + 2048 + 1 =
		/// 83969 for the first and 83976 for the eighth.
		/// </summary>
		public const int ERROR_TSP_PROTOCOL_ERROR_FLAG = 2048;
		public const int SB_TSP_ERROR_ABORTED = 83969;
		public const int SB_TSP_ERROR_NO_REPLY = 83970;
		public const int SB_TSP_ERROR_NO_PARAMETERS = 83971;
		public const int SB_TSP_ERROR_NO_CERTIFICATES = 83972;
		public const int SB_TSP_ERROR_WRONG_DATA = 83973;
		public const int SB_TSP_ERROR_WRONG_IMPRINT = 83974;
		public const int SB_TSP_ERROR_WRONG_NONCE = 83975;
		public const int SB_TSP_ERROR_UNEXPECTED_CERTIFICATES = 83976;
		public const int SB_TSPROTO_ERROR_FIRST = 83969;
		public const int SB_TSPROTO_ERROR_LAST = 83976;
		/// <summary>
		/// General codes are the facility plus 1 to 5, giving 81921 to 81925.
		/// </summary>
		public const int SB_TSP_ERROR_UNRECOGNIZED_FORMAT = 81921;
		public const int SB_TSP_ERROR_DATA_TOO_LONG = 81922;
		public const int SB_TSP_ERROR_UNSUPPORTED_REPLY = 81923;
		public const int SB_TSP_ERROR_GENERAL_ERROR = 81924;
		public const int SB_TSP_ERROR_REQUEST_REJECTED = 81925;
		public const int SB_TSP_ERROR_FIRST = 81921;
		public const int SB_TSP_ERROR_LAST = 81925;
		public const short tfiBadAlg = 0;
		public const short tfiBadRequest = 2;
		public const short tfiBadDataFormat = 5;
		public const short tfiTimeNotAvailable = 14;
		public const short tfiUnacceptedPolicy = 15;
		public const short tfiUnacceptedExtension = 16;
		public const short tfiAddInfoNotAvailable = 17;
		public const short tfiSystemFailure = 25;
		public static readonly SBConstants.TByteArrayConst SB_TSP_OID_AUTHENTICODE_TIMESTAMP = new byte[9] {43, 6, 1, 4, 1,
		                                         130, 55, 2, 1};
		public static readonly SBConstants.TByteArrayConst SB_TSP_OID_PKCS7_DATA = new byte[11] {42, 134, 72, 134, 247,
		                                         13, 1, 9, 16, 1, 4};
		/// <summary>
		/// The strings follow the order of codes 81921 to 81925, one string for each code in the
		/// range passed in RegisterErrors.
		/// </summary>
		internal static readonly string[] ErrorDescriptions = new string[5] {
			"Unrecognized format",
			"Invalid too long data",
			"Unsupported reply",
			"General error",
			"Rejected request"
		};
		/// <summary>
		/// Eight strings, one for each code from 83969 to 83976, in that order.
		/// </summary>
		internal static readonly string[] ProtoErrorDescriptions =
			new string[8] {
				"Operation aborted",
				"No reply from server",
				"No parameters",
				"No certificates",
				"Invalid response data",
				"Wrong message imprint",
				"Wrong nonce from server",
				"Unexpected certificates"
			};
		internal static bool Initialized = false;
		public static void Initialize() {
			if (!Initialized) {
				// The flag is set before registering, so any later call to Initialize does
				// nothing; RegisterErrors itself has no such guard.
				Initialized = true;
				InternalInitialize();
			}
		}
		public static void RegisterErrors() {
			SBErrors.__Global.RegisterErrors((string[])ErrorDescriptions,
				 81921, 81925);
			SBErrors.__Global.RegisterErrors(
				 (string[])ProtoErrorDescriptions, 83969, 83976);
		}
		internal static void InternalInitialize() {
			RegisterErrors();
		}
		/// <summary>
		/// Registration leaves nothing to undo here.
		/// </summary>
		internal static void InternalFinalize() { }
	}
}
