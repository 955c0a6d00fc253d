// Moved unchanged from Core/ca29308124e7dc358431d975c48a2921815c5baf88e114387f120bcde773951d_0.output.cs, which
// stays out of the build: the IdP session-stage converters and the signature-policy converters (the SAML IdP host).
namespace Core {
	public partial class SamlBindingConverters {
		public static string IdPSessionStageEnumToStr(SBSAMLIdentityProvider.TSBSAMLIDPStage Stage) {
			string result = SBSAMLIdentityProvider.__Global.IdPSessionStageEnumToStr(Stage);
			return result;
		}

		public static SBSAMLIdentityProvider.TSBSAMLIDPStage IdPSessionStageStrToEnum(string S) {
			SBSAMLIdentityProvider.TSBSAMLIDPStage result = SBSAMLIdentityProvider.__Global.IdPSessionStageStrToEnum(S);
			return result;
		}

		/// <summary>
		/// Validate maps to 1 and Require to 2, which is not the declaration order of the cases.
		/// Any unlisted policy becomes 0, the same as Auto.
		/// </summary>
		public static int ConvertSignaturePolicy(SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy Policy) {
			int result;
			switch (Policy) {
			case SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpAuto:
				result = 0;
				break;
			case SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpRequire:
				result = 2;
				break;
			case SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpValidate:
				result = 1;
				break;
			case SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpIgnore:
				result = 3;
				break;
			default:
				result = 0;
				break;
			}
			return result;
		}

		/// <summary>
		/// This is the inverse of ConvertSignaturePolicy. Any unlisted code falls back to Auto
		/// rather than raising an error.
		/// </summary>
		public static SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy ConvertSignaturePolicyBack(int Policy) {
			SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy result;
			switch (Policy) {
			case 0:
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpAuto;
				break;
			case 2:
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpRequire;
				break;
			case 1:
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpValidate;
				break;
			case 3:
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpIgnore;
				break;
			default:
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpAuto;
				break;
			}
			return result;
		}
	}
}
