using SBXMLSOAPClient;

using SBArrayTypes;
using SBControlsTypes;
using SBConstants;
using SBUtils;


namespace SBXMLSOAPClient {
	/// <summary>
	/// Class reference for the <see cref="TElXMLSOAPClient"/> type.
	/// </summary>
	internal static class ElXMLSOAPClient {
		/// <summary> Class reference for the <see cref="TElXMLSOAPClient"/> type. </summary>
		public static TElXMLSOAPClient SoapClientHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSOAPParameterClass"/> type.
	/// </summary>
	internal static class TElXMLSOAPParameterClass {
		/// <summary> Class reference for the <see cref="TElXMLSOAPParameterClass"/> type. </summary>
		public static TElXMLSOAPCustomParameter.MetaClass SoapParameterMeta;
	}
}
