using SBXMLPath;

using SBConstants;
using SBUtils;


namespace SBXMLPath {
	/// <summary>
	/// Class reference for the <see cref="TElXPath"/> type.
	/// </summary>
	internal static class ElXPath {
		/// <summary> Class reference for the <see cref="TElXPath"/> type. </summary>
		public static TElXPath XPathHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLVarMap"/> type.
	/// </summary>
	internal static class ElXMLVarMap {
		/// <summary> Class reference for the <see cref="TElXMLVarMap"/> type. </summary>
		public static TElXMLVarMap VarMapHolder;
	}
}
