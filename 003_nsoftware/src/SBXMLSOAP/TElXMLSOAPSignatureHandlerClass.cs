using SBXMLSOAP;

using SBConstants;
using SBUtils;


namespace SBXMLSOAP {
	/// <summary>
	/// Class reference for the <see cref="TElXMLSOAPSignatureHandlerClass"/> type.
	/// </summary>
	internal static class TElXMLSOAPSignatureHandlerClass {
		/// <summary> Class reference for the <see cref="TElXMLSOAPSignatureHandlerClass"/> type. </summary>
		public static TElXMLSOAPCustomSignatureHandler.MetaClass SoapSignatureHandlerMeta;
	}
}
