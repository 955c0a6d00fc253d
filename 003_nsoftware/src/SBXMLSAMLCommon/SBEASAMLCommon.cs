using SBXMLSAMLCommon;

using SBConstants;
using SBUtils;


namespace SBXMLSAMLCommon {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLClientProfiles"/> object.
	/// </summary>
	internal static class TSBSAMLClientProfiles {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLClientProfiles"/> object. </summary>
		public static short SamlClientProfilesCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLClientState"/> object.
	/// </summary>
	internal static class TSBSAMLClientState {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLClientState"/> object. </summary>
		public static short SamlClientStateCode;
	}
}
