using SBXMLSAMLBind;

using SBConstants;
using SBUtils;


namespace SBXMLSAMLBind {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLBindingType"/> object.
	/// </summary>
	internal static class TSBSAMLBindingType {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLBindingType"/> object. </summary>
		public static short SamlBindingTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBSAMLBindingTypes"/> object.
	/// </summary>
	internal static class TSBSAMLBindingTypes {
		/// <summary> Initializes or returns a value for the <see cref="TSBSAMLBindingTypes"/> object. </summary>
		public static short SamlBindingTypesCode;
	}
}
