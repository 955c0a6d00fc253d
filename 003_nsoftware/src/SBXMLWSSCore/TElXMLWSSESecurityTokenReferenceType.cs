using SBXMLWSSCore;

using SBConstants;
using SBUtils;


namespace SBXMLWSSCore {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLWSSESecurityTokenReferenceType"/> object.
	/// </summary>
	internal static class TElXMLWSSESecurityTokenReferenceType {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLWSSESecurityTokenReferenceType"/> object. </summary>
		public static short SecurityTokenReferenceTypeCode;
	}
}
