using SBXMLSAMLProtocol;

using SBConstants;
using SBUtils;


namespace SBXMLSAMLProtocol {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLAuthnContextComparisonType"/> object.
	/// </summary>
	internal static class TSBSAMLAuthnContextComparisonType {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLAuthnContextComparisonType"/> object. </summary>
		public static short AuthnContextComparisonTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLAuthnContextRefType"/> object.
	/// </summary>
	internal static class TSBSAMLAuthnContextRefType {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLAuthnContextRefType"/> object. </summary>
		public static short AuthnContextRefTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLConsent"/> object.
	/// </summary>
	internal static class TSBSAMLConsent {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLConsent"/> object. </summary>
		public static short ConsentCode;
	}
}
