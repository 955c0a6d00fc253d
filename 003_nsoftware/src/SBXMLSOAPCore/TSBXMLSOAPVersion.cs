using SBXMLSOAPCore;

using SBConstants;
using SBUtils;


namespace SBXMLSOAPCore {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBXMLSOAPVersion"/> object.
	/// </summary>
	internal static class TSBXMLSOAPVersion {
		/// <summary> Initializes or returns a value for the <see cref="TSBXMLSOAPVersion"/> object. </summary>
		public static short SoapVersionCode;
	}
}
