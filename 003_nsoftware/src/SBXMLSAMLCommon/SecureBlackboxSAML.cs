using System;
using SBStrUtils;
using SBUtils;
using SBHashFunction;
using SBX509;
using SBXMLCore;

namespace SBXMLSAMLCommon
{

	#region Unit SBXMLSAMLCommon


#if SB_SAML_DUPLICATE_ENUMS // the four enums are built from SecureBlackbox.XMLSAMLCommon.Types.cs and SBXMLSAMLCommon.cs
	#region Types and Consts

	public enum TSBSAMLAccessLevel { salDomain, salExactURL };

	public enum TSBSAMLBindingMode { sbmIncomingRequest, sbmOutgoingResponse, sbmOutgoingRequest, sbmIncomingResponse };

	#endregion


	#region Types and Consts

	public enum TSBSAMLRequestProcessingResult { srprUnknown, srprSuccess, srprSAMLMessage, srprLoginForm, srprResource, srprSAMLError, srprTransportError };

	#endregion

	#region Types and Consts

	public enum TSBSAMLSignatureValidationPolicy { svpAuto, svpRequire, svpValidate, svpIgnore };

	#endregion

#endif
	public class __Global
	{
		public const TSBSAMLAccessLevel salDomain = TSBSAMLAccessLevel.salDomain;
		public const TSBSAMLAccessLevel salExactURL = TSBSAMLAccessLevel.salExactURL;
		public const TSBSAMLBindingMode sbmIncomingRequest = TSBSAMLBindingMode.sbmIncomingRequest, sbmOutgoingResponse = TSBSAMLBindingMode.sbmOutgoingResponse, sbmOutgoingRequest = TSBSAMLBindingMode.sbmOutgoingRequest, sbmIncomingResponse = TSBSAMLBindingMode.sbmIncomingResponse;
		/// <summary>
		/// Aliases for the enum members so callers can use them without the type prefix; keep them
		/// in step with the enums above.
		/// </summary>
		public const TSBSAMLRequestProcessingResult srprUnknown = TSBSAMLRequestProcessingResult.srprUnknown, srprSuccess = TSBSAMLRequestProcessingResult.srprSuccess, srprSAMLMessage = TSBSAMLRequestProcessingResult.srprSAMLMessage, srprLoginForm = TSBSAMLRequestProcessingResult.srprLoginForm, srprResource = TSBSAMLRequestProcessingResult.srprResource, srprSAMLError = TSBSAMLRequestProcessingResult.srprSAMLError, srprTransportError = TSBSAMLRequestProcessingResult.srprTransportError;
		public const TSBSAMLSignatureValidationPolicy svpAuto = TSBSAMLSignatureValidationPolicy.svpAuto, svpRequire = TSBSAMLSignatureValidationPolicy.svpRequire, svpValidate = TSBSAMLSignatureValidationPolicy.svpValidate, svpIgnore = TSBSAMLSignatureValidationPolicy.svpIgnore;
		public const string SFailedToDownloadMetadata = "Failed to download metadata: ", SWrongEntityID = "Wrong entityID attribute: ", SWrongKeyDescriptor = "Metadata: wrong KeyDescriptor element", SMetadataIncomplete = "Metadata is incomplete", SMetadataExpired = "Matadata expired", SMetadataMultipleDescriptorsAvailable = "Multiple descriptors are stored in metadata file. " + "Please assign OnChooseMetadataIDPDescriptor event handler to choose the one to use.", SDecryptionError = "Failed to decrypt encrypted XML element", SFeatureNotAvailable = "The feature is not available on this platform", SOnSAMLCredentialsChallengeRequired = "OnSAMLCredentialsChallenge event handler is required", SCredentialsURLNotSet = "TargetURL parameter of OnSAMLCredentialsChallenge event handler should be set to IDP URL that accepts login credentials";

		public static string XMLDocToStr(TElXMLDOMDocument Doc)
		{
			string result;
			// Returns only the root element's markup, so anything outside it, such as an XML
			// declaration, is not included. Doc and its DocumentElement must not be null.
			result = Doc.DocumentElement.OuterXML;
			return result;
		}

		public const int scpWebSSO = 1, scpECP = 2;

		public const int scsStart = 1, scsSAMLRequestRecv = 2, scsSAMLRequestSent = 3, scsIdentRecv = 4, scsIdentSent = 5, scsResponseRecv = 6, scsResponseSent = 7;

		public static byte[] CalculateSourceID(string Input)
		{
			byte[] result;
			byte[] I, O;
			I = SBStrUtils.__Global.StrToUTF8(Input);
			// A null Input is hashed as zero bytes. The UTF-8 buffer is released right after
			// hashing, and only the digest is returned.
			O = TElHashFunction.Hash(28929, I, 0, I != null ? ((System.Array)I).Length : 0);
			SBUtils.__Global.ReleaseArray(ref I);
			result = O;
			return result;
		}


		public const string SUnsupportedFunction = "Unsupported";

		public static void SetCertificate(ref TElX509Certificate Target, TElX509Certificate Cert)
		{
			// Any certificate held in Target is released first. Target must not be the same object
			// as Cert, or the source would be freed before it is cloned.
			if (Target != null)
			{
                object _target = Target;
                SBUtils.__Global.FreeAndNil(ref _target);
                Target = (TElX509Certificate)_target;
			}
			// Target receives its own clone, never Cert itself, so the caller keeps ownership of
			// Cert. A dead or null Cert leaves Target null.
			if (SBUtils.__Global.IsAlive(Cert))
			{
				Target = new TElX509Certificate();
				Cert.Clone(Target, true);
			}
			else
				Target = null;
		}

		public static string ComposeEndpointURL(string SiteUrl, string ServiceUrl)
		{
			string result;
			// An absolute ServiceUrl, or an empty or null SiteUrl, makes ServiceUrl the result as
			// given, so that result may be null.
			if ((SBStrUtils.__Global.StringStartsWith(ServiceUrl, "http://") || SBStrUtils.__Global.StringStartsWith(ServiceUrl, "https://")) || ((SiteUrl != null ? SiteUrl.Length : 0) == 0))
				result = ServiceUrl;
			else
			{
				result = SiteUrl;
				bool SiteUrlEndsWithSep;
				SiteUrlEndsWithSep = SBStrUtils.__Global.StringEndsWith(result, new string('/', 1));
				bool ServiceUrlStartsWithSep;
				ServiceUrlStartsWithSep = SBStrUtils.__Global.StringStartsWith(ServiceUrl, new string('/', 1));
				// Exactly one separator ends up between the two parts: "a/" + "/b" becomes "a/b",
				// and "a" + "b" becomes "a/b". An empty ServiceUrl leaves SiteUrl unchanged, with
				// no trailing slash added.
				if (SiteUrlEndsWithSep && ServiceUrlStartsWithSep)
					result = SBStrUtils.__Global.StringSubstring(result, 0, (result != null ? result.Length : 0) - 1) + ServiceUrl;
				else if (!SiteUrlEndsWithSep && !ServiceUrlStartsWithSep && ((ServiceUrl != null ? ServiceUrl.Length : 0) > 0))
					result = result + "/" + ServiceUrl;
				else
					result = result + ServiceUrl;
			}

			return result;
		}

		public static string ExtractLocalPartFromURL(string Url)
		{
			string result;
			result = Url;
			// Only absolute http or https addresses are parsed; anything else, including a
			// relative path, is returned unchanged.
			if (SBStrUtils.__Global.StringStartsWith(Url, "http://") || SBStrUtils.__Global.StringStartsWith(Url, "https://"))
			{
				string _Proto, _User, _Password, _Host, _Search, _Hash, _Path;
				ushort _Port;
				_Proto = "";
				_User = "";
				_Password = "";
				_Host = "";
				_Search = "";
				_Hash = "";
				_Path = "";
				_Port = 0;
				SBStrUtils.__Global.ParseURL(Url, false, ref _Proto, ref _User, ref _Password, ref _Host, ref _Port, ref _Search, ref _Hash, ref _Path);
				// The part returned is the one ParseURL yields in _Search, not _Path. When it is
				// empty the result is "/", so an absolute address never yields an empty local
				// part.
				if ((_Search != null ? _Search.Length : 0) > 0)
					result = _Search;
				else
					result = new string('/', 1);
			}

			return result;
		}

		public static bool EndpointURLsEqual(string URLA, string URLB)
		{
			bool result;
			// Exact string match short-circuits before parsing, so identical inputs compare equal
			// even if ParseURL would not handle them.
			if (SBStrUtils.__Global.StringEquals(URLA, URLB))
			{
				result = true;
				return result;
			}
			string _ProtocolA, _UserA, _PasswordA, _HostA, _SearchA, _HashA, _PathA;
			ushort _PortA;
			_ProtocolA = "";
			_UserA = "";
			_PasswordA = "";
			_HostA = "";
			_SearchA = "";
			_HashA = "";
			_PathA = "";
			_PortA = 0;
			string _ProtocolB, _UserB, _PasswordB, _HostB, _SearchB, _HashB, _PathB;
			ushort _PortB;
			_ProtocolB = "";
			_UserB = "";
			_PasswordB = "";
			_HostB = "";
			_SearchB = "";
			_HashB = "";
			_PathB = "";
			_PortB = 0;
			SBStrUtils.__Global.ParseURL(URLA, false, ref _ProtocolA, ref _UserA, ref _PasswordA, ref _HostA, ref _PortA, ref _SearchA, ref _HashA, ref _PathA);
			SBStrUtils.__Global.ParseURL(URLB, false, ref _ProtocolB, ref _UserB, ref _PasswordB, ref _HostB, ref _PortB, ref _SearchB, ref _HashB, ref _PathB);
			if (_PortA == 0)
			{
				if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(_ProtocolA), "http"))
					_PortA = 80;
				else
				if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(_ProtocolA), "https"))
					_PortA = 443;
			}

			if (_PortB == 0)
			{
				if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(_ProtocolB), "http"))
					_PortB = 80;
				else
				if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(_ProtocolB), "https"))
					_PortB = 443;
			}

			result = SBStrUtils.__Global.StringEquals(_ProtocolA, _ProtocolB) && SBStrUtils.__Global.StringEquals(_UserA, _UserB) && SBStrUtils.__Global.StringEquals(_PasswordA, _PasswordB) && SBStrUtils.__Global.StringEquals(_HostA, _HostB) && SBStrUtils.__Global.StringEquals(_SearchA, _SearchB) && SBStrUtils.__Global.StringEquals(_HashA, _HashB) && SBStrUtils.__Global.StringEquals(_PathA, _PathB) && _PortA == _PortB;
			return result;
		}



		public const string SCommonServerName = "SecureBlackbox SAML Server";

		public const int ERROR_FACILITY_SAML = 749568;


		public const int SB_SAML_ERROR_INVALID_DATA = ERROR_FACILITY_SAML + 1;
		public const int SB_SAML_ERROR_FAILED_TO_SAVE_METADATA = ERROR_FACILITY_SAML + 2;
		public const int SB_SAML_ERROR_BAD_METADATA = ERROR_FACILITY_SAML + 3;
		public const int SB_SAML_ERROR_DECRYPTION_FAILED = ERROR_FACILITY_SAML + 4;

		public const int SB_SAML_ERROR_NO_SESSION = ERROR_FACILITY_SAML + 5,
			SB_SAML_ERROR_UNEXPECTED_REQUEST = ERROR_FACILITY_SAML + 6,
			SB_SAML_ERROR_SP_RECORD_NOT_FOUND = ERROR_FACILITY_SAML + 7,
			SB_SAML_ERROR_ARTIFACT_NOT_FOUND = ERROR_FACILITY_SAML + 8,
			SB_SAML_ERROR_BINDING_UNSUPPORTED = ERROR_FACILITY_SAML + 9,
			SB_SAML_ERROR_SP_UNKNOWN = ERROR_FACILITY_SAML + 10,
			SB_SAML_ERROR_SIGNATURE_REQUIRED = ERROR_FACILITY_SAML + 11,
			SB_SAML_ERROR_SIGNATURE_NOT_VALID = ERROR_FACILITY_SAML + 12,
			SB_SAML_ERROR_REQUEST_ERROR = ERROR_FACILITY_SAML + 13,
			SB_SAML_ERROR_USER_CANCELLED = ERROR_FACILITY_SAML + 14,
			SB_SAML_ERROR_DESTINATION_UNKNOWN = ERROR_FACILITY_SAML + 15,
			SB_SAML_ERROR_CONFIGURATION_INCOMPLETE = ERROR_FACILITY_SAML + 16,
			SB_SAML_ERROR_UNSUPPORTED_POLICY = ERROR_FACILITY_SAML + 17,
			SB_SAML_ERROR_AUTH_ERROR = ERROR_FACILITY_SAML + 18,
			SB_SAML_ERROR_INTERNAL_ERROR = ERROR_FACILITY_SAML + 19,
			SB_SAML_ERROR_GENERAL_ERROR = ERROR_FACILITY_SAML + 20,
			SB_SAML_ERROR_PRINCIPAL_UNKNOWN = ERROR_FACILITY_SAML + 21,
			SB_SAML_ERROR_SOURCE_UNKNOWN = ERROR_FACILITY_SAML + 22,
			SB_SAML_ERROR_ATTRIBUTE_UNKNOWN = ERROR_FACILITY_SAML + 23,
			SB_SAML_ERROR_IDP_UNKNOWN = ERROR_FACILITY_SAML + 24,
			SB_SAML_ERROR_HTTP_REQUEST_FAILED = ERROR_FACILITY_SAML + 25,
			SB_SAML_ERROR_RESPONSE_ERROR = ERROR_FACILITY_SAML + 26,
			SB_SAML_ERROR_BAD_PARAMETER = ERROR_FACILITY_SAML + 27,
			SB_SAML_ERROR_UNEXPECTED_RESPONSE = ERROR_FACILITY_SAML + 28;

		/// <summary>
		/// The range bounds must be kept at the lowest and highest codes, since RegisterErrors uses
		/// them to pair codes with ErrorDescriptions.
		/// </summary>
		public const int SB_SAML_ERROR_FIRST = SB_SAML_ERROR_INVALID_DATA, SB_SAML_ERROR_LAST = SB_SAML_ERROR_UNEXPECTED_RESPONSE;

		/// <summary>
		/// Order must match the error codes: entry k describes ERROR_FACILITY_SAML + 1 + k, so 28
		/// entries cover SB_SAML_ERROR_FIRST through SB_SAML_ERROR_LAST. Adding a code means
		/// appending a text here in the same position.
		/// </summary>
		internal static readonly string[] ErrorDescriptions = new string[]
		{
            @"Invalid data",
            @"Failed to save metadata",
            @"Bad metadata",
            @"Decryption failed",
            @"Cannot find an appropriate session",
            @"Unexpected request",
            @"Service provider record not found",
            @"Artifact not found",
            @"Unsupported binding type",
            @"Request originates from an unknown SP",
            @"Signature required",
            @"Signature is not valid",
            @"Request error",
            @"Cancelled by the user",
            @"The request is addressed to an unknown destination",
            @"Configuration incomplete",
            @"Unsupported policy",
            @"Authentication error",
            @"Internal error",
            @"General error",
            @"Unknown principal",
            @"Unknown issuer",
            @"Unknown attribute",
            @"Could not find a suitable ARS endpoint",
            @"HTTP request failed",
            @"Response error",
            @"Bad parameter",
            @"Unexpected response"
		};

		internal static bool Initialized = false;
		/// <summary>
		/// Guarded by the Initialized flag, so the error texts are registered once per process. The
		/// flag is set before registering and is not locked, so concurrent first calls can race.
		/// </summary>
		public static void Initialize()
		{
			if (!Initialized)
			{
				Initialized = true;
				InternalInitialize();
			}
		}

		internal static void InternalInitialize()
		{
			RegisterErrors();
		}

		public static void RegisterErrors()
		{
			// Registers texts for the whole range FIRST..LAST, which relies on ErrorDescriptions
			// holding exactly one entry per code in that range.
			SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_SAML_ERROR_FIRST, SB_SAML_ERROR_LAST);
		}

	}
	#endregion
}
